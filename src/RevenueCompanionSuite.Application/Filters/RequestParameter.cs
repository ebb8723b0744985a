/*
 * The page number and page size a caller sends for a paged list.
 */
namespace RevenueCompanionSuite.Application.Filters
{
    public class RequestParameter
    {
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
    }
}
