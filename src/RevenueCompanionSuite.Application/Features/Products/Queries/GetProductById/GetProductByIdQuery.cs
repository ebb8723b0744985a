/*
 * Looks up a single product by its integer id through MediatR. The query carries the id. Its
 * nested handler asks the async product repository for that record. A product that is found is
 * wrapped in a Response. When the repository returns nothing, the handler throws an ApiException.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities;


using System.Threading;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Application.Features.Products.Queries.GetProductById
{
    
    public class GetProductByIdQuery : IRequest<Response<Product>>
    {
        public int Id { get; set; }
        /// <summary>
        /// The handler is nested inside the query class, but MediatR matches it through its
        /// IRequestHandler interface, not through where it is declared.
        /// </summary>
        public class GetProductByIdQueryHandler : IRequestHandler<GetProductByIdQuery, Response<Product>>
        {
            private readonly IProductRepositoryAsync _productRepository;

            public GetProductByIdQueryHandler(IProductRepositoryAsync productRepository)
            {
                _productRepository = productRepository;
            }
          

            public async Task<Response<Product>> Handle(GetProductByIdQuery query, CancellationToken cancellationToken)
            {
                var product = await _productRepository.GetByIdAsync(query.Id);
                // A null result becomes an ApiException instead of an empty Response, so a caller
                // that gets a Response always has a product in it.
                if (product == null) throw new ApiException($"Product Not Found.");
                return new Response<Product>(product);
            }
        }
    }
}
