/*
 * Covers a payment modification from start to end. The look-ups fill the request: the receipt by
 * payment reference, the revenues, an agency, the modification types and their request types by
 * type code, and the payment detail. A modification record is then created, validated and approved
 * or disapproved. Requests are listed with their approval steps and their modified record.
 */
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Interfaces
{
    /// <summary>
    /// Repository contract for payment modification. ApproveDisapprovePayment gives dynamic:
    /// PaymentModRepository returns it as object, and the controller reads its StatusCode.
    /// </summary>
    public interface IPaymentModRepository
    {
        Task<Response<SearchFromReceiptDTO>> SearchReceipt(string paymentRefNo);
        Task<Response<List<GetRevenueDTO>>> GetAllRevenue();
        Task<Response<GetAgencyDTO>> GetAllAgencyid(int agencyId);
        Task<Response<List<ModificationTypeDTO>>> GetModificationType();
        Task<Response<List<ModificationRequestTypeDTO>>> GetModificationRequestTypeByTypeCode(string typeCode);
        /// <summary>
        /// The payment detail comes back as the outside service's raw ExternalApiResponse, not a
        /// Response wrapper.
        /// </summary>
        Task<ExternalApiResponse> GetPaymentDetail(string paymentRefNo);
        Task<Response<string>> CreatePaymentModifyRecord(PaymentDTO payment);
        Task<dynamic> ApproveDisapprovePayment(PaymentApprovalDTO model);
        Task<Response<string>> ValidatePayment(PaymentValidatorDTO model);
        Task<Response<List<PaymentListDTO>>> GetPaymentList();
        Task<List<PaymentApprovalDetailDTO>> GetPaymentApprovalDetails(string paymentId);
        Task<Response<object>> GetPaymentModifiedRecordByPaymentId(string paymentId);
        /// <summary>
        /// The pending, approved and rejected lists come back untyped, as object.
        /// </summary>
        Task<object> GetPendingPaymentRequest();
        Task<object> GetApprovedPaymentRequest();
        Task<object> GetRejectedPaymentRequest();
    }
}
