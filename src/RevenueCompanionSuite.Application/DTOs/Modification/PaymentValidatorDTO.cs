/*
 * A validator's comment on a payment modification. Both members are [Required], so a null or empty
 * string fails validation.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class PaymentValidatorDTO
    {
#nullable disable 
        [Required]
        public string PaymentId { get; set; }
        [Required]
        public string Comment { get; set; }
    }
}
