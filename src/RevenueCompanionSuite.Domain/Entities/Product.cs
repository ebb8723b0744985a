/*
 * A product with a name, barcode, description and decimal rate, keyed by an int Id.
 */
namespace RevenueCompanionSuite.Domain.Entities
{
    public class Product
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Barcode { get; set; }
        public string Description { get; set; }
        public decimal Rate { get; set; }
    }
}
