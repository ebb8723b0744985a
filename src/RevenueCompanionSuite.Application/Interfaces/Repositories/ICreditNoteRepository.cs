using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Interfaces.Repositories
{
    /// <summary>
    /// The credit-note requests and their approval. The untyped answers are response wrappers
    /// whose StatusCode the controller reads.
    /// </summary>
    public interface ICreditNoteRepository
    {
        Task<dynamic> CreateCreditNote(CreditNoteRequestDTO request);
        Task<Response<string>> ValidateCreditNoteRequest(string Comment, string CreditNoteRequestId);
        Task<dynamic> ApproveDisapproveCreditNote(ApprovalDTO requestPayload);
        Task<dynamic> GetDashboardStatistics(Roles RoleId);
        Task<dynamic> GetDocumentByCreditNoteId(string CreditNoteId);
        Task<Response<List<CreditNoteResponseDTO>>> GetList(bool IsDeletedFilter = false);
        Task<List<CreditNoteApprovalDetailDTO>> GetApprovalDetails(string CreditNote);
    }
}
