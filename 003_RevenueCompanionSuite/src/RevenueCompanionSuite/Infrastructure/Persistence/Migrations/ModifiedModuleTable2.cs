using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;

namespace RevenueCompanionSuite.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20220321170901_ModifiedModuleTable2")]
    public partial class ModifiedModuleTable2 : Migration
    {
        /// <summary>
        /// Down reverses this migration by dropping every table it created, so any rows in them are
        /// lost on rollback. Tables that other tables may reference are dropped after their
        /// dependents.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "ApprovalDetail",
                schema: "Approval");

            migrationBuilder.DropTable(
                name: "ApprovalRanking",
                schema: "Setting");

            migrationBuilder.DropTable(
                name: "ApprovalStatus",
                schema: "Setting");

            migrationBuilder.DropTable(
                name: "Audit",
                schema: "Setting");

            migrationBuilder.DropTable(
                name: "Bank",
                schema: "Setting");

            migrationBuilder.DropTable(
                name: "MerchantConfig",
                schema: "Setting");

            migrationBuilder.DropTable(
                name: "ModuleApprovalConfig",
                schema: "Setting");

            migrationBuilder.DropTable(
                name: "UsersRolePermission",
                schema: "Setting");

            // NormalizationRequest is dropped before Module and MenuSetup, keeping the
            // dependent-first order that lets each drop succeed.
            migrationBuilder.DropTable(
                name: "NormalizationRequest",
                schema: "Request");

            migrationBuilder.DropTable(
                name: "Module",
                schema: "Setting");

            migrationBuilder.DropTable(
                name: "MenuSetup",
                schema: "Setting");

            // No schema is given here, so this drop targets the connection's default schema rather
            // than Setting or Request.
            migrationBuilder.DropTable( name: "CreditNoteRequestType" );
        }
    }
}
