/*
 * Serves two read-only lookup lists over HTTP GET, approval ranks through a generic repository and
 * banks straight from the database context, each wrapped by ApplicationConstants.SuccessMessage
 * and returned as 200 OK.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;

namespace RevenueCompanionSuite.WebApi.Controllers.v1.Shared
{
    /// <summary>
    /// The [controller] token resolves to "General", so the endpoints are
    /// api/General/ApprovalRanking and api/General/Banks.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class GeneralController : ControllerBase
    {
        private readonly IGenericRepositoryAsync<ApprovalRank> _genericrepo;
        private readonly ApplicationDbContext _context;
        public GeneralController(IGenericRepositoryAsync<ApprovalRank> genericrepo, ApplicationDbContext context)
        {
            _genericrepo = genericrepo;
            _context = context;
        }

        [HttpGet("ApprovalRanking")]
        public async Task<IActionResult> ApprovalRanking()
        {
            // Loads every approval rank with no filtering or paging; an empty table gives an empty
            // list, still returned as a success.
            var approvalRanks = await _genericrepo.GetAllAsync();
            var response = ApplicationConstants.SuccessMessage(approvalRanks, "List retrieved");
            return Ok(response);
        }

        #region Accounts

        [HttpGet("Banks")]
        public async Task<IActionResult> GetBanks()
        {
            // Reads the Bank set directly from the context rather than through a repository,
            // loading all rows at once.
            var banks = await _context.Bank.ToListAsync();
            var response = ApplicationConstants.SuccessMessage(banks, "List retrieved");
            return Ok(response);

        }
        #endregion
    }
}
