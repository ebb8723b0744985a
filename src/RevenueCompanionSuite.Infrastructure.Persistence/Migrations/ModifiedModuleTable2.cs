/*
 * Defines an Entity Framework Core migration bound to ApplicationDbContext under the id in its
 * Migration attribute, which the migrations history table records once it has been applied. Up
 * ensures three schemas exist, then creates twelve tables, each with an int identity primary key
 * and, for a few, extra nullable or required columns. Down drops the same twelve tables in exactly
 * the reverse of Up's creation order and leaves the schemas in place. The table names and schemas
 * in Up and Down must match one for one, or a rollback will fail or leave tables behind.
 */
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
        /// Creates the tables Down drops, dependencies first. Tables whose entities are in the model
        /// get their columns; the others get their key.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Schemas must exist before any table in them is created, so these calls come first.
            // EnsureSchema only creates a schema when it is missing, so rerunning against a
            // database that already has them is harmless. Down never drops them.
            migrationBuilder.EnsureSchema(name: "Setting");
            migrationBuilder.EnsureSchema(name: "Request");
            migrationBuilder.EnsureSchema(name: "Approval");

            // No schema is given here, so the table lands in the connection's default schema. The
            // "1, 1" identity annotation means SQL Server seeds keys at 1 and increments by 1, so
            // the first row gets 1, the second 2.
            migrationBuilder.CreateTable(
                name: "CreditNoteRequestType",
                columns: table => new
                {
                    CreditNoteRequestTypeId = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                },
                constraints: table => table.PrimaryKey("PK_CreditNoteRequestType", x => x.CreditNoteRequestTypeId));

            // Like most tables here, this gets only its identity key column, and no other column
            // is added to it by this migration.
            migrationBuilder.CreateTable(
                name: "MenuSetup",
                schema: "Setting",
                columns: table => new
                {
                    MenuSetupId = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                },
                constraints: table => table.PrimaryKey("PK_MenuSetup", x => x.MenuSetupId));

            // Code is nullable and has no unique index, so several rows may share a Code or leave
            // it empty.
            migrationBuilder.CreateTable(
                name: "Module",
                schema: "Setting",
                columns: table => new
                {
                    ModuleId = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Code = table.Column<string>(nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_Module", x => x.ModuleId));

            // This is the only table in the Request schema, and Up ensures that schema just before
            // for it.
            migrationBuilder.CreateTable(
                name: "NormalizationRequest",
                schema: "Request",
                columns: table => new
                {
                    NormalizationRequestId = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                },
                constraints: table => table.PrimaryKey("PK_NormalizationRequest", x => x.NormalizationRequestId));

            // The key column here is named Id rather than following the table-name-plus-Id pattern
            // of CreditNoteRequestType or MenuSetup.
            migrationBuilder.CreateTable(
                name: "UsersRolePermission",
                schema: "Setting",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                },
                constraints: table => table.PrimaryKey("PK_UsersRolePermission", x => x.Id));

            // ModuleId and ModuleCode mirror columns of Setting.Module, but no foreign key is
            // declared here, so the database does not check that they point at an existing module.
            // The int and non-nullable bool columns have no default value, so every insert must
            // supply them. MappedUsers is a nullable bool and can hold true, false or no value.
            // Strings with no length are stored as nvarchar(max).
            migrationBuilder.CreateTable(
                name: "ModuleApprovalConfig",
                schema: "Setting",
                columns: table => new
                {
                    ModuleApprovalId = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ModuleId = table.Column<int>(nullable: false),
                    ModuleCode = table.Column<string>(nullable: true),
                    MerchantCode = table.Column<string>(nullable: true),
                    NoOfCheckersRequired = table.Column<int>(nullable: false),
                    NoOfAuthorizersRequired = table.Column<int>(nullable: false),
                    IsActive = table.Column<bool>(nullable: false),
                    IsApprovalSequence = table.Column<bool>(nullable: false),
                    MappedUsers = table.Column<bool>(nullable: true),
                    CreatedOn = table.Column<DateTime>(nullable: true),
                    CreatedBy = table.Column<string>(nullable: true),
                    LastUpdated = table.Column<DateTime>(nullable: true),
                    UpdatedBy = table.Column<string>(nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_ModuleApprovalConfig", x => x.ModuleApprovalId));

            // Holds only its Id key, and no merchant columns are defined for it here.
            migrationBuilder.CreateTable(
                name: "MerchantConfig",
                schema: "Setting",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                },
                constraints: table => table.PrimaryKey("PK_MerchantConfig", x => x.Id));

            // Name and Code are both nullable with no uniqueness rule, so duplicate or blank banks
            // are accepted.
            migrationBuilder.CreateTable(
                name: "Bank",
                schema: "Setting",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(nullable: true),
                    Code = table.Column<string>(nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_Bank", x => x.Id));

            // Only the identity key is created for this table, and no other columns are added to
            // it in this migration.
            migrationBuilder.CreateTable(
                name: "Audit",
                schema: "Setting",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                },
                constraints: table => table.PrimaryKey("PK_Audit", x => x.Id));

            // The key is named StatusId, not ApprovalStatusId, so queries and mappings must use
            // that name.
            migrationBuilder.CreateTable(
                name: "ApprovalStatus",
                schema: "Setting",
                columns: table => new
                {
                    StatusId = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                },
                constraints: table => table.PrimaryKey("PK_ApprovalStatus", x => x.StatusId));

            // Name is the only column besides the key, and it is nullable.
            migrationBuilder.CreateTable(
                name: "ApprovalRanking",
                schema: "Setting",
                columns: table => new
                {
                    ApprovalRankingId = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_ApprovalRanking", x => x.ApprovalRankingId));

            // This is the only table in the Approval schema, and it is created last, so Down drops
            // it first.
            migrationBuilder.CreateTable(
                name: "ApprovalDetail",
                schema: "Approval",
                columns: table => new
                {
                    ApprovalDetailId = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                },
                constraints: table => table.PrimaryKey("PK_ApprovalDetail", x => x.ApprovalDetailId));
        }

        /// <summary>
        /// Reverses Up by dropping tables from last created to first. Each drop must name the same
        /// schema the table was created in, or it targets a table that does not exist.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped first because Up created it last.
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

            migrationBuilder.DropTable(
                name: "NormalizationRequest",
                schema: "Request");

            migrationBuilder.DropTable(
                name: "Module",
                schema: "Setting");

            migrationBuilder.DropTable(
                name: "MenuSetup",
                schema: "Setting");

            // Dropped last and with no schema, matching Up, where it was created first in the
            // default schema. Naming a schema here would target a different table.
            migrationBuilder.DropTable( name: "CreditNoteRequestType" );
        }
    }
}
