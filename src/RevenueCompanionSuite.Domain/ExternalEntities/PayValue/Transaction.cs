/*
 * Declares a single int Id, with no further properties.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class Transaction
    {
        public int Id { get; set; }
    }
}
