/*
 * Generic result envelope. Neither constructor sets the status, response code or count fields, so
 * callers set those after construction.
 */
namespace RevenueCompanionSuite.Application.Wrappers
{
    public class Response<T>
    {
        public Response()
        {
        }
        /// <summary>
        /// Sets Succeeded to true; the message is optional and stays null when omitted.
        /// </summary>
        public Response(T data, string message = null)
        {
            Succeeded = true;
            Message = message;
            Data = data;
        }
        public bool Succeeded { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
        public int StatusCode { get; set; }
        public int StatusId { get; set; }
        public string ResponseCode { get; set; }
        public int TotalCount { get; set; }
        public int TransCount { get; set; }
    }
}
