/*
 * Exposes authenticated HTTP endpoints for creating, validating, approving and looking up payment
 * normalization requests, plus per-user revenue code settings. Each action builds or forwards a
 * request object, sends it through the inherited Mediator and returns the handler's Response
 * wrapper, so the controller holds no state between calls. Lookup endpoints map a failed Response
 * to 400. Command endpoints and the by-id lookup return 200 whatever the outcome. List endpoints
 * pass the handler's full list to DevExtreme's DataSourceLoader, which applies the client's
 * paging, sorting and filtering in memory.
 */
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.DTOs.Normalization;
using RevenueCompanionSuite.Application.DTOs.PaymentNormalisation;
using RevenueCompanionSuite.Application.Features.CreditNote.Commands;
using RevenueCompanionSuite.Application.Features.CreditNote.Queries;
using RevenueCompanionSuite.Application.Features.Normalization.Commands;
using RevenueCompanionSuite.Application.Features.Normalization.Queries;
using RevenueCompanionSuite.Application.Helpers;
using RevenueCompanionSuite.Application.Wrappers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.WebApi.Controllers.v1;

[ApiVersion("1.0")]
[Authorize]
public class PaymentNormalizationController : BaseApiController
{

    /// <summary>
    /// Forwards the bound command unchanged and always answers 200, so callers must read Succeeded
    /// in the body to learn whether approval happened.
    /// </summary>
    [HttpPost("approve")]
    [ProducesResponseType(typeof(Response<string>), 200)]
    public async Task<IActionResult> Approve(ApproveNormalizationRequestCommand command)
    {
        var response=await Mediator.Send(command);
        return Ok(response);
    }



    [HttpPost("add-new")]
    [ProducesResponseType(typeof(Response<string>), 200)]
    public async Task<IActionResult> AddCreditNote(AddNormalizationRequestCommand command)
    {
        // Sends the add-normalization command; the same 200-on-any-outcome rule as Approve
        // applies.
        var response = await Mediator.Send(command);
        return Ok(response);
    }


    [HttpPost("ValidateRequest")]
    [ProducesResponseType(typeof(Response<string>), 200)]
    public async Task<IActionResult> ValidateRequest(ValidateNormalizationRequestCommand command)
    {
        // Validation results come back inside the Response wrapper rather than as an HTTP error
        // status.
        var response = await Mediator.Send(command);
        return Ok(response);
    }

    [HttpGet("get-assessment")]
    [ProducesResponseType(typeof(Response<SearchFromAssessmentDTO>), 200)]
    public async Task<IActionResult> GetAssessment([FromQuery] string assessmentRef,string PaymentRefNo)
    {
        Response<SearchFromAssessmentDTO> Response;
        // Both reference numbers go into one query, so the handler can match an assessment against
        // a specific payment.
        Response = await Mediator.Send(new SearchByAssessmentNoQuery() { AssessmentRefNo = assessmentRef ,PaymentRefNo=PaymentRefNo});

        // The body is the same Response object on both branches, so a 400 still carries the
        // handler's messages.
        if (Response.Succeeded)
        {
            return Ok(Response);
        }
        else
            return BadRequest(Response);
      
    }

    [HttpGet("GetAssessmentCollection")]
    [ProducesResponseType(typeof(Response<AssessmentCollectionDTO>), 200)]
    public async Task<IActionResult> GetAssessmentCollection([FromQuery] string AssessmentRefNo, [FromQuery] string PaymentRefNo)
    {
        Response<AssessmentCollectionDTO> Response;
        // Same pattern as GetAssessment, but it returns collection data for the assessment and
        // payment pair.
        Response = await Mediator.Send(new GetAssessmentCollectionQuery() { AssessmentRefNo = AssessmentRefNo, PaymentRefNo = PaymentRefNo });

        if (Response.Succeeded)
        {
            return Ok(Response);
        }
        else
            return BadRequest(Response);

    }

    [HttpGet("search-by-paymentref")]
    [ProducesResponseType(typeof(Response<SearchFromReconciliationDTO>), 200)]
    public async Task<IActionResult> SearchByPaymentRef([FromQuery] string PaymentRef)
    {
        Response<SearchFromReconciliationDTO> Response;
        // Looks up by payment reference alone; a failed lookup becomes a 400 carrying the
        // Response.
        Response = await Mediator.Send(new SearchByPaymentRefQuery() { PaymentRefNo = PaymentRef });

        if (Response.Succeeded)
        {
            return Ok(Response);
        }
        else
            return BadRequest(Response);

    }

    [HttpGet("GetRequestList")]
    [ProducesResponseType(typeof(Response<SearchFromReconciliationDTO>), 200)]
    public async Task<IActionResult> GetRequestList(DataSourceLoadOptions loadOptions, [FromQuery] int? statusId)
    {

        Response<List<NormalizationDTO>> Response;
        List<NormalizationDTO> result = new List<NormalizationDTO>();
        // A null statusId is passed through unchanged, leaving the handler to decide what an
        // unfiltered list means.
        Response = await Mediator.Send(new GetListOfCreditNoteRequestQuery() { StatusId = statusId });

        if (Response.Succeeded) {
            result = Response.Data;
            // Tells the loader which property identifies a row, so key-based operations and paging
            // order have a unique column to use.
            loadOptions.PrimaryKey = new[] { "NormalizationRequestId" };
            var loadresult = DataSourceLoader.Load(result, loadOptions);
         
            // When the loader yields no data, the handler's Response is bundled alongside the load
            // result so the client still receives its messages.
            if (loadresult.data != null)
                return Ok(loadresult);
            else
                return Ok(new { loadresult, Response });
        }  
        else
            return BadRequest(Response);
    }

    [HttpGet("GetRequestById/{RequestId}")]
    [ProducesResponseType(typeof(Response<List<SingleNormalizationResponseDTO>>), 200)]
    public async Task<IActionResult> GetRequestById([FromRoute] int RequestId)
    {

        Response<SingleNormalizationResponseDTO> Response;
        // No Succeeded check here; failures also return 200 with the wrapper.
        Response = await Mediator.Send(new GetNormalizationRequestByIdQuery() { Id = RequestId });

       
            return Ok(Response);
  
    }

    [HttpGet("get-approval-details/{creditrequestid}")]
    [ProducesResponseType(typeof(Response<List<NormalizationRequestDTO>>), 200)]
    public async Task<IActionResult> getcreditnoterequestapprovaldetails(int creditrequestid)
    {
       // The route value is copied into the query's CreditRequestId.
       var response = await Mediator.Send(new GetNormalizationRequestDetailsByCreditRequestIdQuery()
        {
            CreditRequestId = creditrequestid
        });

        return Ok(response);
    }

    //PAYMENT NORMALISATION APPROVAL

    [HttpGet("payment/approve")]
    [ProducesResponseType(typeof(List<NormalizationRequestDTO>), 200)]
    public async Task<IActionResult> GetNormalisationRequestForApproval(DataSourceLoadOptions loadOptions)
    {
        // Data is handed to the loader without checking Succeeded, so a failed query reaches
        // DataSourceLoader with whatever Data holds.
        var normalistionRequests = await Mediator.Send(new GetPendingNormalizationRequestQuery());
        // The key name must match a property on the returned items for key-based loader operations
        // to work.
        loadOptions.PrimaryKey = new[] { "NormalisationRequestId" };
        var loadRequest = DataSourceLoader.Load(normalistionRequests.Data, loadOptions);
        return Ok(loadRequest);
    }

    [HttpGet]
    [Route("payment/approveDA")]
    public async Task<IActionResult> GetNormalisationRequestForApprovalForDAPayers(DataSourceLoadOptions loadOptions)
    {
        // Same flow as the general approval list, but it sends GetNormalisationRequestDAQuery. The
        // key is set before the call, which has no effect on the result.
        loadOptions.PrimaryKey = new[] { "NormalisationRequestId" };
        var normalistionRequests = await Mediator.Send(new GetNormalisationRequestDAQuery());
        var loadRequest = DataSourceLoader.Load(normalistionRequests.Data, loadOptions);
        return Ok(loadRequest);
    }

    [HttpGet]
    [Route("payment/approveAG")]
    public async Task<IActionResult> GetNormalisationRequestForApprovalForAgentPayers(DataSourceLoadOptions loadOptions)
    {
        loadOptions.PrimaryKey = new[] { "NormalisationRequestId" };
        // Same flow as the DA list, but it uses GetNormalisationRequestAGQuery.
        var normalistionRequests = await Mediator.Send(new GetNormalisationRequestAGQuery());
        var loadRequest = DataSourceLoader.Load(normalistionRequests.Data, loadOptions);
        return Ok(loadRequest);
    }

    [HttpPost("update-user-revenue")]
    [ProducesResponseType(typeof(Response<string>), 200)]
    public async Task<IActionResult> UpdateUserRevenueAsync([FromBody] UpdateUserRevenueDto request)
    {
        // Only UserId and RevenueCode are copied from the body into the command; the DTO's other
        // members are not forwarded.
        var response = await Mediator.Send(new UpdateUserRevenueRequestCommand { UserId = request.UserId, RevenueCode = request.RevenueCode });
        return Ok(response);
    }

    [HttpGet("get-user-revenue")]
    [ProducesResponseType(typeof(Response<List<UserRevenueResponseDto>>), 200)]
    public async Task<IActionResult> GetUserRevenueAsync(string userId)
    {
        // userId binds from the query string, and a missing value reaches the handler as null.
        var response = await Mediator.Send(new GetUserRevenueQuery { UserId = userId });
        return Ok(response);
    }
}
