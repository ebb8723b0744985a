namespace RevenueCompanionSuite.Domain.Entities.CreditNoteEntities
{
    /// <summary>
    /// A credit note request (the high-net-worth service names it only as its logger's category).
    /// </summary>
    public class CreditNoteRequest
    {
        public int CreditNoteId { get; set; }
    }
}
