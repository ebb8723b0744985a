/*
 * A validator's comment on a TCC modification. Both members are [Required], so a null or empty
 * string fails validation.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class TCCValidatorDTO
    {
#nullable disable 
        [Required]
        public string TCCId { get; set; }
        [Required]
        public string Comment { get; set; }
    }
}
