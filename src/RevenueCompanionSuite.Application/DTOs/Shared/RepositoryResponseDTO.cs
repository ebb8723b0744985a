namespace RevenueCompanionSuite.Application.DTOs.Shared
{
    /// <summary>
    /// A repository's answer: ResponseCode is the HTTP status it stands for.
    /// </summary>
    public class RepositoryResponseDTO<T>
    {
        public int ResponseCode { get; set; }
        public string Message { get; set; }
        public bool Succeeded { get; set; }
        public T Data { get; set; }
    }
}
