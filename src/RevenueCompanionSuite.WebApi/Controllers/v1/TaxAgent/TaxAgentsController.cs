/*
 * Serves the tax agent HTTP endpoints under api/TaxAgents, all of which require an authenticated
 * caller, and passes each request on to the injected ITaxAgentRepository, which does the data
 * work. The three POST actions (mapping, unmapping and merging agents) check model state and then
 * relay the repository's result. The twelve GET actions each fetch a list from the repository, set
 * a key field on the client-supplied DevExtreme load options, and hand both to
 * DataSourceLoader.Load. That call filters, sorts, pages or groups the list as the grid asked, and
 * the action returns its output with 200. The controller holds no state apart from the repository
 * reference, so the actions can be called in any order.
 */
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;
using RevenueCompanionSuite.Application.Helpers;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.DTOs.TaxAgent;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Domain.Entities.TaxAgent;

namespace RevenueCompanionSuite.WebApi.Controllers.v1.TaxAgent;

/// <summary>
/// TaxAgentsController class.
/// Inherits: ControllerBase
/// </summary>
[ApiVersion("1.0")]
[Route("api/[controller]")]
[ApiController]
[Authorize]
public class TaxAgentsController : ControllerBase
{
    /// <summary>
    /// Object declaration of TaxAgentRepository
    /// </summary>
    private readonly ITaxAgentRepository _taxAgentRepository;

    /// <summary>
    /// TaxAgentsController Constructor
    /// </summary>
    public TaxAgentsController(ITaxAgentRepository taxAgentRepository)
    {
        // The repository comes from dependency injection and is the only collaborator; every
        // action below delegates to one of its methods, so changes to lookup or persistence belong
        // there rather than here.
        _taxAgentRepository = taxAgentRepository;
    }

    /// <summary>
    /// CreateAgentMapping a tax agent's data.
    /// </summary>
    /// <returns>Task</returns>

    [HttpPost("tax-agent-mapping")]
    [ProducesResponseType(typeof(Response<object>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<object>), 400)]
    public async Task<IActionResult> CreateAgentMapping(List<TaxAgentMappingDTO> model)
    {
        // The body is a list of mapping DTOs, so validation attributes on each element feed
        // ModelState; an invalid list is answered with the ModelState errors and never reaches the
        // repository.
        if (!ModelState.IsValid)
        {
            return BadRequest(ModelState);
        }

        // The repository receives the whole list in one call, so whether a partly bad list is
        // rejected or partly applied depends on that method, not on this action.
        var response = await _taxAgentRepository.CreateAgentMapping(model);
        // Only this POST action maps the repository outcome to an HTTP status: Succeeded true
        // gives 200 and false gives 400, with the same response object as the body either way.
        if (response.Succeeded)
        {
            return Ok(response);

        }else{
            return BadRequest(response);
        }
        
    }


    /// <summary>
    /// Get all Main Tax Agents.
    /// </summary>
    /// <returns>Task</returns>

    [HttpGet("get-main-tax-agents")]
    [ProducesResponseType(typeof(Response<TaxAgentDTO>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetMainTaxAgents(DataSourceLoadOptions loadOptions)
    {
        // The wrapper gets its message, codes and flag filled in below, but the HTTP body is the
        // DataSourceLoader result built from its Data list.
        Response<List<TaxAgentDTO>> responses = new();

        // Main agents come from a parameterless repository call, so this endpoint filters only
        // through whatever the client puts in loadOptions.
        var response = await _taxAgentRepository.GetMainTaxAgents();
        // A non-empty list takes the success path. An empty list skips it but still returns 200
        // with an empty result, so a grid shows no rows rather than an error.
        if (response.Count > 0 && response != null)
        {
            responses.Data = response;
            responses.Message = "List was retrieved successfully";
            responses.ResponseCode = ApplicationConstants.SuccessResponseCode;
            responses.StatusCode = ApplicationConstants.SuccessStatusCode;
            responses.Succeeded = true;
            // PrimaryKey replaces any key the client sent; the loader uses TaxAgentReferenceNumber
            // to identify rows, so that property must stay unique and present on TaxAgentDTO.
            loadOptions.PrimaryKey = new[] { "TaxAgentReferenceNumber" };
            // Rows are ordered newest first by DateCreated before the loader applies the client's
            // own filter, sort and paging.
            return Ok(DataSourceLoader.Load(responses.Data.OrderByDescending(x => x.DateCreated), loadOptions));
        }
        // Reached only when the list has no items; no PrimaryKey is set on this path, which
        // matters little because there are no rows to identify.
        responses.Data = response;
        responses.Message = "Failed to retrieve List";
        responses.ResponseCode = ApplicationConstants.FailureResponse;
        responses.StatusCode = ApplicationConstants.BadRequestStatusCode;
        responses.Succeeded = false;

        // With no rows, Load yields an empty data set, so the caller receives 200 here too and
        // must read an empty grid as no main agents found.
        return Ok(DataSourceLoader.Load(responses.Data.OrderByDescending(x => x.DateCreated), loadOptions));
    }


    /// <summary>
    /// Get all Branch Tax Agents.
    /// </summary>
    /// <returns>Task</returns>

    [HttpGet("get-branch-tax-agents")]
    [ProducesResponseType(typeof(Response<TaxAgentDTO>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetBranchTaxAgents(DataSourceLoadOptions loadOptions)
    {
        Response<List<TaxAgentDTO>> responses = new();

        // Same flow as the main agent listing, but the source is the repository's branch agent
        // query.
        var response = await _taxAgentRepository.GetBranchTaxAgents();
        if (response.Count > 0 && response != null)
        {
            responses.Data = response;
            responses.Message = "List was retrieved successfully";
            responses.ResponseCode = ApplicationConstants.SuccessResponseCode;
            responses.StatusCode = ApplicationConstants.SuccessStatusCode;
            responses.Succeeded = true;
            // Branch agents use the same reference-number key as main agents, so both grids
            // identify rows in the same way.
            loadOptions.PrimaryKey = new[] { "TaxAgentReferenceNumber" };
            // Newest-first ordering by DateCreated is applied before paging, so the first page
            // holds the most recently created branch agents unless the client sorts otherwise.
            return Ok(DataSourceLoader.Load(responses.Data.OrderByDescending(x => x.DateCreated), loadOptions));
        }
        responses.Data = response;
        responses.Message = "Failed to retrieve List";
        responses.ResponseCode = ApplicationConstants.FailureResponse;
        responses.StatusCode = ApplicationConstants.BadRequestStatusCode;
        responses.Succeeded = false;

        // An empty branch list still yields 200 with no rows.
        return Ok(DataSourceLoader.Load(responses.Data.OrderByDescending(x => x.DateCreated), loadOptions));
    }


    /// <summary>
    /// Get agents mapped to a main tax agent.
    /// </summary>
    /// <returns>Task</returns>

    [HttpGet("get-mapped-agents")]
    [ProducesResponseType(typeof(Response<TaxAgentDTO>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetMappedAgents(DataSourceLoadOptions loadOptions, string mainAgentTin)
    {
        // The list type here is the ViewTaxAgent entity rather than a DTO, so the fields the grid
        // sees follow that entity's shape.
        Response<List<ViewTaxAgent>> responses = new();

        // mainAgentTin comes from the query string and is passed through unchecked; the repository
        // decides which agents count as mapped to it.
        var response = await _taxAgentRepository.GetMappedAgents(mainAgentTin);
        if (response.Count > 0 && response != null)
        {
            responses.Data = response;
            responses.Message = "List was retrieved successfully";
            responses.ResponseCode = ApplicationConstants.SuccessResponseCode;
            responses.StatusCode = ApplicationConstants.SuccessStatusCode;
            // This line sits inside the Count greater than zero branch, so it always sets true;
            // the same holds for the matching lines in the actions below.
            responses.Succeeded = response.Count > 0;
            // Mapped agents are keyed by TaxAgentTIN rather than the reference number, so each TIN
            // must appear only once in the returned list.
            loadOptions.PrimaryKey = new[] { "TaxAgentTIN" };
            // Unlike the main and branch listings, no ordering is applied, so row order is
            // whatever the repository returned unless the client asks for a sort.
            return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
        }
        responses.Data = response;
        responses.Message = "Failed to retrieve List";
        responses.ResponseCode = ApplicationConstants.FailureResponse;
        responses.StatusCode = ApplicationConstants.BadRequestStatusCode;
        responses.Succeeded = false;

        // A main agent with no mapped agents gets 200 and an empty data set.
        return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
    }


    /// <summary>
    /// UnMap a branch tax agent.
    /// </summary>
    /// <returns>Task</returns>

    [HttpPost("unMap-branch-tax-agent")]
    [ProducesResponseType(typeof(Response<TaxAgentDTO>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> UnMapBranchTaxAgent([FromBody, Required] List<string> branchTaxAgentTin)
    {
        // Required on the body makes a missing or null list fail validation, which returns 400
        // here before the repository is called.
        if (!ModelState.IsValid)
        {
            return BadRequest(ModelState);
        }

        // All TINs in the body go to the repository in a single call; how duplicates or unknown
        // TINs are handled is decided there.
        var response = await _taxAgentRepository.UnMapBranchTaxAgent(branchTaxAgentTin);

        // The repository result is returned with 200 whatever it reports, so callers must inspect
        // its fields to tell success from failure.
        return Ok(response);
    }


    /// <summary>
    /// Merge tax agents.
    /// </summary>
    /// <returns>Task</returns>

    [HttpPost("tax-agent-merger")]
    [ProducesResponseType(typeof(Response<TaxAgentMergerDto>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> TaxAgentMerger([FromBody] TaxAgentMergerDto model)
    {
        // TaxAgentMergerDto validation attributes are enforced here; a failing model returns the
        // ModelState errors with 400.
        if (!ModelState.IsValid)
        {
            return BadRequest(ModelState);
        }

        // The merge itself, including any checks on the agents involved, runs inside the
        // repository.
        var response = await _taxAgentRepository.TaxAgentMerger(model);

        // As with unmapping, the status is 200 even when the repository reports a failed merge.
        return Ok(response);
    }

    /// <summary>
    /// Get assessment list details.
    /// </summary>
    /// <returns>Task</returns>

    [HttpGet("get-assessment-list-details")]
    [ProducesResponseType(typeof(Response<AgentTransactionDto>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetAssessmentListDetailsAsync(DataSourceLoadOptions loadOptions, string mainAgentTin)
    {
        // The list holds AssessmentDto rows for one main agent, looked up by the TIN in the query
        // string.
        Response<List<AssessmentDto>> responses = new();

        // Fetches the assessment detail rows for that main agent; the grid operations from
        // loadOptions run only after this full list is in memory.
        var response = await _taxAgentRepository.GetAssessmentListDetailsAsync(mainAgentTin);
        if (response.Count > 0 && response != null)
        {
            responses.Data = response;
            responses.Message = "List was retrieved successfully";
            responses.ResponseCode = ApplicationConstants.SuccessResponseCode;
            responses.StatusCode = ApplicationConstants.SuccessStatusCode;
            responses.Succeeded = response.Count > 0;
            // Assessment rows are keyed by AgentUtin, so that property needs a distinct value per
            // row for the loader to identify rows.
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
        }
        responses.Data = response;
        responses.Message = "Failed to retrieve List";
        responses.ResponseCode = ApplicationConstants.FailureResponse;
        responses.StatusCode = ApplicationConstants.BadRequestStatusCode;
        responses.Succeeded = false;

        // No assessments for the TIN produces 200 with an empty data set.
        return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
    }


    /// <summary>
    /// Get assessment repository summary details.
    /// </summary>
    /// <returns>Task</returns>

    [HttpGet("get-assessment-summary-details")]
    [ProducesResponseType(typeof(Response<AgentTransactionDto>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetAssessmentRepositorySummaryDetailsAsync(DataSourceLoadOptions loadOptions, string mainAgentTin)
    {
        Response<List<AgentTransactionDto>> responses = new();

        // Same pattern as the assessment list, but the repository returns summary rows as
        // AgentTransactionDto.
        var response = await _taxAgentRepository.GetAssessmentRepositorySummaryDetailsAsync(mainAgentTin);
        if (response.Count > 0 && response != null)
        {
            responses.Data = response;
            responses.Message = "List was retrieved successfully";
            responses.ResponseCode = ApplicationConstants.SuccessResponseCode;
            responses.StatusCode = ApplicationConstants.SuccessStatusCode;
            responses.Succeeded = response.Count > 0;
            // The AgentUtin key is set only on the success path here, before the list is handed to
            // the loader.
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
        }
        responses.Data = response;
        responses.Message = "Failed to retrieve List";
        responses.ResponseCode = ApplicationConstants.FailureResponse;
        responses.StatusCode = ApplicationConstants.BadRequestStatusCode;
        responses.Succeeded = false;

        // An empty summary list produces 200 with no rows.
        return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
    }

    /// <summary>
    /// Get assessment repository collection summary details.
    /// </summary>
    /// <returns>Task</returns>

    [HttpGet("get-collection-summary-details")]
    [ProducesResponseType(typeof(Response<AgentTransactionDto>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetCollectionSummaryDetailsAsync(DataSourceLoadOptions loadOptions, string mainAgentTin)
    {
        Response<List<AgentTransactionDto>> responses = new();

        // Collection summaries share the AgentTransactionDto shape with the assessment and annual
        // return summaries, so one grid layout can show any of them.
        var response = await _taxAgentRepository.GetCollectionSummaryDetailsAsync(mainAgentTin);
        if (response.Count > 0 && response != null)
        {
            responses.Data = response;
            responses.Message = "List was retrieved successfully";
            responses.ResponseCode = ApplicationConstants.SuccessResponseCode;
            responses.StatusCode = ApplicationConstants.SuccessStatusCode;
            responses.Succeeded = response.Count > 0;
            // AgentUtin is again the row key; summary rows that repeat a UTIN would share a key.
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
        }
        responses.Data = response;
        responses.Message = "Failed to retrieve List";
        responses.ResponseCode = ApplicationConstants.FailureResponse;
        responses.StatusCode = ApplicationConstants.BadRequestStatusCode;
        responses.Succeeded = false;

        // No collection summary rows for the TIN gives 200 with empty data.
        return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
    }


    /// <summary>
    /// Get agent collection details.
    /// </summary>
    /// <returns>Task</returns>

    [HttpGet("get-agent-collection-details")]
    [ProducesResponseType(typeof(Response<CollectionReportDto>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetAgentCollectionDetailsAsync(DataSourceLoadOptions loadOptions, string mainAgentTin)
    {
        Response<List<CollectionReportDto>> responses = new();

        // Returns per-agent collection rows as CollectionReportDto for the given main agent TIN.
        var response = await _taxAgentRepository.GetAgentCollectionDetailsAsync(mainAgentTin);
        if (response.Count > 0 && response != null)
        {
            responses.Data = response;
            responses.Message = "List was retrieved successfully";
            responses.ResponseCode = ApplicationConstants.SuccessResponseCode;
            responses.StatusCode = ApplicationConstants.SuccessStatusCode;
            responses.Succeeded = response.Count > 0;
            // The key is set just before loading, so it covers only non-empty results.
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
        }
        responses.Data = response;
        responses.Message = "Failed to retrieve List";
        responses.ResponseCode = ApplicationConstants.FailureResponse;
        responses.StatusCode = ApplicationConstants.BadRequestStatusCode;
        responses.Succeeded = false;

        // An empty collection report still returns 200.
        return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
    }

    /// <summary>
    /// Get Annual Return Summary Details.
    /// </summary>
    /// <returns>Task</returns>

    [HttpGet("get-annual-return-summary-details")]
    [ProducesResponseType(typeof(Response<AgentTransactionDto>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetAnnualReturnSummaryDetailsAsync(DataSourceLoadOptions loadOptions, string mainAgentTin)
    {
        Response<List<AgentTransactionDto>> responses = new();

        // Annual return summaries follow the same fetch, key and load steps as the other summary
        // endpoints.
        var response = await _taxAgentRepository.GetAnnualReturnSummaryDetailsAsync(mainAgentTin);
        if (response.Count > 0 && response != null)
        {
            responses.Data = response;
            responses.Message = "List was retrieved successfully";
            responses.ResponseCode = ApplicationConstants.SuccessResponseCode;
            responses.StatusCode = ApplicationConstants.SuccessStatusCode;
            responses.Succeeded = response.Count > 0;
            // AgentUtin identifies each annual return summary row for the loader.
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
        }
        responses.Data = response;
        responses.Message = "Failed to retrieve List";
        responses.ResponseCode = ApplicationConstants.FailureResponse;
        responses.StatusCode = ApplicationConstants.BadRequestStatusCode;
        responses.Succeeded = false;

        // A main agent with no annual return summary gets 200 with an empty data set.
        return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
    }


    /// <summary>
    /// Get Normalization Summary Details.
    /// </summary>
    /// <returns>Task</returns>

    [HttpGet("get-normalization-return-summary-details")]
    [ProducesResponseType(typeof(Response<AgentTransactionDto>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetNormalizationSummaryDetailsAsync(DataSourceLoadOptions loadOptions, string mainAgentTin)
    {
        Response<List<AgentTransactionDto>> responses = new();

        // Normalization summaries come back as AgentTransactionDto rows for the given main agent
        // TIN.
        var response = await _taxAgentRepository.GetNormalizationSummaryDetailsAsync(mainAgentTin);
        // Here the key is set before the emptiness check, so both return paths load with AgentUtin
        // as the key.
        loadOptions.PrimaryKey = new[] { "AgentUtin" };
        if (response.Count > 0 && response != null)
        {
            responses.Data = response;
            responses.Message = "List was retrieved successfully";
            responses.ResponseCode = ApplicationConstants.SuccessResponseCode;
            responses.StatusCode = ApplicationConstants.SuccessStatusCode;
            responses.Succeeded = response.Count > 0;
            return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
        }
        responses.Data = response;
        responses.Message = "Failed to retrieve List";
        responses.ResponseCode = ApplicationConstants.FailureResponse;
        responses.StatusCode = ApplicationConstants.BadRequestStatusCode;

        // An empty normalization summary returns 200 with no rows.
        return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
    }

    /// <summary>
    /// Get agent normalization details.
    /// </summary>
    /// <returns>Task</returns>

    [HttpGet("get-agent-normalization-details")]
    [ProducesResponseType(typeof(Response<NormalizationDTO>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetAgentNormalizationDetailsAsync(DataSourceLoadOptions loadOptions, string mainAgentTin)
    {
        Response<List<TaxAgentNormalizationResponse>> responses = new();

        // Per-agent normalization rows are returned as TaxAgentNormalizationResponse objects.
        var response = await _taxAgentRepository.GetAgentNormalizationDetailsAsync(mainAgentTin);
        // Setting the key before the branch gives both paths the same load options.
        loadOptions.PrimaryKey = new[] { "AgentUtin" };
        if (response.Count > 0 && response != null)
        {
            responses.Data = response;
            responses.Message = "List was retrieved successfully";
            responses.ResponseCode = ApplicationConstants.SuccessResponseCode;
            responses.StatusCode = ApplicationConstants.SuccessStatusCode;
            responses.Succeeded = response.Count > 0;
            return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
        }
        responses.Data = response;
        responses.Message = "Failed to retrieve List";
        responses.ResponseCode = ApplicationConstants.FailureResponse;
        responses.StatusCode = ApplicationConstants.BadRequestStatusCode;
        responses.Succeeded = false;

        return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
    }


    /// <summary>
    /// Get agent annual return details.
    /// </summary>
    /// <returns>Task</returns>

    [HttpGet("get-agent-annual-return-details")]
    [ProducesResponseType(typeof(Response<AnnualReturnDto>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetAgentAnnualReturnDetailsAsync(DataSourceLoadOptions loadOptions, string mainAgentTin, string year)
    {
        // year is a string passed through as given, along with the main agent TIN, so no format
        // check happens in this action.
        Response<List<AnnualReturnDto>> responses = new();

        // Both query values go to the repository together, so one call returns the annual return
        // rows for that agent and year.
        var response = await _taxAgentRepository.GetAgentAnnualReturnDetailsAsync(mainAgentTin, year);
        // The AgentUtin key is set before branching, so both the filled and empty paths load with
        // the same options.
        loadOptions.PrimaryKey = new[] { "AgentUtin" };
        if (response.Count > 0 && response != null)
        {
            responses.Data = response;
            responses.Message = "List was retrieved successfully";
            responses.ResponseCode = ApplicationConstants.SuccessResponseCode;
            responses.StatusCode = ApplicationConstants.SuccessStatusCode;
            responses.Succeeded = response.Count > 0;
            return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
        }
        responses.Data = response;
        responses.Message = "Failed to retrieve List";
        responses.ResponseCode = ApplicationConstants.FailureResponse;
        responses.StatusCode = ApplicationConstants.BadRequestStatusCode;
        responses.Succeeded = false;

        return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
    }

    /// <summary>
    /// Get merged tax agent report.
    /// </summary>
    /// <returns>Task</returns>

    [HttpGet("get-merged-taxagent-report")]
    [ProducesResponseType(typeof(Response<AnnualReturnDto>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetMergedTaxAgentReport(DataSourceLoadOptions loadOptions)
    {
        Response<List<MergedTaxAgentReportDto>> responses = new();

        // The merged agent report takes no TIN; it covers whatever the repository returns, and any
        // narrowing comes from the client's loadOptions filter.
        var response = await _taxAgentRepository.GetMergedTaxAgentReport();
        // Merged report rows are keyed by AgentUtin on both paths because the key is set before
        // the emptiness check.
        loadOptions.PrimaryKey = new[] { "AgentUtin" };
        if (response.Count > 0 && response != null)
        {
            responses.Data = response;
            responses.Message = "List was retrieved successfully";
            responses.ResponseCode = ApplicationConstants.SuccessResponseCode;
            responses.StatusCode = ApplicationConstants.SuccessStatusCode;
            responses.Succeeded = response.Count > 0;
            return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
        }
        responses.Data = response;
        responses.Message = "Failed to retrieve List";
        responses.ResponseCode = ApplicationConstants.FailureResponse;
        responses.StatusCode = ApplicationConstants.BadRequestStatusCode;

        // When no merged agents exist the caller gets 200 with an empty data set, just as with the
        // other list endpoints.
        return Ok(DataSourceLoader.Load(responses.Data, loadOptions));
    }
}
