/*
 * Defines the flat shape of each product in the paged list response. AutoMapper fills it from
 * product entities.
 */
namespace RevenueCompanionSuite.Application.Features.Products.Queries.GetAllProducts
{
    public class GetAllProductsViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Barcode { get; set; }
        public string Description { get; set; }
        public decimal Rate { get; set; }
    }
}
