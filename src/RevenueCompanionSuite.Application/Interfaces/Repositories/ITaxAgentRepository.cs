/*
 * Declares the asynchronous contract for tax agents: listing main and branch agents, mapping
 * branch agents to a main agent, unmapping and merging them, and reading assessment, collection,
 * annual return and normalization reports keyed by the main agent's TIN. Mutations return
 * Response<object>, while queries return plain lists.
 */
using RevenueCompanionSuite.Application.DTOs.TaxAgent;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.TaxAgent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Application.Interfaces.Repositories
{
    public interface ITaxAgentRepository
    {
        Task<List<TaxAgentDTO>> GetMainTaxAgents();
        Task<List<TaxAgentDTO>> GetBranchTaxAgents();
        Task<List<ViewTaxAgent>> GetMappedAgents(string mainTaxAgentTIN);
        Task<Response<object>> CreateAgentMapping(List<TaxAgentMappingDTO> model);
        /// <summary>
        /// Takes a list of branch TINs, so several branch agents can be unmapped in one call.
        /// </summary>
        Task<Response<object>> UnMapBranchTaxAgent(List<string> branchTaxAgentTin);
        Task<Response<object>> TaxAgentMerger(TaxAgentMergerDto model);
        Task<List<AssessmentDto>> GetAssessmentListDetailsAsync(string mainTaxAgentTIN);
        Task<List<AgentTransactionDto>> GetAssessmentRepositorySummaryDetailsAsync(string mainTaxAgentTIN);
        Task<List<AgentTransactionDto>> GetCollectionSummaryDetailsAsync(string mainTaxAgentTIN);
        Task<List<CollectionReportDto>> GetAgentCollectionDetailsAsync(string mainTaxAgentTIN);
        Task<List<AgentTransactionDto>> GetAnnualReturnSummaryDetailsAsync(string mainTaxAgentTIN);
        Task<List<AgentTransactionDto>> GetNormalizationSummaryDetailsAsync(string mainTaxAgentTIN);
        Task<List<TaxAgentNormalizationResponse>> GetAgentNormalizationDetailsAsync(string mainTaxAgentTIN);
        /// <summary>
        /// Unlike the other per-agent reports, this one also takes a year, passed as a string.
        /// </summary>
        Task<List<AnnualReturnDto>> GetAgentAnnualReturnDetailsAsync(string mainTaxAgentTIN,string year);
        /// <summary>
        /// Takes no TIN argument, unlike the per-agent reports above.
        /// </summary>
        Task<List<MergedTaxAgentReportDto>> GetMergedTaxAgentReport();
    }
}
