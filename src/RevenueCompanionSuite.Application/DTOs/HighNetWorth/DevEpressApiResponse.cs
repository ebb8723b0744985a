namespace RevenueCompanionSuite.Application.DTOs.HighNetWorth
{
    /// <summary>
    /// A DevExtreme grid load result from an outside service (its rows under Data, with their
    /// totals); ErrorMessage is filled in by HttpClientHelperService when the call throws.
    /// </summary>
    public class DevEpressApiResponse<T> : IErrorResponse
    {
        public List<T> Data { get; set; }
        public int TotalCount { get; set; }
        public int GroupCount { get; set; }
        public object[] Summary { get; set; }
        public string ErrorMessage { get; set; }
    }
}
