/*
 * Defines a controller routed at api/ApprovalRanking that has no actions, so it maps no endpoints.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using RevenueCompanionSuite.Application.Interfaces.Repositories;

namespace RevenueCompanionSuite.WebApi.Controllers.v1
{
    [ApiController]
    [Route("api/[controller]")]
    public class ApprovalRankingController : ControllerBase
    {
        public ApprovalRankingController()
        {
        }
    }
}
