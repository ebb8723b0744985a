using AutoMapper;
using MediatR;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities;
using System.Threading;
using System.Threading.Tasks;


namespace RevenueCompanionSuite.Application.Features.Products.Commands.CreateProduct
{
    /// <summary>
    /// Exposes endpoint to add product via the CreateProductCommand class
    /// </summary>
    public class CreateProductCommand : IRequest<Response<int>>
    {
        /// <summary>
        /// These fields are copied onto Product by AutoMapper. There is no Id here, because the
        /// response reads it from the entity after saving.
        /// </summary>
        public string Name { get; set; }
        public string Barcode { get; set; }
        public string Description { get; set; }
        public decimal Rate { get; set; }
    }

    /// <summary>
    /// Handles request to Add a product passed in from the request
    /// </summary>
    public class CreateProductCommandHandler : IRequestHandler<CreateProductCommand, Response<int>>
    {
        private readonly IProductRepositoryAsync _productRepository;
        private readonly IMapper _mapper;

        public CreateProductCommandHandler(IProductRepositoryAsync productRepository, IMapper mapper)
        {
            _productRepository = productRepository;
            _mapper = mapper;
        }

        /// <summary>
        /// Handles requests to add a product from the values passed in
        /// </summary>
        /// <param name="request">Request to add a product passed in from frontend</param>
        /// <param name="cancellationToken">Cancels the creation of the product</param>
        /// <returns>Returns product id of the added product</returns>
        public async Task<Response<int>> Handle(CreateProductCommand request, CancellationToken cancellationToken)
        {
            var product = _mapper.Map<Product>(request);
            await _productRepository.AddAsync(product);
            // Product.Id is read only after AddAsync completes, so the response carries whatever
            // key the add left on the entity. Reading it before the await would return the value
            // from before saving.
            return new Response<int>(product.Id);
        }
    }
}
