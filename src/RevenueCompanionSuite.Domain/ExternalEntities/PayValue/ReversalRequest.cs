/*
 * Its only property is an int Id, with nothing else mapped.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class ReversalRequest
    {
        public int Id { get; set; }
    }
}
