/*
 * A validator's comment on the denormalization request named by DenormalizationId.
 */
namespace RevenueCompanionSuite.Application.DTOs.Denormalization
{
    public class DenormalizationValidatorDto
    {
        public string DenormalizationId { get; set; }

        public string Comment { get; set; }
    }
}
