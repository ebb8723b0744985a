/*
 * Exposes high-net-worth individual operations over HTTP to authorized callers, and hands each
 * request to the injected IHighNetWorth service. The service's response wrapper carries Succeeded,
 * StatusCode and Data, and each action turns it into an HTTP result. Two list actions filter, sort
 * and page the service's full list in memory with DevExtreme's DataSourceLoader. The taxpayer list
 * instead passes the load options to the service and returns its already-shaped page. The write
 * and lookup actions return the service's status code and wrapper unchanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RevenueCompanionSuite.Application.DTOs.HighNetWorth;
using RevenueCompanionSuite.Application.Helpers;

namespace RevenueCompanionSuite.WebApi.Controllers.v1
{
    /// <summary>
    /// The route resolves to api/HighNetWorth, and Authorize covers every action in the class.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class HighNetWorthController : ControllerBase
    {
        /// <summary>
        /// The service is the controller's only collaborator, and the controller keeps no other
        /// state between requests.
        /// </summary>
        private readonly Application.Interfaces.IHighNetWorth _repo;
        public HighNetWorthController(Application.Interfaces.IHighNetWorth repo)
        {
            _repo = repo;
        }
        [HttpGet("GetAllHighNetWorthIndividual")]
        [ProducesResponseType(typeof(Application.Wrappers.Response<Application.DTOs.CreditNote.SearchFromReconciliationDTO>), 200)]
        public async Task<IActionResult> GetAllHighNetWorthIndividual(DataSourceLoadOptions loadOptions, [FromQuery] bool includeInactive = false)
        {
            var res = new List<HighNetworthExternalResponse>();
            // Inactive individuals are left out unless the caller sends includeInactive=true in
            // the query string.
            var response = await _repo.GetAllHighNetWorthIndividuals(includeInactive);
            if (response.Succeeded)
            {
                res = response.Data;
                // Setting the key to HighNetWorthId before Load lets the loader identify rows by
                // it when it pages or selects.
                loadOptions.PrimaryKey = new[] { nameof(HighNetworthExternalResponse.HighNetWorthId) };
                // The loader applies the client's filter, sort, skip/take and grouping to the list
                // already in memory.
                var result = DevExtreme.AspNet.Data.DataSourceLoader.Load(res, loadOptions);
                // When the load result has no data, the body holds both the load result and the
                // service response, so the caller still sees the service's message.
                if (result.data == null)
                {
                    return Ok(new { result, response });
                }
                return Ok(result);
            }
            // Failures pass the service's own status code through.
            return StatusCode(response.StatusCode, response);
        }
        [HttpGet("GetAllHighNetWorthIndividualForApproval")]
        [ProducesResponseType(typeof(Application.Wrappers.Response<Application.DTOs.CreditNote.SearchFromReconciliationDTO>), 200)]
        public async Task<IActionResult> GetAllHighNetWorthIndividualForApproval(DataSourceLoadOptions loadOptions)
        {
            var res = new List<HighNetWorthResponse>();
            var response = await _repo.GetAllHighNetWorthIndividualsForApproval();
            if (response.Succeeded)
            {
                res = response.Data;
                loadOptions.PrimaryKey = new[] { nameof(HighNetWorthResponse.HighNetWorthId) };
                var result = DevExtreme.AspNet.Data.DataSourceLoader.Load(res, loadOptions);
                if (result.data == null)
                {
                    return Ok(new { result, response });
                }
                return Ok(result);
            }
            // Unlike the list above, any failure here is answered with 400, whatever status the
            // service set.
            return BadRequest(response);

        }

        [HttpGet("GetTaxPayerList")]
        [ProducesResponseType(typeof(Application.Wrappers.Response<Application.DTOs.CreditNote.SearchFromReconciliationDTO>), 200)]
        public async Task<IActionResult> GetTaxPayerList(DataSourceLoadOptions loadOptions)
        {
            var res = new List<TaxPayerList>();
            // The load options go to the service, which returns the page along with its counts, so
            // the controller does not run the loader again.
            var response = await _repo.GetListOfTaxPayers(loadOptions);
            if (response.Succeeded)
            {
                res = response.Data.Data;
                loadOptions.PrimaryKey = new[] { "payerUtin" };
                // The anonymous body copies Data, TotalCount, GroupCount and Summary from the
                // service's result into a load-result-shaped object.
                return Ok(new
                {
                    Data = res,
                    TotalCount = response.Data.TotalCount,
                    GroupCount = response.Data.GroupCount,
                    Summary = response.Data.Summary
                });
            }
            return BadRequest(response);
        }

        [HttpPost]
        [Route("create-highNetWorth-Individuals")]
        [ProducesResponseType(typeof(Application.Wrappers.Response<string>), 200)]
        public async Task<IActionResult> CreateHNI([FromBody] List<CreateHighNetWorthRequest> request)
        {
            // The whole list is sent to the service in one call, and the HTTP status comes from
            // the service's response.
            var response = await _repo.CreateHighNetWorthIndividual(request);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost]
        [Route("reset-highNetWorth-Individuals")]
        [ProducesResponseType(typeof(Application.Wrappers.Response<string>), 200)]
        public async Task<IActionResult> ResetHNIPayers()
        {
            // Takes no body, and the service decides the status it returns.
            var response = await _repo.ResetHighNetWorthPayers();
            return StatusCode(response.StatusCode, response);
        }

        [HttpGet]
        [Route("get-hni-by-id-for-approval")]
        [ProducesResponseType(typeof(Application.Wrappers.Response<string>), 200)]
        public async Task<IActionResult> GetHNIById(int id)
        {
            // The id is bound from the query string.
            var response = await _repo.GetHighNetWorthById(id);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost]
        [Route("approve-disapprove-hni-request")]
        [ProducesResponseType(typeof(Application.Wrappers.Response<string>), 200)]
        public async Task<IActionResult> ApproveDisapproveHNI([FromBody] HighNetworthApprovalRequestDto request)
        {
            // The approve-or-disapprove decision is carried inside the request DTO, and the
            // service's status code is returned as is.
            var response = await _repo.ApproveOrDisApproveRequest(request);
            return StatusCode(response.StatusCode, response);
        }
    }
}
