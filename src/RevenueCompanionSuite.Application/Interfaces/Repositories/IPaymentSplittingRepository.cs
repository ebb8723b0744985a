/*
 * Declares the asynchronous contract for split receipt payments. It covers recording a split,
 * listing splits by their approval state, fetching one split by id or payment reference,
 * approving, printing, confirming a payment reference and sending to collection. Most methods wrap
 * their result in Response<T>, but the pending-approval and approved lists and NotifyCollection
 * return bare values.
 */
using Microsoft.AspNetCore.Http;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.DTOs.PaymentSplitting;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Wrappers;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Application.Interfaces.Repositories
{
    public interface IPaymentSplittingRepository
    {
        Task<Response<bool>> AddSplittedPayment(ReceiptSplittedRequestDTO request);
        Task<Response<System.Collections.Generic.List<ReceiptSplittedResponseDTO>>> GetAllSplittedPayment();
        Task<Response<ReceiptSplittedResponseDTO>> PrintOnlineLocalReceipt(string paymentRefNo, PrintType printType, bool? IsSplittedReceipt);
        /// <summary>
        /// Returns a single ParentChildDTO for the given parent id; the SplitPaymentTable filter is
        /// also taken by the by-id and by-reference lookups.
        /// </summary>
        Task<Response<ParentChildDTO>> GetChildSplittedPayment(string parentId, SplitPaymentTable filter);
        Task<Response<System.Collections.Generic.List<ReceiptSplittedResponseDTO>>> GetDissapprovedSplittedPayment();
        Task<System.Collections.Generic.List<ReceiptSplittedResponseDTO>> GetSplittedPaymentPendingApproval();
        Task<Response<System.Collections.Generic.List<ReceiptSplittedResponseDTO>>> GetPendingSplitPayment();
        Task<System.Collections.Generic.List<ReceiptSplittedResponseDTO>> GetApprovedSplittedPayment();
        Task<Response<ReceiptSplittedResponseDTO>> GetSplittedPaymentById(string Id, SplitPaymentTable filter);
        Task<Response<ReceiptSplittedResponseDTO>> GetSplittedPaymentByPaymentRefNo(string PaymentRefNo,SplitPaymentTable filter);
        /// <summary>
        /// A single method serves both outcomes: isApproved selects approve or reject, and comment
        /// goes with the decision.
        /// </summary>
        Task<Response<string>> ApprovePayment(string requestId, bool isApproved, string comment);
        Task<Response<SearchFromReconciliationDTO>> ConfirmPaymentRef(string paymentRefNo);
        Task<Response<bool>> PrintDocument(string ReceiptId);
        /// <summary>
        /// receiptNo defaults to null, so callers may omit it.
        /// </summary>
        Task<bool> NotifyCollection(string receiptNo = null);
        Task<Response<ReceiptSplittedResponseDTO>> SendToCollection(string paymentRefNo);
    }
}
