namespace RevenueCompanionSuite.Application.DTOs.Shared
{
    /// <summary>
    /// An outside service's reply, and the answers the repositories build in its shape. The code
    /// reads the payload as data and as Data: both names hold the one value, sent as "data".
    /// </summary>
    public class ExternalApiResponse
    {
        public bool Succeeded { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
        public int StatusCode { get; set; }
        public int StatusId { get; set; }
        public dynamic data { get; set; }
        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public dynamic Data { get => data; set => data = value; }
    }
}
