/*
 * Supplies the current UTC time through IDateTimeService, read fresh on every access.
 */
using System;
using RevenueCompanionSuite.Application.Interfaces;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public class DateTimeService : IDateTimeService
    {
        public DateTime NowUtc => DateTime.UtcNow;
    }
}
