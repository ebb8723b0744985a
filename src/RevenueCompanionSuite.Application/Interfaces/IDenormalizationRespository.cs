using RevenueCompanionSuite.Application.DTOs.Denormalization;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Interfaces
{
    /// <summary>
    /// Payment denormalisation: the search for a payment by its reference.
    /// </summary>
    public interface IDenormalizationRespository
    {
        Task<Response<SearchPaymentResponseDto>> SearchPaymentReference(string paymentRef);
    }
}
