using MediatR;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using System.Threading;
using System.Threading.Tasks;


namespace RevenueCompanionSuite.Application.Features.Products.Commands.UpdateProduct
{
    /// <summary>
    /// Exposes the Update product endpoint via the UpdateProductCommandHandler class
    /// </summary>
    public class UpdateProductCommand : IRequest<Response<int>>
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal Rate { get; set; }

        /// <summary>
        /// Overwrites Name, Rate and Description on the stored product. Barcode and every other
        /// field keep their stored values.
        /// </summary>
        public class UpdateProductCommandHandler : IRequestHandler<UpdateProductCommand, Response<int>>
        {
            private readonly IProductRepositoryAsync _productRepository;

            public UpdateProductCommandHandler(IProductRepositoryAsync productRepository)
            {
                _productRepository = productRepository;
            }

            /// <summary>
            /// Handles request to update a product through values passed in from the request
            /// </summary>
            /// <param name="command">Request to update a product containing values used in update operation</param>
            /// <param name="cancellationToken">Cancels the update of the product</param>
            /// <returns>Returns ID of the requested product</returns>
            /// <exception cref="ApiException"></exception>
            public async Task<Response<int>> Handle(UpdateProductCommand command, CancellationToken cancellationToken)
            {
                var product = await _productRepository.GetByIdAsync(command.Id);

                // An unknown Id throws ApiException instead of returning a failed Response, so the
                // caller gets an exception rather than a result.
                if (product == null)
                {
                    throw new ApiException($"Product Not Found.");
                }
                else
                {
                    // All three fields are assigned unconditionally, so a null Name or Description
                    // in the command is written onto the entity as null.
                    product.Name = command.Name;
                    product.Rate = command.Rate;
                    product.Description = command.Description;
                    await _productRepository.UpdateAsync(product);
                    return new Response<int>(product.Id);
                }
            }
        }
    }
}
