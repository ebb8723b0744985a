/*
 * Maps a collection agency: its code and name under the AgencyId key.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.ExternalEntities
{
    public class CollectionAgency
    {
        [Key]
        public int AgencyId { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
    }
}
