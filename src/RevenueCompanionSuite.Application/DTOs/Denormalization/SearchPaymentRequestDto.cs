/*
 * Search input that holds only the payment reference number to look up.
 */
namespace RevenueCompanionSuite.Application.DTOs.Denormalization
{
    public class SearchPaymentRequestDto
    {
        public string PaymentRefNumber { get; set; }
    }
}
