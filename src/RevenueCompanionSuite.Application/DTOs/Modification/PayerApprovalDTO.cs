/*
 * A decision to approve or reject a payer modification, identified by a string PayerId, with a
 * remark.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class PayerApprovalDTO
    {
#nullable disable 
        public string Remark {  get; set; }
        public bool IsApproved {  get; set; }
        public string PayerId { get; set; }
    }

}
