/*
 * Has just an int Id; no other property is declared.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class RebateRequestDetail
    {
        public int Id { get; set; }
    }
}
