namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    /// <summary>
    /// An agency of the collection reports.
    /// </summary>
    public class GetAgencyDTO
    {
        public int AgencyId { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
    }
}
