/*
 * Creates three tables when this Entity Framework Core migration is applied forward, for split
 * receipts and their approval trail. TempSplitReceipt goes into the context's default schema,
 * SplitReceipt into the Request schema, and SplitPaymentApprovalDetail into the Approval schema.
 * Only the approval detail table is linked to another table: each detail row can point at one
 * Request.SplitReceipt row through a foreign key, and that key column is indexed. SplitReceipt is
 * created before the detail table because the foreign key needs its principal table to exist
 * already.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
#nullable disable

namespace RevenueCompanionSuite.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20220512104453_ModifiedSplitPayment1")]
    public partial class ModifiedSplitPayment1 : Migration
    {
        /// <summary>
        /// Runs the three CreateTable calls and then CreateIndex in sequence, so moving the
        /// SplitPaymentApprovalDetail block above the SplitReceipt block would make its foreign key
        /// refer to a table that does not exist yet.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // No schema argument is given, so the table lands in the context's default schema.
            // AmountToReceipt is decimal(18,6), which keeps 12 digits before the point and 6
            // after, so 123.456789 is stored exactly while a seventh fractional digit does not
            // fit. SplitReceiptApprovalStatus and TitleType are stored as non-null ints.
            migrationBuilder.CreateTable(
                name: "TempSplitReceipt",
                columns: table => new
                {
                    Id = table.Column<string>(nullable: false),
                    TransactionDocumentUrl = table.Column<string>(nullable: true),
                    ReceiptDocumentUrl = table.Column<string>(nullable: true),
                    AmountToReceipt = table.Column<decimal>(type: "decimal(18,6)", nullable: false),
                    ReceiptContent = table.Column<string>(nullable: true),
                    ReceiptDate = table.Column<DateTime>(nullable: true),
                    ReceiptProofNumber = table.Column<string>(nullable: true),
                    ReceiptAccountMutation = table.Column<string>(nullable: true),
                    BankAccountId = table.Column<string>(nullable: true),
                    SplitReceiptApprovalStatus = table.Column<int>(nullable: false),
                    TitleType = table.Column<int>(nullable: false),
                    PendingNotes = table.Column<string>(nullable: true),
                    PendingBy = table.Column<string>(nullable: true),
                    APackageId = table.Column<string>(nullable: true),
                    ANumber = table.Column<string>(nullable: true),
                    CreatedBy = table.Column<string>(nullable: true),
                    LastModifiedBy = table.Column<string>(nullable: true),
                    RequestedBy = table.Column<string>(nullable: true),
                    ApprovedBy = table.Column<string>(nullable: true),
                    PendingOn = table.Column<DateTime>(nullable: true),
                    CreatedOn = table.Column<DateTime>(nullable: true),
                    IsRequested = table.Column<bool>(nullable: false),
                    LastModifiedOn = table.Column<DateTime>(nullable: true),
                    RejectedBy = table.Column<string>(nullable: true),
                    Remarks = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // Id is a non-null string key with no identity annotation, so each row's key
                    // value must come from the application on insert.
                    table.PrimaryKey("PK_TempSplitReceipt", x => x.Id);
                });

            // Most columns repeat those of TempSplitReceipt, with ApprovalLevel, RevisionNumber,
            // IsApproved and IsRejected added. TempSplitReceiptId is a plain nullable string
            // column with no foreign key in this migration, so the database does not check that it
            // matches a TempSplitReceipt row. IsApproved and IsRejected are nullable bools, so a
            // row may hold true, false or no value in each.
            migrationBuilder.CreateTable(
                name: "SplitReceipt",
                schema: "Request",
                columns: table => new
                {
                    Id = table.Column<string>(nullable: false),
                    TransactionDocumentUrl = table.Column<string>(nullable: true),
                    ReceiptDocumentUrl = table.Column<string>(nullable: true),
                    AmountToReceipt = table.Column<decimal>(type: "decimal(18,6)", nullable: false),
                    ReceiptContent = table.Column<string>(nullable: true),
                    ReceiptDate = table.Column<DateTime>(nullable: true),
                    ReceiptProofNumber = table.Column<string>(nullable: true),
                    ReceiptAccountMutation = table.Column<string>(nullable: true),
                    BankAccountId = table.Column<string>(nullable: true),
                    PendingNotes = table.Column<string>(nullable: true),
                    PendingBy = table.Column<string>(nullable: true),
                    APackageId = table.Column<string>(nullable: true),
                    ANumber = table.Column<string>(nullable: true),
                    TempSplitReceiptId = table.Column<string>(nullable: true),
                    CreatedBy = table.Column<string>(nullable: true),
                    LastModifiedBy = table.Column<string>(nullable: true),
                    PendingOn = table.Column<DateTime>(nullable: true),
                    CreatedOn = table.Column<DateTime>(nullable: true),
                    IsRequested = table.Column<bool>(nullable: false),
                    LastModifiedOn = table.Column<DateTime>(nullable: true),
                    RequestedBy = table.Column<string>(nullable: true),
                    SplitReceiptApprovalStatus = table.Column<int>(nullable: false),
                    TitleType = table.Column<int>(nullable: false),
                    ApprovalLevel = table.Column<int>(nullable: false),
                    IsApproved = table.Column<bool>(nullable: true),
                    IsRejected = table.Column<bool>(nullable: true),
                    RevisionNumber = table.Column<int>(nullable: false),
                    ApprovedBy = table.Column<string>(nullable: true),
                    RejectedBy = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // This string Id is the principal column that ReceiptSplittedId in
                    // SplitPaymentApprovalDetail refers to.
                    table.PrimaryKey("PK_SplitReceipt", x => x.Id);
                });

            // ApprovalDetailId is an SQL Server identity with seed 1 and step 1, so the first
            // inserted row gets 1, the next 2, and so on, without the application supplying it.
            migrationBuilder.CreateTable(
                name: "SplitPaymentApprovalDetail",
                schema: "Approval",
                columns: table => new
                {
                    ApprovalDetailId = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    NotedOn = table.Column<DateTime>(nullable: true),
                    NotedBy = table.Column<string>(nullable: true),
                    ApprovedOn = table.Column<DateTime>(nullable: true),
                    ApprovedBy = table.Column<string>(nullable: true),
                    IsApproved = table.Column<bool>(nullable: true),
                    NotedUserPosition = table.Column<DateTime>(nullable: true),
                    NotedUserPositionBy = table.Column<string>(nullable: true),
                    ApprovalUserId = table.Column<Guid>(nullable: false),
                    ReceiptSplittedId = table.Column<string>(nullable: true),
                    CreatedBy = table.Column<string>(nullable: true),
                    LastModifiedBy = table.Column<string>(nullable: true),
                    TrackId = table.Column<Guid>(nullable: true),
                    Structure = table.Column<int>(nullable: false),
                    EmailBody = table.Column<string>(nullable: true),
                    ApprovalDate = table.Column<DateTime>(nullable: true),
                    ApprovalNotes = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // Unlike the two receipt tables, this key is the generated integer rather than
                    // a string.
                    table.PrimaryKey("PK_SplitPaymentApprovalDetail", x => x.ApprovalDetailId);
                    // Each ReceiptSplittedId value must match an existing Request.SplitReceipt Id.
                    // With Restrict, deleting a SplitReceipt that still has detail rows fails
                    // rather than removing or nulling those rows. Because the column is nullable,
                    // a detail row may also hold no receipt id at all.
                    table.ForeignKey(
                        name: "FK_SplitPaymentApprovalDetail_SplitReceipt_ReceiptSplittedId",
                        column: x => x.ReceiptSplittedId,
                        principalSchema: "Request",
                        principalTable: "SplitReceipt",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Indexes the foreign key column, so finding every detail row for one receipt, and the
            // check made when a SplitReceipt is deleted, can use an index seek instead of scanning
            // the table.
            migrationBuilder.CreateIndex(
                name: "IX_SplitPaymentApprovalDetail_ReceiptSplittedId",
                schema: "Approval",
                table: "SplitPaymentApprovalDetail",
                column: "ReceiptSplittedId");
        }
    }
}
