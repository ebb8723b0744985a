/*
 * Declares one int Id and nothing more, so only that maps.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class BillDetails
    {
        public int Id { get; set; }
    }
}
