/*
 * Tests for the product commands and queries, sent through the fixture's mediator as one user. One
 * test takes a product through create, read, update and delete. Another expects each by-id request
 * for an absent id to throw ApiException. A third lists a page of products. The deletion and the
 * page size are checked against the database directly, because other tests in the shared database
 * also add products.
 */
using Microsoft.Extensions.DependencyInjection;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Features.Products.Commands.CreateProduct;
using RevenueCompanionSuite.Application.Features.Products.Commands.DeleteProductById;
using RevenueCompanionSuite.Application.Features.Products.Commands.UpdateProduct;
using RevenueCompanionSuite.Application.Features.Products.Queries.GetAllProducts;
using RevenueCompanionSuite.Application.Features.Products.Queries.GetProductById;
using RevenueCompanionSuite.Domain.Entities;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    [Collection("Program")]
    public class ProductTests
    {
        private const string Email = "products@example.org";
        private readonly ProgramFixture _program;

        public ProductTests(ProgramFixture program)
        {
            _program = program;
        }

        [Fact]
        public async Task A_product_is_created_read_updated_and_deleted()
        {
            // Creating returns the new product's id in Data, and the reads below use that id.
            var id = (await _program.Send(new CreateProductCommand { Name = "Stamp", Barcode = "P-LIFE", Description = "Duty stamp", Rate = 2.5m }, Email)).Data;
            var product = (await _program.Send(new GetProductByIdQuery { Id = id }, Email)).Data;
            Assert.Equal(("Stamp", "P-LIFE", 2.5m), (product.Name, product.Barcode, product.Rate));

            // The update gives no Barcode or Description. The test expects Barcode to keep
            // "P-LIFE" while Description becomes null.
            Assert.Equal(id, (await _program.Send(new UpdateProductCommand { Id = id, Name = "Seal", Rate = 4m }, Email)).Data);
            product = (await _program.Send(new GetProductByIdQuery { Id = id }, Email)).Data;
            Assert.Equal(("Seal", "P-LIFE", null, 4m), (product.Name, product.Barcode, product.Description, product.Rate));

            Assert.Equal(id, (await _program.Send(new DeleteProductByIdCommand { Id = id }, Email)).Data);
            // The deletion is checked in the database through a new scope, because a by-id query
            // for a missing product throws.
            using var scope = _program.Services.CreateScope();
            Assert.False(scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Products.Any(p => p.Id == id));
        }

        [Fact]
        public async Task An_unknown_id_gives_product_not_found()
        {
            foreach (var send in new Func<Task>[] {
                () => _program.Send(new GetProductByIdQuery { Id = 987654 }, Email),
                () => _program.Send(new UpdateProductCommand { Id = 987654, Name = "X" }, Email),
                () => _program.Send(new DeleteProductByIdCommand { Id = 987654 }, Email) })
                Assert.Equal("Product Not Found.", (await Assert.ThrowsAsync<ApiException>(send)).Message);
        }

        [Fact]
        public async Task A_page_of_products_is_listed()
        {
            int total;
            using (var scope = _program.Services.CreateScope())
            {
                var db = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
                db.Products.AddRange(new Product { Name = "A", Barcode = "P-PAGE-1", Rate = 1m }, new Product { Name = "B", Barcode = "P-PAGE-2", Rate = 2m });
                await db.SaveChangesAsync();
                // The count includes products from every other test in the shared database. Asking
                // for a page of exactly that size on page 1 makes sure both new products are on
                // it.
                total = db.Products.Count();
            }

            var page = await _program.Send(new GetAllProductsQuery { PageNumber = 1, PageSize = total }, Email);
            Assert.Equal((1, total, total), (page.PageNumber, page.PageSize, page.Data.Count()));
            Assert.Equal(2m, page.Data.Single(p => p.Barcode == "P-PAGE-2").Rate);
        }
    }
}
