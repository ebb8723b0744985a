namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    /// <summary>
    /// A document of an agency update: it replaces the stored document with DocumentId under
    /// AgencyId, or is added when there is none.
    /// </summary>
    public class AgencySupportingDocumentUpdate
    {
        public long DocumentId { get; set; }

        public long AgencyId { get; set; }

        public string Name { get; set; }

        public string Document { get; set; }

        public string Type { get; set; }
    }
}
