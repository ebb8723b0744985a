/*
 * Only an int Id is declared, so nothing else maps.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class RebateRequest
    {
        public int Id { get; set; }
    }
}
