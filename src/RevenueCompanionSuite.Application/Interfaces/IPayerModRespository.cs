/*
 * Contract for finding a payer by UTIN for payer modification, giving a wrapped result.
 */
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Interfaces
{
    public interface IPayerModRespository
    {
        Task<Response<SearchPayerDTO>> SearchPayer(string utin);
    }
}
