/*
 * A decision to approve or reject a TCC modification, identified by a string TCCId, with a remark.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class TCCApprovalDTO
    {
#nullable disable 
        public string Remark { get; set; }
        public bool IsApproved { get; set; }
        public string TCCId { get; set; }
    }

}
