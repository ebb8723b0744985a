namespace RevenueCompanionSuite.Application.DTOs.PaymentNormalisation
{
    /// <summary>
    /// A revenue a user may act on, named as ICMA's collection revenues name it.
    /// </summary>
    public class UserRevenueResponseDto
    {
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
    }
}
