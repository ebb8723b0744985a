/*
 * Generic result envelope holding a success flag, a message, an error list and a payload whose
 * type T the caller chooses.
 */
namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    public class ExternalResponse<T>
    {
        public bool succeeded { get; set; }

        public string message { get; set; }

        public List<string> errors { get; set; }

        public T data { get; set; }
    }
}
