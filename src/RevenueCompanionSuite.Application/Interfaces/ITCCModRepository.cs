/*
 * Contract for editing a TCC record through approval. It fetches the TCC detail as a raw
 * ExternalApiResponse, creates an edit record, validates it and approves or disapproves it. It
 * lists requests, their approval steps and the pending, approved and rejected ones.
 */
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Interfaces
{
    public interface ITCCModRepository
    {
        Task<ExternalApiResponse> GetTCCDetail(string TCCNo);
        Task<Response<string>> CreateTCCEditRecord(TCCDTO Tcc);
        Task<dynamic> ApproveDisapproveTCC(TCCApprovalDTO model);
        Task<Response<string>> ValidateTCC(TCCValidatorDTO model);
        Task<Response<List<TCCListDTO>>> GetTCCList();
        Task<List<TCCApprovalDetailDTO>> GetTCCApprovalDetails(string tccId);
        Task<Response<object>> GetTCCModifiedRecordByTCCId(string TCCId);
        Task<object> GetPendingTCCRequest();
        Task<object> GetApprovedTCCRequest();
        Task<object> GetRejectedTCCRequest();
    }
}
