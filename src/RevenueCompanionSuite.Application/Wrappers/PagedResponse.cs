/*
 * A Response built from data, so it is marked succeeded, that also carries the requested page
 * number and page size.
 */
namespace RevenueCompanionSuite.Application.Wrappers
{
    public class PagedResponse<T> : Response<T>
    {
        public int PageNumber { get; set; }
        public int PageSize { get; set; }

        public PagedResponse(T data, int pageNumber, int pageSize) : base(data)
        {
            PageNumber = pageNumber;
            PageSize = pageSize;
        }
    }
}
