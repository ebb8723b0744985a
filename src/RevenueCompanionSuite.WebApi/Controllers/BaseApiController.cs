/*
 * Base for versioned API controllers: routes them under api/v{version}/{controller} and resolves
 * the mediator from the request's services on first use.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace RevenueCompanionSuite.WebApi.Controllers
{
    [ApiController]
    [Route("api/v{version:apiVersion}/[controller]")]
    public abstract class BaseApiController : ControllerBase
    {
        private IMediator _mediator;
        protected IMediator Mediator => _mediator ??= HttpContext.RequestServices.GetService<IMediator>();
    }
}
