/*
 * A decision to approve or reject a payment modification, identified by a string PaymentId, with a
 * remark.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class PaymentApprovalDTO
    {
#nullable disable 
        public string Remark { get; set; }
        public bool IsApproved { get; set; }
        public string PaymentId { get; set; }
    }
}
