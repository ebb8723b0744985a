/*
 * A file attached to an agency request, stored with its name and type and linked by
 * AgencyRequestId.
 */
namespace RevenueCompanionSuite.Domain.Entities.AgentRevenue
{
    public class AgencySupportingDocument
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Document { get; set; }
        public string Type { get; set; }
        public long AgencyRequestId { get; set; }
    }
}
