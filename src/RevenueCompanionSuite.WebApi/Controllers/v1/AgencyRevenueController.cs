/*
 * Exposes create, update, delete, restore, lookup, listing, approval and document actions for
 * agencies and revenues under api/AgencyRevenue, for authenticated callers. Every action hands its
 * work to IAgencyRevenueRepository. Most actions copy the repository response's StatusCode onto
 * the HTTP reply. The two listing actions work differently: they pass the repository data through
 * DevExtreme's DataSourceLoader, so the client's load options shape the list, and they answer 400
 * when the repository reports a failure. The controller keeps no state beyond the repository
 * reference.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using RevenueCompanionSuite.Application.DTOs.AgencyRevenue;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Helpers;
using RevenueCompanionSuite.Application.Interfaces.Repositories;

namespace RevenueCompanionSuite.WebApi.Controllers.v1
{
    [ApiController]
    [Route("api/[controller]")]
    [Microsoft.AspNetCore.Authorization.Authorize]
    public class AgencyRevenueController : ControllerBase
    {
        private readonly IAgencyRevenueRepository _repo;

        public AgencyRevenueController(IAgencyRevenueRepository repo)
        {
            _repo = repo;
        }

        [HttpPost]
        [Route("create-agency")]
        public async Task<IActionResult> CreateAgency([FromBody] CreateAgencyDto request)
        {
            var response = await _repo.CreateAgency(request);
            return StatusCode(response.StatusCode, response);
        }
        
        [HttpPost]
        [Route("create-revenue")]
        public async Task<IActionResult> CreateRevenue([FromBody] CreateRevenueDto request)
        {
            var response = await _repo.CreateRevenue(request);
            return StatusCode(response.StatusCode, response);
        }
        /// <summary>
        /// agencyId has no binding attribute, so as a simple type under [ApiController] it is read
        /// from the query string even though this is a POST. The other id-only actions bind the
        /// same way.
        /// </summary>
        [HttpPost]
        [Route("delete-agency")]
        public async Task<IActionResult> DeleteAgency(long agencyId)
        {
            var response = await _repo.DeleteAgency(agencyId);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost]
        [Route("restore-agency")]
        public async Task<IActionResult> RestoreAgency(long agencyId)
        {
            var response = await _repo.RestoreAgency(agencyId);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost]
        [Route("update-agency")]
        public async Task<IActionResult> UpdateAgency([FromBody] UpdateAgencyDto request)
        {
            var response = await _repo.UpdateAgency(request);
            return StatusCode(response.StatusCode, response);
        }
        [HttpGet]
        [Route("get-agency-by-id")]
        public async Task<IActionResult> GetAgencyById(long agencyId)
        {
            var response = await _repo.GetAgencyById(agencyId);
            return StatusCode(response.StatusCode, response);
        }

        [HttpGet]
        [Route("get-all-agency-request")]
        public async Task<IActionResult> GetAllAgency(DataSourceLoadOptions loadOptions, [FromQuery] AgencyRevenueStatus? status)
        {
            var response = await _repo.GetAllAgency(status);
            if (response.Succeeded)
            {
                // Names Id as the key of the returned items, replacing any key the client sent.
                loadOptions.PrimaryKey = new[] { "Id" };
                // DataSourceLoader applies the client's load options, such as filtering, sorting,
                // paging or grouping, to the data the repository returned.
                var result = DevExtreme.AspNet.Data.DataSourceLoader.Load(response.Data, loadOptions);
                // A non-null data list is returned alone in DevExtreme's load-result shape.
                if (result.data != null)
                {
                    return Ok(result);
                }
                else
                {
                    // When the loader produced no data list, the repository response is sent
                    // alongside the load result, still with 200, so the client can see the
                    // repository's message.
                    return Ok(new { result, response });
                }
            }
            else
            {
                // Any repository failure becomes 400 here, whatever StatusCode the repository set.
                // The single-record actions instead use the repository's status.
                return BadRequest(response);
            }
        }
        
        
        [HttpPost]
        [Route("delete-revenue")]
        public async Task<IActionResult> DeleteRevenue(long id)
        {
            var response = await _repo.DeleteRevenue(id);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost]
        [Route("restore-revenue")]
        public async Task<IActionResult> RestoreRevenue(long id)
        {
            var response = await _repo.RestoreRevenue(id);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost]
        [Route("update-revenue")]
        public async Task<IActionResult> UpdateRevenue([FromBody] UpdateRevenueDto request)
        {
            var response = await _repo.UpdateRevenue(request);
            return StatusCode(response.StatusCode, response);
        }
        [HttpGet]
        [Route("get-revenue-by-id")]
        public async Task<IActionResult> GetRevenueById(long id)
        {
            var response = await _repo.GetRevenueById(id);
            return StatusCode(response.StatusCode, response);
        }

        [HttpGet]
        [Route("get-all-revenue-request")]
        public async Task<IActionResult> GetAllRevenue(DataSourceLoadOptions loadOptions, [FromQuery] AgencyRevenueStatus? status)
        {
            // Follows the same succeed, load, then fall-back flow as GetAllAgency, but for
            // revenues.
            var response = await _repo.GetAllRevenue(status);
            if (response.Succeeded)
            {
                loadOptions.PrimaryKey = new[] { "Id" };
                var result = DevExtreme.AspNet.Data.DataSourceLoader.Load(response.Data, loadOptions);
                if (result.data != null)
                {
                    return Ok(result);
                }
                else
                {
                    return Ok(new { result, response });
                }
            }
            else
            {
                return BadRequest(response);
            }
        }
        [HttpPost]
        [Route("approve")]
        public async Task<IActionResult> Approval(ApprovalType approvalType, long id, bool isApproved)
        {
            var response = await _repo.ApproveRevenueAgency(approvalType, id, isApproved);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost]
        [Route("delete-document")]
        public async Task<IActionResult> DeleteDocument(long id)
        {
            var response = await _repo.DeleteAgencyDocument(id);
            return StatusCode(response.StatusCode, response);
        }

        /// <summary>
        /// The document is fetched through a POST, with its id read from the query string.
        /// </summary>
        [HttpPost]
        [Route("get-document-by-id")]
        public async Task<IActionResult> GetDocumentById(long id)
        {
            var response = await _repo.GetAgencyDocumentById(id);
            return StatusCode(response.StatusCode, response);
        }

    }
}
