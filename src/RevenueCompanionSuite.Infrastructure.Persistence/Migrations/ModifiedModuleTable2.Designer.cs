using Microsoft.EntityFrameworkCore.Migrations;

namespace RevenueCompanionSuite.Infrastructure.Persistence.Migrations
{
    public partial class ModifiedModuleTable2 : Migration
    {
    }
}
