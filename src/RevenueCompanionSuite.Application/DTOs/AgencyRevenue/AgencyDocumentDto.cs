/*
 * Carries one supporting document for an agency request: its name, its type, its content as a
 * string and the id of the request it belongs to.
 */
namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    public class AgencyDocumentDto
    {
        public string Name { get; set; }

        public string Document { get; set; }

        public string Type { get; set; }

        public long AgencyRequestId { get; set; }
    }
}
