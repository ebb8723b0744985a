/*
 * Exposes credit-note operations over HTTP and passes each request straight to the injected
 * credit-note repository, keeping the repository as the only state it holds. Creation, approval,
 * the dashboard and the document lookups turn the repository's StatusCode into the HTTP result:
 * success gives 200, the already-exists code is sent back as its own status, and anything else,
 * including a null result, gives 400. The two list endpoints hand the repository's rows to
 * DevExtreme's DataSourceLoader, which applies the client's grid options, and fall back to a
 * failure wrapper with 400 when there is no data or loading throws.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Helpers;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CreditNote.WebApi.Controllers.v1.CreditNote;

/// <summary>
/// Every action needs an authenticated caller because of the class-level Authorize; an action may
/// narrow this further with roles.
/// </summary>
[ApiVersion("1.0")]
[Route("api/[controller]")]
[ApiController]
[Authorize]
public class CreditNoteController : ControllerBase
{
    /// <summary>
    /// The repository does all data work for every action, so swapping the implementation changes
    /// behaviour without touching this controller.
    /// </summary>
    private readonly ICreditNoteRepository _repo;

    public CreditNoteController(ICreditNoteRepository repo)
    {
        _repo = repo;
    }

    /// <summary>
    /// Only callers in the Initiator role may create; Approval and the other actions carry no role
    /// restriction beyond the class-level check.
    /// </summary>
    [HttpPost, Route("CreateCreditNote")]
    [Authorize(Roles = "Initiator")]
    public async Task<IActionResult> CreateCreditNote(CreditNoteRequestDTO request)
    {
        var response = await _repo.CreateCreditNote(request);
        if (response != null)
        {
            // Comparisons use the repository's own StatusCode, so a success code of 200 in
            // ApplicationConstants yields Ok and, for example, an already-exists code is passed
            // through unchanged as the HTTP status.
            if (response.StatusCode == ApplicationConstants.SuccessStatusCode)
                return Ok(response);
            else if (response.StatusCode == ApplicationConstants.AlreadyExistStatusCode)
                return StatusCode(ApplicationConstants.AlreadyExistStatusCode, response);
            else
                return BadRequest(response);
        }
        else
        {
            return BadRequest(response);
        }
    }

    [HttpPost, Route("ValidateRequest")]
    [ProducesResponseType(typeof(Response<string>), 200)]
    public async Task<IActionResult> ValidateRequest([FromQuery] string Comment, string CreditNoteRequestId)
    {
        // The repository result is returned with 200 whatever it contains, so callers must read
        // the wrapper rather than the HTTP status to learn the outcome.
        var response = await _repo.ValidateCreditNoteRequest(Comment,CreditNoteRequestId);
        return Ok(response);
    }

    [HttpPost, Route("Approval")]
    public async Task<IActionResult> Approval(ApprovalDTO request)
    {
        var response = await _repo.ApproveDisapproveCreditNote(request);
        if (response != null)
        {
            if (response.StatusCode == ApplicationConstants.SuccessStatusCode)
                return Ok(response);
            else if (response.StatusCode == ApplicationConstants.AlreadyExistStatusCode)
                return StatusCode(ApplicationConstants.AlreadyExistStatusCode, response);
            else
                return BadRequest(response);
        }
        else
        {
            return BadRequest(response);
        }
    }

    /// <summary>
    /// RoleId binds from the route into the Roles enum, so the segment must parse as a member name
    /// or number or model binding fails before the repository is called.
    /// </summary>
    [HttpGet("GetDashboardStatistics/{RoleId}")]
    public async Task<IActionResult> GetDashboardStatistics([FromRoute] Roles RoleId)
    {
        var response = await _repo.GetDashboardStatistics(RoleId);
        if (response != null)
        {
            if (response.StatusCode == ApplicationConstants.SuccessStatusCode)
                return Ok(response);
            else if (response.StatusCode == ApplicationConstants.AlreadyExistStatusCode)
                return StatusCode(ApplicationConstants.AlreadyExistStatusCode, response);
            else
                return BadRequest(response);
        }
        else
        {
            return BadRequest(response);
        }
    }

    [HttpGet("GetDocumentByCreditNoteId/{CreditNote}")]
    public async Task<IActionResult> GetDocumentByCreditNoteId([FromRoute] string CreditNote)
    {
        var response = await _repo.GetDocumentByCreditNoteId(CreditNote);
        if (response != null)
        {
            if (response.StatusCode == ApplicationConstants.SuccessStatusCode)
                return Ok(response);
            else if (response.StatusCode == ApplicationConstants.AlreadyExistStatusCode)
                return StatusCode(ApplicationConstants.AlreadyExistStatusCode, response);
            else
                return BadRequest(response);
        }
        else
        {
            return BadRequest(response);
        }
    }
    [HttpGet("GetList/{IsDeletedFilter}")]
    public async Task<IActionResult> GetList(DataSourceLoadOptions loadOptions, [FromRoute] bool IsDeletedFilter)
    {

        // This reads Data from the wrapper before any check, so the code depends on the repository
        // returning a non-null wrapper.
        var response = await _repo.GetList(IsDeletedFilter);
        var data = response.Data;

        Response<List<CreditNoteResponseDTO>> rs = new Response<List<CreditNoteResponseDTO>>();
        List<CreditNoteResponseDTO> res = new List<CreditNoteResponseDTO>();
        // When the repository gives no data, or loading it throws, the failure path below answers
        // with the failure wrapper.
        if (data != null)
        {
            try
            {
                rs.Data = data;
                rs.Message = "List was retrieved successfully";
                rs.ResponseCode = ApplicationConstants.SuccessResponseCode;
                rs.StatusCode = ApplicationConstants.SuccessStatusCode;
                rs.Succeeded = true;
                // PrimaryKey tells the loader which property identifies a row, here CreditNoteId.
                loadOptions.PrimaryKey = new[] { "CreditNoteId" };

                // The body is the loader's result, with the client's filter, sort and paging
                // applied over rows already ordered newest first by CreatedOn, not the rs wrapper
                // filled above.
                return Ok(DevExtreme.AspNet.Data.DataSourceLoader.Load(rs.Data.OrderByDescending(x => x.CreatedOn), loadOptions));
            }
            catch (Exception ex)
            {
                // A loader failure is only written to the console, and control falls through to
                // the 400 failure wrapper, which then still carries the non-null data.
                Console.Write(ex.Message);
            }
        }

        // A missing result comes back as an empty list in the failure wrapper, with HTTP 400.
        rs.Data = data ?? res;
        rs.Message = "Failed to retrive List";
        rs.ResponseCode = ApplicationConstants.FailureResponse;
        rs.StatusCode = ApplicationConstants.BadRequestStatusCode;
        rs.Succeeded = false;

        return BadRequest(rs);
    }
    [HttpGet("GetApprovalDetailList/{CreditNoteId}")]
    public async Task<IActionResult> GetApprovalDetailList(DataSourceLoadOptions loadOptions, [FromRoute] string CreditNoteId)
    {

        // Unlike GetList, the repository returns the list itself, so there is no wrapper to
        // unpack.
        var response = await _repo.GetApprovalDetails(CreditNoteId);
        var data = response;

        Response<List<CreditNoteApprovalDetailDTO>> rs = new Response<List<CreditNoteApprovalDetailDTO>>();
        List<CreditNoteApprovalDetailDTO> res = new List<CreditNoteApprovalDetailDTO>();
        if (data != null)
        {
            try
            {
                rs.Data = data;
                rs.Message = "List was retrieved successfully";
                rs.ResponseCode = ApplicationConstants.SuccessResponseCode;
                rs.StatusCode = ApplicationConstants.SuccessStatusCode;
                rs.Succeeded = true;
                loadOptions.PrimaryKey = new[] { "ApprovalDetailId" };

                // Approval rows are ordered newest first by CreatedOn before the client's grid
                // options are applied, and ApprovalDetailId serves as the loader's key.
                return Ok(DevExtreme.AspNet.Data.DataSourceLoader.Load(rs.Data.OrderByDescending(x => x.CreatedOn), loadOptions));
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        // As in GetList, a null history becomes an empty list in the failure wrapper.
        rs.Data = data ?? res;
        rs.Message = "Failed to retrive List";
        rs.ResponseCode = ApplicationConstants.FailureResponse;
        rs.StatusCode = ApplicationConstants.BadRequestStatusCode;
        rs.Succeeded = false;

        // The caller gets 400 with Succeeded false both when the history is null and when loading
        // throws.
        return BadRequest(rs);
    }
}
