/*
 * Forwards tax agent requests to a remote payer registration service over HTTP, building each
 * address from the configured payer service base URL plus a fixed PayerRegistration route. Read
 * methods unwrap the Data list from the service's Response wrapper. Mapping, unmapping and merger
 * calls return the whole Response wrapper. Three lookups (branch agents, main agents and the
 * merged agent report) catch any failure, log it through Serilog's static logger and return null.
 * The other methods let exceptions reach the caller. The only local change to outgoing data is
 * stamping the current user name on a merger request.
 */
using AutoMapper;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using RevenueCompanionSuite.Application.DapperServices;
using RevenueCompanionSuite.Application.DTOs.TaxAgent;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.TaxAgent;
using RevenueCompanionSuite.Domain.Settings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public class TaxAgentRepository : ITaxAgentRepository
    {
        private readonly ILogger<string> _logger;
        private readonly ModuleCode _modulecode;
        public ExternalLinks ExternalLink { get; }
        private readonly IDapper _dapper;
        private readonly IMapper _mapper;
        private readonly IAuthenticatedUserService _authenticatedUser;
        private readonly IHttpClientHelperService _httpClientHelperService;
        /// <summary>
        /// Caller user name, read once in the constructor and written into merger requests as
        /// CreatedBy.
        /// </summary>
        private readonly string _caller;
        public IConfiguration _config { get; }
        public TaxAgentRepository(ILogger<string> logger, IOptions<ModuleCode> modulecode, IOptions<ExternalLinks> externalLink,
            IDapper dapper, IMapper mapper, IAuthenticatedUserService authenticatedUser, IConfiguration config, IHttpClientHelperService httpClientHelperService)
        {
            _logger = logger;
            _modulecode = modulecode.Value;
            ExternalLink = externalLink.Value;
            _dapper = dapper;
            _mapper = mapper;
            _authenticatedUser = authenticatedUser;
            // Captured at construction, so every merger sent by this instance carries the user
            // name seen when it was built.
            _caller = _authenticatedUser.UserName;
            _config = config;
            _httpClientHelperService = httpClientHelperService;
        }

        /// <summary>
        /// Returns null, not an empty list, when the HTTP call or the read of Data throws, so
        /// callers must tell null apart from no agents.
        /// </summary>
        public async Task<List<TaxAgentDTO>> GetBranchTaxAgents()
        {
            try
            {
                // The route is appended with no separator, so PayerServiceUrl must end in a slash;
                // a base of "svc/" yields "svc/PayerRegistration/get-branch-tax-agents".
                var response = await _httpClientHelperService.GetAsync<Response<List<TaxAgentDTO>>>
                            (ExternalLink.PayerServiceUrl + "PayerRegistration/get-branch-tax-agents");
                return response.Data;
            }
            catch (Exception ex)
            {
                // Logs through the static Serilog logger and swallows the exception; the caller
                // sees only the null return.
                Serilog.Log.Error(ex, $"Error occurred while performing operation: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Same null-on-failure rule as GetBranchTaxAgents, against the main-agent route.
        /// </summary>
        public async Task<List<TaxAgentDTO>> GetMainTaxAgents()
        {
            try
            {
                var response = await _httpClientHelperService.GetAsync<Response<List<TaxAgentDTO>>>
                            (ExternalLink.PayerServiceUrl + "PayerRegistration/get-main-tax-agents");
                return response.Data;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, $"Error occurred while performing operation: {ex.Message}");
                return null;
            }
        }
 
        /// <summary>
        /// Posts the whole mapping list in one request and returns the service's wrapper as is, so
        /// success or failure is read from that Response; transport errors propagate.
        /// </summary>
        public async Task<Response<object>> CreateAgentMapping(List<TaxAgentMappingDTO> model)
        {
            return await _httpClientHelperService.PostAsync<List<TaxAgentMappingDTO>, Response<object>>
                (ExternalLink.PayerServiceUrl + "PayerRegistration/tax-agent-mapping", model);
        }

        /// <summary>
        /// Has no try/catch, unlike the three guarded lookups, so any HTTP or deserialization error
        /// reaches the caller.
        /// </summary>
        public async Task<List<ViewTaxAgent>> GetMappedAgents(string mainTaxAgentTIN)
        {
            // The TIN is interpolated into the query string as given; a null TIN becomes an empty
            // mainTaxAgentTin value.
            var response = await _httpClientHelperService.GetAsync<Response<List<ViewTaxAgent>>>
                        (ExternalLink.PayerServiceUrl + $"PayerRegistration/get-mapped-agents?mainTaxAgentTin={mainTaxAgentTIN}");

            return response.Data;
        }
 
        /// <summary>
        /// Sends the list of branch agent TINs as the request body and returns the service's
        /// wrapper unchanged.
        /// </summary>
        public async Task<Response<object>> UnMapBranchTaxAgent(List<string> branchTaxAgentTin)
        {
            return await _httpClientHelperService.PostAsync<List<string>, Response<object>>
                (ExternalLink.PayerServiceUrl + "PayerRegistration/unMap-branch-tax-agent", branchTaxAgentTin);
        }

        /// <summary>
        /// Changes the caller's model in place before posting, so the object passed in keeps the
        /// stamped CreatedBy afterwards.
        /// </summary>
        public async Task<Response<object>> TaxAgentMerger(TaxAgentMergerDto model)
        {
            // Overwrites any CreatedBy the caller set with the user name captured at construction.
            model.CreatedBy = _caller;
            return await _httpClientHelperService.PostAsync<TaxAgentMergerDto, Response<object>>(ExternalLink.PayerServiceUrl + "PayerRegistration/tax-agent-merger", model);
        }

        /// <summary>
        /// The assessment, collection, annual return and normalization summaries share one pattern:
        /// a GET keyed by the main agent TIN, unwrapped to Data, with no error handling.
        /// </summary>
        public async Task<List<AgentTransactionDto>> GetAssessmentRepositorySummaryDetailsAsync(string mainTaxAgentTIN)
        {
            var response = await _httpClientHelperService.GetAsync<Response<List<AgentTransactionDto>>>
                (ExternalLink.PayerServiceUrl + $"PayerRegistration/get-assessment-Summary-details?mainTaxAgentTin={mainTaxAgentTIN}");

            return response.Data;
        }

        public async Task<List<AgentTransactionDto>> GetCollectionSummaryDetailsAsync(string mainTaxAgentTIN)
        {
            var response = await _httpClientHelperService.GetAsync<Response<List<AgentTransactionDto>>>
                (ExternalLink.PayerServiceUrl + $"PayerRegistration/get-collection-Summary-details?mainTaxAgentTin={mainTaxAgentTIN}");

            return response.Data;
        }

        /// <summary>
        /// Returns collection report rows for the agent rather than the summary shape used by
        /// GetCollectionSummaryDetailsAsync.
        /// </summary>
        public async Task<List<CollectionReportDto>> GetAgentCollectionDetailsAsync(string mainTaxAgentTIN)
        {
            var response = await _httpClientHelperService.GetAsync<Response<List<CollectionReportDto>>>
                (ExternalLink.PayerServiceUrl + $"PayerRegistration/get-agent-collection-details?mainTaxAgentTin={mainTaxAgentTIN}");
            return response.Data;
        }
        public async Task<List<AgentTransactionDto>> GetAnnualReturnSummaryDetailsAsync(string mainTaxAgentTIN)
        {
            var response = await _httpClientHelperService.GetAsync<Response<List<AgentTransactionDto>>>
                (ExternalLink.PayerServiceUrl + $"PayerRegistration/get-annual-return-Summary-details?mainTaxAgentTin={mainTaxAgentTIN}");
            return response.Data;
        } 
        public async Task<List<AgentTransactionDto>> GetNormalizationSummaryDetailsAsync(string mainTaxAgentTIN)
        {
            var response = await _httpClientHelperService.GetAsync<Response<List<AgentTransactionDto>>>
                (ExternalLink.PayerServiceUrl + $"PayerRegistration/get-normalization-Summary-details?mainTaxAgentTin={mainTaxAgentTIN}");
            return response.Data;
        }
        public async Task<List<TaxAgentNormalizationResponse>> GetAgentNormalizationDetailsAsync(string mainTaxAgentTIN)
        {
            var response = await _httpClientHelperService.GetAsync<Response<List<TaxAgentNormalizationResponse>>>
                (ExternalLink.PayerServiceUrl + $"PayerRegistration/get-agent-normalization-details?mainTaxAgentTin={mainTaxAgentTIN}");
            return response.Data;
        }
        /// <summary>
        /// Year is a string and is appended as a second query parameter; for TIN "T1" and year
        /// "2023" the query is mainTaxAgentTin=T1&amp;year=2023.
        /// </summary>
        public async Task<List<AnnualReturnDto>> GetAgentAnnualReturnDetailsAsync(string mainTaxAgentTIN, string year)
        {
            var response = await _httpClientHelperService.GetAsync<Response<List<AnnualReturnDto>>>
                (ExternalLink.PayerServiceUrl + $"PayerRegistration/get-agent-annual-return-details?mainTaxAgentTin={mainTaxAgentTIN}&year={year}");
            return response.Data;
        }
        public async Task<List<AssessmentDto>> GetAssessmentListDetailsAsync(string mainTaxAgentTIN)
        {
            var response = await _httpClientHelperService.GetAsync<Response<List<AssessmentDto>>>
                (ExternalLink.PayerServiceUrl + $"PayerRegistration/get-assessment-list-details?mainTaxAgentTin={mainTaxAgentTIN}");
            return response.Data;
        }

        /// <summary>
        /// Guarded like the branch and main agent lookups, so any failure is logged and null is
        /// returned.
        /// </summary>
        public async Task<List<MergedTaxAgentReportDto>> GetMergedTaxAgentReport()
        {
            try
            {
                var response = await _httpClientHelperService.GetAsync<Response<List<MergedTaxAgentReportDto>>>
                            (ExternalLink.PayerServiceUrl + "PayerRegistration/get-merged-taxagent-report");
                return response.Data;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, $"Error occurred while performing operation: {ex.Message}");
                return null;
            }
        }
    }
}
