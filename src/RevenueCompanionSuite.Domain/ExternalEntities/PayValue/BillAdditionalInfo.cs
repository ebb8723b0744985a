/*
 * Maps only an int Id property; nothing else is declared.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class BillAdditionalInfo
    {
        public int Id { get; set; }
    }
}
