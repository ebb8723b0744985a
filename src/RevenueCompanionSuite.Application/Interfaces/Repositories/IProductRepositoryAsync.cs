/*
 * Extends the generic async Product repository with a check that a barcode is unique.
 */
#nullable enable
using RevenueCompanionSuite.Domain.Entities;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Application.Interfaces.Repositories {
    public interface IProductRepositoryAsync : IGenericRepositoryAsync<Product> {
        Task<bool> IsUniqueBarcodeAsync(string barcode);
    }
}
