/*
 * Product repository that adds a barcode uniqueness check over the same ApplicationDbContext the
 * generic base uses.
 */
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Domain.Entities;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;

namespace RevenueCompanionSuite.Infrastructure.Persistence.Repositories
{
    public class ProductRepositoryAsync : GenericRepositoryAsync<Product>, IProductRepositoryAsync
    {
        private readonly DbSet<Product> _products;

        public ProductRepositoryAsync(ApplicationDbContext dbContext) : base(dbContext)
        {
            _products = dbContext.Set<Product>();
        }

        public Task<bool> IsUniqueBarcodeAsync(string barcode)
        {
            // True when no product has this barcode; AllAsync is true on an empty table, so the
            // first barcode is always unique.
            return _products.AllAsync(p => p.Barcode != barcode);
        }
    }
}
