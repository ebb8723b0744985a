/*
 * A bill with its base number and a nullable reversal flag, keyed by Id.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class BillInfo
    {
        public int Id { get; set; }
        public string BaseNumber { get; set; }
        public bool? IsReversed { get; set; }
    }
}
