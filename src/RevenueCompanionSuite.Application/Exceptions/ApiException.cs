/*
 * An exception type that carries only a message, passed to Exception.
 */
namespace RevenueCompanionSuite.Application.Exceptions
{
    public class ApiException : Exception
    {
        public ApiException(string message) : base(message)
        {
        }
    }
}
