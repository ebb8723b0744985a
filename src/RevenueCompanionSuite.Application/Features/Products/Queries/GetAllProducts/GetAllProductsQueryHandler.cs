/*
 * Serves one page of products. The incoming query is first mapped into GetAllProductsParameter.
 * The repository then fetches the page that matches the resulting page number and size. AutoMapper
 * turns those entities into view models. The same page number and size are echoed back in a
 * PagedResponse alongside the items.
 */
using AutoMapper;
using MediatR;
using RevenueCompanionSuite.Application.Features.Products.Queries.GetAllProducts;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace RevenueCompanionSuite.Application.Features.Products.Queries.GetAllProducts
{
    public class GetAllProductsQueryHandler : IRequestHandler<GetAllProductsQuery, PagedResponse<IEnumerable<GetAllProductsViewModel>>>
    {
        private readonly IProductRepositoryAsync _productRepository;
        private readonly IMapper _mapper;

        public GetAllProductsQueryHandler(IProductRepositoryAsync productRepository, IMapper mapper)
        {
            _productRepository = productRepository;
            _mapper = mapper;
        }

        public async Task<PagedResponse<IEnumerable<GetAllProductsViewModel>>> Handle(GetAllProductsQuery request, CancellationToken cancellationToken)
        {
            // Both the fetch and the response use the page number and size from this mapped
            // object, not from the raw request. That keeps the two consistent.
            var validFilter = _mapper.Map<GetAllProductsParameter>(request);
            // Only the page number and size reach the repository; no filter or sort is applied
            // here.
            var product = await _productRepository.GetPagedReponseAsync(validFilter.PageNumber, validFilter.PageSize);
            // AutoMapper converts the whole page at once, so an empty page becomes an empty
            // sequence of view models.
            var productViewModel = _mapper.Map<IEnumerable<GetAllProductsViewModel>>(product);

            // No total count is supplied, so the response carries only this page's items and the
            // paging values used.
            return new PagedResponse<IEnumerable<GetAllProductsViewModel>>(productViewModel, validFilter.PageNumber, validFilter.PageSize);
        }
    }
}
