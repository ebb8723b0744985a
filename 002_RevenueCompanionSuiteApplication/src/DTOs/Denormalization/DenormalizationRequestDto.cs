namespace RevenueCompanionSuite.Application.DTOs.Denormalization
{
    /// <summary>
    /// Input to ask for a confirmed payment, found by its reference number, to be reversed, with
    /// the stated reason.
    /// </summary>
    public class DenormalizationRequestDto
    {
        public string PaymentRefNumber { get; set; }

        public string ReasonForDenormilisation { get; set; }
    }
}
