/*
 * Exposes the payment-modification workflow over HTTP under api/PaymentModification, with every
 * action open only to authenticated users. Most actions pass their input straight to the injected
 * payment repository. The revenue list is the exception: it goes through the mediator inherited
 * from the base controller. Each action turns the outcome into a status code in its own way. Some
 * switch on a Succeeded flag or a StatusCode in the result, while several return 200 and leave
 * success or failure to the response body.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Features.ReceiptModification.Queries;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.WebApi.Controllers.v1.Modification
{
    /// <summary>
    /// The class-level Authorize applies to all actions below, and the create action adds an
    /// Initiator role requirement on top of it.
    /// </summary>
    [ApiVersion("1.0")]
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class PaymentModificationController : BaseApiController
    {
        /// <summary>
        /// The only data source for every action except Get-Revenue; it is supplied through
        /// dependency injection.
        /// </summary>
        private readonly IPaymentModRepository _receiptModRepository;

        public PaymentModificationController(IPaymentModRepository receiptModRepository)
        {
            _receiptModRepository = receiptModRepository;
        }

        [HttpGet("search-Payment-by-PaymentRefNo")]
        [ProducesResponseType(typeof(ExternalApiResponse), 200)]
        [ProducesResponseType(typeof(ExternalApiResponse), 400)]
        [ProducesResponseType(typeof(ExternalApiResponse), 500)]
        public async Task<IActionResult> SearchByPaymentRef([FromQuery] string paymentRefNo)
        {
            // paymentRefNo comes from the query string and is passed through unchecked, so an
            // absent parameter reaches the repository as null.
            var result = await _receiptModRepository.GetPaymentDetail(paymentRefNo);
            // The same result object is the body for both outcomes; only the Succeeded flag
            // chooses between 200 and 400.
            if (result.Succeeded)
                return Ok(result);
            return BadRequest(result);
        }

        [HttpGet("Get-Revenue")]
        [ProducesResponseType(typeof(Response<GetRevenueDTO>), 200)]
        public async Task<IActionResult> getAllRevenue()
        {
            // The query object carries no parameters; its handler, resolved by the mediator,
            // produces the whole revenue list.
            var result = await Mediator.Send(new ConfirmGetAllReveune());
            if (result.Succeeded)
                return Ok(result);
            return BadRequest(result);
        }

        [Authorize(Roles = "Initiator")]
        [HttpPost("CreatePaymentModifyRecord")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        [ProducesResponseType(typeof(Response<string>), 500)]
        [ProducesResponseType(typeof(Response<string>), 404)]
        public async Task<IActionResult> CreatePaymentModifyRecord([FromBody] PaymentDTO payment)
        {
            // Rejects an invalid body with an empty 400, without returning the validation errors
            // to the caller.
            if (!ModelState.IsValid)
            {
                return BadRequest();
            }
            // Returned as 200 whatever it contains, so callers must read the body to learn whether
            // the record was created.
            var response = await _receiptModRepository.CreatePaymentModifyRecord(payment);
            return Ok(response);
        }

        [HttpPost]
        [Route("PaymentApproval")]
        public async Task<IActionResult> Approval([FromBody] PaymentApprovalDTO request)
        {
            // The repository's StatusCode drives the HTTP code: the success code gives 200, the
            // already-exists code is passed through unchanged, and any other code gives 400.
            var response = await _receiptModRepository.ApproveDisapprovePayment(request);
            if (response != null)
            {
                if (response.StatusCode == ApplicationConstants.SuccessStatusCode)
                {
                    return Ok(response);
                }
                else if (response.StatusCode == ApplicationConstants.AlreadyExistStatusCode)
                {
                    return StatusCode(ApplicationConstants.AlreadyExistStatusCode, response); // Special 409 response
                }
                return BadRequest(response);
            }
            // A null response from the repository also ends here, giving 400 with a null payload.
            return BadRequest(response);
        }

        [HttpPost]
        [Route("ValidatePayment")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        public async Task<IActionResult> ValidatePayment([FromBody] PaymentValidatorDTO model)
        {
            // Same empty-400 validation guard as the create action.
            if (!ModelState.IsValid)
            {
                return BadRequest();
            }
            var response = await _receiptModRepository.ValidatePayment(model);
            return Ok(response);
        }

        [HttpGet("GetPaymentList")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        [ProducesResponseType(typeof(Response<string>), 500)]
        [ProducesResponseType(typeof(Response<string>), 404)]
        public async Task<IActionResult> GetPaymentList()
        {
            // The full payment list is returned as 200 with no status mapping.
            var response = await _receiptModRepository.GetPaymentList();
            return Ok(response);
        }

        [HttpGet]
        [Route("GetPaymentApprovalDetailList/{paymentId}")]
        public async Task<IActionResult> GetPaymentApprovalDetailList([FromRoute] string paymentId)
        {
            // Both outcomes below return HTTP 200; failure shows only in the body, through
            // Succeeded = false and the bad-request StatusCode.
            var result = await _receiptModRepository.GetPaymentApprovalDetails(paymentId);
            var data = new Response<List<PaymentApprovalDetailDTO>>();
            var list = new List<PaymentApprovalDetailDTO>();
            if (result != null)
            {
                try
                {
                    data.Data = result;
                    data.Message = "List was retrieved successfully";
                    data.ResponseCode = ApplicationConstants.SuccessResponseCode;
                    data.StatusCode = ApplicationConstants.SuccessStatusCode;
                    data.Succeeded = true;
                    // Sorts newest first, so entries with CreatedOn values 1, 3 and 2 come out as
                    // 3, 2, 1. This runs inside the try so that a failure while sorting falls
                    // through to the failure response.
                    data.Data = data.Data.OrderByDescending(x => x.CreatedOn).ToList();
                    return Ok(data);
                }
                catch (Exception ex)
                {
                    // The exception is written to the console and not rethrown, so control drops
                    // into the failure block below.
                    Console.Write(ex.Message);
                }
            }
            // Reached when the repository returned null, giving Data = null, or after an
            // exception, where Data holds the repository's list unsorted.
            data.Data = result;
            data.Message = "Failed to retrive List";
            data.ResponseCode = ApplicationConstants.FailureResponse;
            data.StatusCode = ApplicationConstants.BadRequestStatusCode;
            data.Succeeded = false;
            return Ok(data);
        }

        [HttpGet("GetPaymentModifiedRecordByPaymentId/{paymentId}")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        [ProducesResponseType(typeof(Response<string>), 500)]
        [ProducesResponseType(typeof(Response<string>), 404)]
        public async Task<IActionResult> GetPaymentModifiedRecordByPaymentId([FromRoute] string paymentId)
        {
            // The route segment paymentId goes to the repository as a string, and the result is
            // returned as 200 regardless of content.
            var response = await _receiptModRepository.GetPaymentModifiedRecordByPaymentId(paymentId);
            return Ok(response);
        }

        [HttpGet("GetPendingPaymentRequest")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        [ProducesResponseType(typeof(Response<string>), 500)]
        [ProducesResponseType(typeof(Response<string>), 404)]
        public async Task<IActionResult> GetPendingPaymentRequest()
        {
            // Pending, approved and rejected requests each have their own repository query, and
            // all three return 200 unconditionally.
            var response = await _receiptModRepository.GetPendingPaymentRequest();
            return Ok(response);
        }

        [HttpGet("GetApprovedPaymentRequest")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        [ProducesResponseType(typeof(Response<string>), 500)]
        [ProducesResponseType(typeof(Response<string>), 404)]
        public async Task<IActionResult> GetApprovedPaymentRequest()
        {
            // Like the pending list, the result is returned as 200 whatever it contains.
            var response = await _receiptModRepository.GetApprovedPaymentRequest();
            return Ok(response);
        }

        [HttpGet("GetRejectedPaymentRequest")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        [ProducesResponseType(typeof(Response<string>), 500)]
        [ProducesResponseType(typeof(Response<string>), 404)]
        public async Task<IActionResult> GetRejectedPaymentRequest()
        {
            // Like the pending list, the result is returned as 200 whatever it contains.
            var response = await _receiptModRepository.GetRejectedPaymentRequest();
            return Ok(response);
        }
    }
}
