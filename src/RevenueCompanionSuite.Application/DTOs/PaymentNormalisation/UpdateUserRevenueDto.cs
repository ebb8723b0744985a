namespace RevenueCompanionSuite.Application.DTOs.PaymentNormalisation
{
    /// <summary>
    /// The revenue codes a user may act on, replacing those the user had.
    /// </summary>
    public class UpdateUserRevenueDto
    {
        public string UserId { get; set; }
        public List<string> RevenueCode { get; set; }
    }
}
