/*
 * Exposes authorized HTTP endpoints for per-merchant module approval settings and for mapping
 * users to initiators. The approval update and the single-setting lookup are sent through Mediator
 * and always returned with HTTP 200. The two list endpoints wrap repository or query results in a
 * Response and pass them through DevExtreme's DataSourceLoader, so the client's load options shape
 * the rows. The remaining endpoints call IModuleRepository directly and turn the StatusCode it
 * reports into an HTTP status.
 */
using DevExtreme.AspNet.Data;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs;
using RevenueCompanionSuite.Application.DTOs.ModuleApproval;
using RevenueCompanionSuite.Application.Features.Module.Query;
using RevenueCompanionSuite.Application.Features.ModuleApproval.Command;
using RevenueCompanionSuite.Application.Features.ModuleApproval.Query;
using RevenueCompanionSuite.Application.Helpers;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using System;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Primitives;
namespace RevenueCompanionSuite.WebApi.Controllers.v1.ModuleApproval
{
    [ApiController]
    [Route("api/[controller]")]
    [Authorize]
    public class ModuleApprovalController : BaseApiController
    {

        private readonly ApplicationDbContext _context;
        private readonly IMapper _mapper;
        private readonly IModuleRepository _repo;

        /// <summary>
        /// All three dependencies come from dependency injection, and the controller only stores
        /// them.
        /// </summary>
        public ModuleApprovalController(ApplicationDbContext context, IMapper mapper, IModuleRepository repo)
        {
            _context = context;
            _mapper = mapper;
            _repo = repo;
        }

        [HttpPost]
        [Route("UpdateCreateModuleApproval")]
        [ProducesResponseType(typeof(Response<string>), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(Response<string>), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(Response<string>), StatusCodes.Status500InternalServerError)]


        public async Task<IActionResult> UpdateCreateModuleApproval(UpdateModuleApprovalCommand command)
        {
            // Whatever the handler returns is sent with HTTP 200, so callers must read the outcome
            // from the response body rather than the HTTP status.
            var response = await Mediator.Send(command);
            return Ok(response);
        }

        [HttpGet]
        [Route("GetModuleSettingById/{MerchantCode}/{ModuleId}")]
        [ProducesResponseType(typeof(Response<string>), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(Response<string>), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(Response<string>), StatusCodes.Status500InternalServerError)]


        public async Task<IActionResult> GetModuleSettingById([FromRoute] string MerchantCode, int ModuleId)
        {
            // ModuleId has no [FromRoute], but under [ApiController] a simple parameter whose name
            // matches a route template value is still bound from the route.
            return Ok(await Mediator.Send(new GetModuleApprovalByIdQuery() { MerchantCode = MerchantCode, ModuleId = ModuleId }));
        }

        [HttpGet]
        [Route("AllModules/{MerchantCode}")]
        [ProducesResponseType(typeof(Response<string>), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(Response<string>), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(Response<string>), StatusCodes.Status500InternalServerError)]


        public async Task<IActionResult> AllModules(DataSourceLoadOptions loadOptions, [FromRoute] string MerchantCode)
        {
            // A null result is the only case that skips straight to the failure response below.
            var data = await Mediator.Send(new GetAllModulesQuery() { MerchantCode = MerchantCode });
            var result = new Response<List<ModuleDTO>>();
            if (data != null)
            {
                try
                {
                    result.Data = data;
                    result.Message = $"List was retrieved successfully";
                    result.ResponseCode = ApplicationConstants.SuccessResponseCode;
                    result.StatusCode = ApplicationConstants.SuccessStatusCode;
                    result.Succeeded = true;
                    // Names ModuleId as the row key that DataSourceLoader uses for its key-based
                    // operations.
                    loadOptions.PrimaryKey = new[] { "ModuleId" };

                    // The list is sorted by ModuleId in descending order before the client's
                    // options are applied, so ids 3, 7, 5 are loaded as 7, 5, 3. On success the
                    // body is the loader's result, not the Response wrapper filled in above.
                    return Ok(DataSourceLoader.Load(result.Data.OrderByDescending(x => x.ModuleId), loadOptions));
                }
                catch (Exception e)
                {
                    // An exception thrown while loading is only written to the console, and
                    // control falls through to the failure response.
                    Console.Write(e.Message);
                }

            }

            // Reached when data is null or loading threw. It is still returned with HTTP 200, with
            // Succeeded false and BadRequestStatusCode carried inside the body.
            result.Data = data;
            result.Message = $"Failed to retrive List";
            result.ResponseCode = ApplicationConstants.FailureResponse;
            result.StatusCode = ApplicationConstants.BadRequestStatusCode;
            result.Succeeded = false;


            return Ok(result);

        }



        /// <summary>
        /// The route segment get-userlist-for-map does not match the action name, so clients must
        /// call the route rather than anything named CheckMapStatus.
        /// </summary>
        [HttpGet("get-userlist-for-map/{InitiatorUserId}")]
        public async Task<IActionResult> CheckMapStatus([FromRoute] string InitiatorUserId)
        {
            var check = await _repo.CheckMapStatus(InitiatorUserId);
            // Maps the repository's StatusCode to an HTTP result: SuccessStatusCode gives 200,
            // AlreadyExistStatusCode is sent as that same numeric status, and any other code gives
            // 400. In every case the repository's object is the response body.
            if (check.StatusCode == ApplicationConstants.SuccessStatusCode)
            {
                return Ok(check);
            }
            else if (check.StatusCode == ApplicationConstants.AlreadyExistStatusCode)
            {
                return StatusCode(ApplicationConstants.AlreadyExistStatusCode, check);
            }

            return BadRequest(check);


        }

        [HttpGet("GetAllInitiators")]
        public async Task<IActionResult> GetAllInitiators()
        {
            // Uses the same status translation as CheckMapStatus, with no input to pass through.
            var check = await _repo.GetAllInitiators();
            if (check.StatusCode == ApplicationConstants.SuccessStatusCode)
            {
                return Ok(check);
            }
            else if (check.StatusCode == ApplicationConstants.AlreadyExistStatusCode)
            {
                return StatusCode(ApplicationConstants.AlreadyExistStatusCode, check);
            }

            return BadRequest(check);
        }

        [HttpGet("GetUsersMappedToInitiators/{InitiatorUserId}")]
        public async Task<IActionResult> GetUsersMappedToInitiators([FromRoute] string InitiatorUserId)
        {
            // Uses the same status translation as CheckMapStatus, scoped to the initiator id taken
            // from the route.
            var check = await _repo.GetUsersMappedToInitiators(InitiatorUserId);
            if (check.StatusCode == ApplicationConstants.SuccessStatusCode)
            {
                return Ok(check);
            }
            else if (check.StatusCode == ApplicationConstants.AlreadyExistStatusCode)
            {
                return StatusCode(ApplicationConstants.AlreadyExistStatusCode, check);
            }

            return BadRequest(check);
        }

        [HttpGet("GetAllMappedInitiators")]
        public async Task<IActionResult> GetAllMappedInitiators(DataSourceLoadOptions loadOptions)
        {
            // Only a null result skips the success branch below.
            var check = await _repo.GetAllMappedInitiators();
            var result = new Response<List<MappedUsersDTO>>();
            if (check != null)
            {
                try
                {
                    // The explicit cast needs the repository's object to be a List<MappedUsersDTO>
                    // at runtime, and an InvalidCastException here is caught by the handler below.
                    result.Data = (List<MappedUsersDTO>)check;
                    result.Message = $"List was retrieved successfully";
                    result.ResponseCode = ApplicationConstants.SuccessResponseCode;
                    result.StatusCode = ApplicationConstants.SuccessStatusCode;
                    result.Succeeded = true;
                    // Id is the key property DataSourceLoader uses for these rows.
                    loadOptions.PrimaryKey = new[] { "Id" };


                    // No ordering is applied here, so rows come in the repository's order unless
                    // the load options request a sort.
                    return Ok(DataSourceLoader.Load(result.Data, loadOptions));
                }

                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
            }

            // Builds the failure response with the same fields as the one in AllModules, also
            // returned with HTTP 200.
            result.Data = (List<MappedUsersDTO>)check;
            result.Message = $"Failed to retrive List";
            result.ResponseCode = ApplicationConstants.FailureResponse;
            result.StatusCode = ApplicationConstants.BadRequestStatusCode;
            result.Succeeded = false;


            return Ok(result);
        }
        [HttpPost("UnmapUser")]
        public async Task<IActionResult> UnmapUser([FromBody] MapUserDTO request)
        {
            // The request body goes straight to the repository, and its StatusCode is translated
            // to HTTP the same way as in CheckMapStatus.
            var check = await _repo.UnmapUser(request);
            if (check.StatusCode == ApplicationConstants.SuccessStatusCode)
            {
                return Ok(check);
            }
            else if (check.StatusCode == ApplicationConstants.AlreadyExistStatusCode)
            {
                return StatusCode(ApplicationConstants.AlreadyExistStatusCode, check);
            }

            return BadRequest(check);
        }

        [HttpPost("MapUser")]
        public async Task<IActionResult> MapUser([FromBody] MapUserDTO request)
        {
            // Mirrors UnmapUser. An AlreadyExistStatusCode result is passed back to the client as
            // that status code instead of 400.
            var check = await _repo.MapUser(request);
            if (check.StatusCode == ApplicationConstants.SuccessStatusCode)
            {
                return Ok(check);
            }
            else if (check.StatusCode == ApplicationConstants.AlreadyExistStatusCode)
            {
                return StatusCode(ApplicationConstants.AlreadyExistStatusCode, check);
            }

            return BadRequest(check);
        }

    }
}
