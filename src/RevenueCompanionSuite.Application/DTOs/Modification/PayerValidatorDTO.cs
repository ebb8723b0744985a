/*
 * A validator's comment on a payer modification. Both members are [Required], so a null or empty
 * string fails validation.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class PayerValidatorDTO
    {
#nullable disable 
        [Required]
        public string PayerId { get; set; }
        [Required]
        public string Comment { get; set; }
    }
}
