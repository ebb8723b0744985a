/*
 * Agency requests and revenue requests each get the same operations: create, update, delete,
 * restore, fetch by id and list by status. A single approval method serves both kinds. Supporting
 * documents are fetched or deleted by their own id, not through the agency.
 */
using RevenueCompanionSuite.Application.DTOs.AgencyRevenue;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.AgentRevenue;

namespace RevenueCompanionSuite.Application.Interfaces.Repositories
{
    /// <summary>
    /// Agency and revenue requests: their life before approval, the super admin's approval that
    /// creates them at the split-payment service, and an agency's supporting documents.
    /// </summary>
    public interface IAgencyRevenueRepository
    {
        Task<Response<string>> CreateAgency(CreateAgencyDto request);
        Task<Response<string>> DeleteAgency(long agencyId);
        Task<Response<string>> RestoreAgency(long agencyId);
        Task<Response<string>> UpdateAgency(UpdateAgencyDto request);
        Task<Response<AgencyRequest>> GetAgencyById(long agencyId);
        /// <summary>
        /// status defaults to All. Per AgencyRevenueStatus, Pending, Disapproved and Approved
        /// select IsApproved null, false and true.
        /// </summary>
        Task<Response<List<AgencyRequest>>> GetAllAgency(AgencyRevenueStatus? status = AgencyRevenueStatus.All);
        Task<Response<string>> CreateRevenue(CreateRevenueDto request);
        Task<Response<string>> DeleteRevenue(long id);
        Task<Response<string>> RestoreRevenue(long id);
        Task<Response<string>> UpdateRevenue(UpdateRevenueDto request);
        Task<Response<RevenueRequest>> GetRevenueById(long id);
        /// <summary>
        /// The revenue list filters by the same AgencyRevenueStatus values, also defaulting to All.
        /// </summary>
        Task<Response<List<RevenueRequest>>> GetAllRevenue(AgencyRevenueStatus? status = AgencyRevenueStatus.All);
        /// <summary>
        /// approvalType decides whether id is read as an agency request id or a revenue request id;
        /// isApproved carries the decision.
        /// </summary>
        Task<Response<string>> ApproveRevenueAgency(ApprovalType approvalType, long id, bool isApproved);
        Task<Response<string>> DeleteAgencyDocument(long id);
        Task<Response<AgencySupportingDocument>> GetAgencyDocumentById(long id);
    }
}
