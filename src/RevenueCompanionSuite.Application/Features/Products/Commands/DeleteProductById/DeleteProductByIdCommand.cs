using MediatR;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using System.Threading;
using System.Threading.Tasks;


namespace RevenueCompanionSuite.Application.Features.Products.Commands.DeleteProductById
{
    /// <summary>
    /// Exposes the Delete product endpoint via the DeleteProductByIdCommandHandler class
    /// </summary>
    public class DeleteProductByIdCommand : IRequest<Response<int>>
    {
        /// <summary>
        /// Id of the product to delete. The same value is returned in the response when the delete
        /// goes through.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Handles request to delete a product passed in from the request
        /// </summary>
        public class DeleteProductByIdCommandHandler : IRequestHandler<DeleteProductByIdCommand, Response<int>>
        {
            private readonly IProductRepositoryAsync _productRepository;

            public DeleteProductByIdCommandHandler(IProductRepositoryAsync productRepository)
            {
                _productRepository = productRepository;
            }

            /// <summary>
            /// Handles requests to delete a product given a valid product id
            /// </summary>
            /// <param name="command">Request to delete a product passed in from frontend</param>
            /// <param name="cancellationToken">Cancels the deletion of the product</param>
            /// <returns>Returns product id of the deleted product</returns>
            /// <exception cref="ApiException"></exception>
            public async Task<Response<int>> Handle(DeleteProductByIdCommand command, CancellationToken cancellationToken)
            {
                var product = await _productRepository.GetByIdAsync(command.Id);
                // The product is loaded first so an unknown Id fails with ApiException before any
                // delete is attempted. DeleteAsync only ever receives an entity that was found.
                if (product == null) throw new ApiException($"Product Not Found.");
                await _productRepository.DeleteAsync(product);
                // The Id comes from the entity already passed to DeleteAsync, so it reports the
                // removed product's key.
                return new Response<int>(product.Id);
            }
        }
    }
}
