/*
 * One row in a list of payer modifications. It holds the existing details, the modified details
 * and the changed field as strings, along with the reason, audit times, the checker and authorizer
 * counts and a numeric status.
 */
using System;

namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class PayerListDTO
    {
#nullable disable
        public string PayerId { get; set; }
        public string PayerUTIN { get; set; }
        public string ExistingDetails { get; set; }
        public string ModifiedDetails { get; set; }
        public string ModifiedField { get; set; }
        public string Reason { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime UpdatedOn { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public int StatusId { get; set; }
    }
}
