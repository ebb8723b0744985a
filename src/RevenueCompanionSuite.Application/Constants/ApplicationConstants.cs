/*
 * Every factory below funnels into Create. Create sets ResponseCode from the success flag alone,
 * so a succeeded envelope always carries "00" and a failed one "99", whatever status code it has.
 * The overloads differ only in the status code they pick and in whether data and message are
 * passed or left null. Callers choose the HTTP status by choosing the overload.
 */
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Constants
{
    /// <summary>
    /// Builds the response envelopes: StatusCode carries the HTTP status the controllers answer
    /// with, ResponseCode the envelope's own success or failure code.
    /// </summary>
    public static class ApplicationConstants
    {
        public const int SuccessStatusCode = 200;
        public const int BadRequestStatusCode = 400;
        public const int NotFoundStatusCode = 404;
        public const int AlreadyExistStatusCode = 409;
        public const string SuccessResponseCode = "00";
        public const string FailureResponse = "99";

        /// <summary>
        /// The one place an envelope is filled. The ternary ties ResponseCode to succeeded, so
        /// FailureMessage&lt;T&gt;(404, "x") gives StatusCode 404 with ResponseCode "99".
        /// </summary>
        private static Response<T> Create<T>(bool succeeded, int statusCode, T data, string message) => new Response<T>
        {
            Succeeded = succeeded,
            StatusCode = statusCode,
            ResponseCode = succeeded ? SuccessResponseCode : FailureResponse,
            Data = data,
            Message = message
        };

        public static Response<string> SuccessMessage(string message) => Create<string>(true, SuccessStatusCode, null, message);
        public static Response<T> SuccessMessage<T>(T data, string message = null) => Create(true, SuccessStatusCode, data, message);
        /// <summary>
        /// Paged success. TotalCount and TransCount are set after Create because Create does not
        /// touch them. The message stays null.
        /// </summary>
        public static Response<T> SuccessMessage<T>(T data, int totalCount, int transcount)
        {
            var response = Create(true, SuccessStatusCode, data, null);
            response.TotalCount = totalCount;
            response.TransCount = transcount;
            return response;
        }

        /// <summary>
        /// Message comes first here, unlike the generic overloads, and Data is typed object.
        /// </summary>
        public static Response<object> SuccessMessage(string message, object data) => Create(true, SuccessStatusCode, data, message);

        public static Response<string> FailureMessage(string message) => Create<string>(false, BadRequestStatusCode, null, message);
        public static Response<T> FailureMessage<T>(T data, string message) => Create(false, BadRequestStatusCode, data, message);
        /// <summary>
        /// The caller supplies the status code. Data is default(T), which is null for reference
        /// types.
        /// </summary>
        public static Response<T> FailureMessage<T>(int statusCode, string message) => Create<T>(false, statusCode, default, message);

        public static Response<string> NotFoundMessage(string message) => Create<string>(false, NotFoundStatusCode, null, message);
        public static Response<T> NotFoundMessage<T>(T data, string message) => Create(false, NotFoundStatusCode, data, message);

        public static Response<string> AlreadyExistMessage(string message) => Create<string>(false, AlreadyExistStatusCode, null, message);
        public static Response<T> AlreadyExistMessage<T>(T data, string message) => Create(false, AlreadyExistStatusCode, data, message);

        /// <summary>
        /// Builds a succeeded envelope with 200 and "00", the same as SuccessMessage&lt;T&gt;(data,
        /// message).
        /// </summary>
        public static Response<T> NullResponse<T>(T data, string message) => Create(true, SuccessStatusCode, data, message);
    }
}
