/*
 * Exposes HTTP endpoints for looking up, creating, validating, approving and listing TCC
 * modification records, and every action hands its input to the injected ITCCModRepository. Each
 * action requires an authenticated caller, and creating a record also requires the Initiator role.
 * Most actions answer 200 with the repository's response object whatever its outcome, so clients
 * must read the status fields in the body. Only Approval turns the repository's status code into a
 * different HTTP status.
 */
#region

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;

#endregion

namespace RevenueCompanionSuite.WebApi.Controllers.v1.Modification;

/// <summary>
/// The [controller] token takes the class name without the Controller suffix, so a lookup is sent
/// as GET api/TCCModification/search-TCC-by-TCCNo?tccNo=value.
/// </summary>
[Route("api/[controller]")]
[ApiController]
[Authorize]
public class TCCModificationController(ITCCModRepository tccRepository) : ControllerBase
{
    private readonly ITCCModRepository _tccRepository = tccRepository;

    [HttpGet("search-TCC-by-TCCNo")]
    [ProducesResponseType(typeof(ExternalApiResponse), 200)]
    [ProducesResponseType(typeof(ExternalApiResponse), 500)]
    [ProducesResponseType(typeof(ExternalApiResponse), 404)]
    public async Task<IActionResult> SearchByTCCNo([FromQuery] string tccNo)
    {
        // The query value is passed on unchanged, with no null or format check at this layer.
        ExternalApiResponse response = await _tccRepository.GetTCCDetail(tccNo);
        return Ok(response);
    }
    
    /// <summary>
    /// This adds to the class-level [Authorize], so the caller must be authenticated and also hold
    /// the Initiator role.
    /// </summary>
    [Authorize(Roles = ("Initiator"))]
    [HttpPost("CreateTCCModifyRecord")]
    [ProducesResponseType(typeof(Response<string>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> CreateTCCModifyRecord([FromBody] TCCDTO Tcc)
    {
        if (!ModelState.IsValid)
        {
            // An invalid body gets a 400 with no response object, unlike the repository's own
            // failure results, which come back as 200.
            return BadRequest();
        }
        
        Response<string> response = await _tccRepository.CreateTCCEditRecord(Tcc);

        return Ok(response);
    }

    [HttpPost]
    [Route("TCCApproval")]
    public async Task<IActionResult> Approval([FromBody] TCCApprovalDTO request)
    {
        var response = await _tccRepository.ApproveDisapproveTCC(request);
        // A null result skips both checks and reaches BadRequest(null), a 400 with an empty body.
        if (response != null)
        {
            if (response.StatusCode == Application.Constants.ApplicationConstants.SuccessStatusCode)
            {
                return Ok(response);
            }

            if (response.StatusCode == Application.Constants.ApplicationConstants.AlreadyExistStatusCode)
            {
                // The application's already-exists code is used directly as the HTTP status, so it
                // must be a valid HTTP status number.
                return StatusCode(Application.Constants.ApplicationConstants.AlreadyExistStatusCode, response);
            }
        }

        // Any other non-null status code also ends here, as a 400 carrying the repository's
        // response.
        return BadRequest(response);
    }

    [HttpPost]
    [Route("ValidateTCC")]
    [ProducesResponseType(typeof(Response<string>), 200)]
    public async Task<IActionResult> ValidateTCC([FromBody] TCCValidatorDTO model)
    {
        if (!ModelState.IsValid)
        {
            return BadRequest();
        }

        Response<string> response = await _tccRepository.ValidateTCC(model);

        return Ok(response);
    }
    #region GetTCCList

    [HttpGet("GetTCCList")]
    [ProducesResponseType(typeof(Response<string>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetTCCList()
    {
        Response<List<TCCListDTO>> response = await _tccRepository.GetTCCList();

        return Ok(response);
    }

    #endregion

    #region GetTCCApprovalDetailList

    [HttpGet]
    [Route("GetTCCApprovalDetailList/{TCCId}")]
    public async Task<IActionResult> GetTCCApprovalDetailList([FromRoute] string TCCId)
    {
        Response<List<TCCApprovalDetailDTO>> response = null;

        List<TCCApprovalDetailDTO> getData = await _tccRepository.GetTCCApprovalDetails(TCCId);

        // A null list from the repository skips the success block and produces the failure
        // response below.
        if (getData != null)
        {
            try
            {
                response = new Response<List<TCCApprovalDetailDTO>>();
                response.Data = getData;
                response.Message = "List was retrieved successfully";
                response.ResponseCode = Application.Constants.ApplicationConstants.SuccessResponseCode;
                response.StatusCode = Application.Constants.ApplicationConstants.SuccessStatusCode;
                response.Succeeded = true;
                // Sorting by CreatedOn newest first runs inside the try block, so an exception
                // here also falls through to the failure response, which then carries the unsorted
                // list.
                response.Data = response.Data.OrderByDescending(x => x.CreatedOn).ToList();

                return Ok(response);
            }
            catch (Exception ex)
            {
                // The exception is only written to the console and is not rethrown, so the client
                // receives the failure response instead.
                Console.Write(ex.Message);
            }
        }

        // The failure case still returns HTTP 200, and it sets Succeeded to false and the
        // bad-request code only inside the body.
        response = new Response<List<TCCApprovalDetailDTO>>();
        response.Data = getData;
        response.Message = "Failed to retrive List";
        response.ResponseCode = Application.Constants.ApplicationConstants.FailureResponse;
        response.StatusCode = Application.Constants.ApplicationConstants.BadRequestStatusCode;
        response.Succeeded = false;

        return Ok(response);
    }

    #endregion


    [HttpGet("GetTCCModifiedRecordByTccId")]
    [ProducesResponseType(typeof(Response<string>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetTCCModifiedRecordByTCCId(string tccId)
    {
       var response = await _tccRepository.GetTCCModifiedRecordByTCCId(tccId);

        return Ok(response);
    }

    [HttpGet("GetPendingTCCRequest")]
    [ProducesResponseType(typeof(Response<string>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetPendingTCCRequest()
    {
       var response = await _tccRepository.GetPendingTCCRequest();

        return Ok(response);
    }
    
    [HttpGet("GetApprovedTCCRequest")]
    [ProducesResponseType(typeof(Response<string>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetApprovedTCCRequest()
    {
       var response = await _tccRepository.GetApprovedTCCRequest();

        return Ok(response);
    }
    [HttpGet("GetRejectedTCCRequest")]
    [ProducesResponseType(typeof(Response<string>), 200)]
    [ProducesResponseType(typeof(Response<string>), 500)]
    [ProducesResponseType(typeof(Response<string>), 404)]
    public async Task<IActionResult> GetRejectedTCCRequest()
    {
       var response = await _tccRepository.GetRejectedTCCRequest();

        return Ok(response);
    }
}
