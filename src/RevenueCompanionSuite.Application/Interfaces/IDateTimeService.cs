/*
 * Supplies the current time, in UTC, through one property.
 */
namespace RevenueCompanionSuite.Application.Interfaces
{
    public interface IDateTimeService
    {
        DateTime NowUtc { get; }
    }
}
