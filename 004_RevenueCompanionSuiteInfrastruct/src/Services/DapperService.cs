using RevenueCompanionSuite.Application.DapperServices;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public class DapperService : IDapper
    {
    }
}
