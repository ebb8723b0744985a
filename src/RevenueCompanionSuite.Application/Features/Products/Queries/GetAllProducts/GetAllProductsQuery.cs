/*
 * Defines a MediatR request that asks for one page of product view models, wrapped in a
 * PagedResponse. The request carries only the page number and page size. Its handler is whichever
 * class is registered for this request type.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;

using System.Collections.Generic;

namespace RevenueCompanionSuite.Application.Features.Products.Queries.GetAllProducts
{
        public class GetAllProductsQuery : IRequest<PagedResponse<IEnumerable<GetAllProductsViewModel>>>
        {
            /// <summary>
            /// Neither paging value is range-checked here, so zero or negative numbers reach the
            /// handler exactly as set.
            /// </summary>
            public int PageNumber { get; set; }
            public int PageSize { get; set; }
        }
}
