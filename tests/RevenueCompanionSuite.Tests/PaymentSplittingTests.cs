/*
 * Tests for splitting a settled ICMA payment into child payments that must be approved. Each test
 * seeds a collection report in the ICMA database with PutPayment and sets the PSP module's
 * approval rule with Configure. It then sends the split, authorize, confirm, query and print
 * requests through the program's mediator as named users. Results are checked in both the
 * application and ICMA databases. All tests share one running program and its databases, so each
 * test uses payment references of its own.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RevenueCompanion.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Application.DTOs.PaymentSplitting;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Features.PaymentSplitting.Command;
using RevenueCompanionSuite.Application.Features.PaymentSplitting.Queries;
using RevenueCompanionSuite.Domain.Entities.PaymentSplitting;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Domain.ExternalEntities;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    /// <summary>
    /// The "Program" collection gives every class in it the same ProgramFixture instance. Rows
    /// written by one test stay in place for the others, which is why each test keys its data by a
    /// distinct reference.
    /// </summary>
    [Collection("Program")]
    public class PaymentSplittingTests
    {
        /// <summary>
        /// Every split and confirm request is sent as this user in the "Maker" role.
        /// </summary>
        private const string Maker = "split-maker@example.org";
        private readonly ProgramFixture _program;

        public PaymentSplittingTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// The fixture opens a fresh scope, runs the work on the context, then saves. A lambda can
        /// therefore add or remove entities without calling SaveChangesAsync itself.
        /// </summary>
        private Task<T> In<TContext, T>(Func<TContext, Task<T>> work) => _program.In(work);

        /// <summary>
        /// Gives the payment-splitting module (code PSP in the settings) this many authorizers, or
        /// no approval setting.
        /// </summary>
        private Task Configure(int authorizers = 1, bool configured = true) => In<ApplicationDbContext, int>(async db =>
        {
            // Saves at once so that a newly added PSP module is in the database before its
            // ModuleId is used to match and create approval settings below.
            var module = await db.Module.FirstOrDefaultAsync(m => m.Code == "PSP") ?? db.Module.Add(new AppModule { Code = "PSP" }).Entity;
            await db.SaveChangesAsync();
            // Drops every existing setting for the module, so each call replaces the rule rather
            // than adding a second one. For example, Configure(authorizers: 2) after Configure()
            // leaves only the two-authorizer row. The removal and any new row are saved together
            // after the lambda returns.
            db.ModuleApprovalConfig.RemoveRange(db.ModuleApprovalConfig.Where(c => c.ModuleId == module.ModuleId));
            // With configured false the module keeps no approval setting, which the refusal test
            // expects to block a split.
            if (configured)
                db.ModuleApprovalConfig.Add(new ModuleApprovalConfig { ModuleId = module.ModuleId, NoOfCheckersRequired = 1, NoOfAuthorizersRequired = authorizers });
            // The value is unused; In only needs some result type.
            return 0;
        });

        /// <summary>
        /// A normalised payment of 1000 in ICMA's collection reports, receipted as RC-reference.
        /// </summary>
        private Task PutPayment(string reference, string icmaReceipt = "IC", decimal balance = 1000) => In<IcmaCollectionContext, int>(db =>
        {
            // Amount is always 1000 and PaymentBalance defaults to the same. For reference "SP-C1"
            // the receipts become "IC-SP-C1" and "RC-SP-C1", while a null icmaReceipt leaves
            // IcmaReceipt null.
            db.CollectionReports.Add(new CollectionReport
            {
                PaymentRefNumber = reference, PayerUtin = "UT-S", PayerName = "Ada Obi", RevenueCode = "R-SP", RevenueName = "Rates",
                Amount = 1000, PaymentBalance = balance, IcmaReceipt = icmaReceipt == null ? null : $"{icmaReceipt}-{reference}",
                ReceiptNo = $"RC-{reference}", ReceiptDate = DateTime.Today, PaymentDate = DateTime.Today.AddDays(-1)
            });
            // Nothing is awaited here, so a completed task is returned and the fixture does the
            // save.
            return Task.FromResult(0);
        });

        /// <summary>
        /// Splits the payment of 1000 into 600 for Bola and 400 (or what is given) for Chi; returns the
        /// message and the parent's id awaiting approval.
        /// </summary>
        private async Task<(string Message, string Id)> Split(string reference, decimal second = 400)
        {
            // The children are 600 and `second`, against AmountPaid 1000. With the default 400 the
            // parts add up (600 + 400 = 1000), and any other value makes them disagree.
            var reply = await _program.Send(new AddPaymentSplitCommand
            {
                PaymentRefNo = reference, AmountPaid = 1000, PayerName = "Ada Obi", AgencyCOde = "AG1", AgencyName = "Lands",
                RevenueCode = "R-SP", RevenueName = "Rates", Bankname = "First Bank", Branchname = "Marina",
                ChildPayments = new List<ChildPayment>
                {
                    new() { PayerId = "UT-B", PayerName = "Bola", AmountPaid = 600 },
                    new() { PayerId = "UT-C", PayerName = "Chi", AmountPaid = second }
                }
            }, Maker, "Maker");
            // The parent row is the one with no ParentID. The newest by CreatedOn is taken because
            // a reference can be split again after a rejection. When the command is refused no row
            // exists, and FirstOrDefaultAsync yields null.
            var id = await In<ApplicationDbContext, string>(db => db.TempSplitReceipt.Where(t => t.PaymentRefNo == reference && t.ParentID == null)
                .OrderByDescending(t => t.CreatedOn).Select(t => t.Id).FirstOrDefaultAsync());
            return (reply.Message, id);
        }

        /// <summary>
        /// RequestId is the parent's id. The role the user is given decides which approval step the
        /// action counts as, checker or authorizer.
        /// </summary>
        private Task<Application.Wrappers.Response<string>> Authorize(string id, string email, string role, bool approve = true) =>
            _program.Send(new AuthorizePaymentCommand { RequestId = id, IsApproved = approve, Comment = "ok" }, email, role);

        /// <summary>
        /// Only the reply message is kept, because the tests compare refusals and states by their
        /// text.
        /// </summary>
        private async Task<string> Confirm(string reference) =>
            (await _program.Send(new ConfirmPaymentReferenceNumberQuery { PaymentRefNo = reference }, Maker, "Maker")).Message;

        [Fact]
        public async Task Confirm_finds_a_payment_that_can_be_split()
        {
            await PutPayment("SP-C1");

            var reply = await _program.Send(new ConfirmPaymentReferenceNumberQuery { PaymentRefNo = "SP-C1" }, Maker, "Maker");

            // A payment with an ICMA receipt and a balance is expected to be confirmed, with its
            // receipt and balance returned.
            Assert.Equal((true, "successful", "IC-SP-C1", 1000m), (reply.Succeeded, reply.Message, reply.Data.IcmaReceipt, reply.Data.PaymentBalance));
        }

        [Fact]
        public async Task Confirm_refuses_a_payment_without_icma_receipt_or_balance()
        {
            // These two payments each break one condition: the first has no ICMA receipt and the
            // second has a zero balance.
            await PutPayment("SP-C2", icmaReceipt: null);
            await PutPayment("SP-C3", balance: 0);

            Assert.Equal("The ICMA Receipt is null for this payment reference number SP-C2", await Confirm("SP-C2"));
            Assert.Equal("The payment SP-C3 doesn't have any balance on it. The Balance is 0", await Confirm("SP-C3"));
        }

        [Fact]
        public async Task Add_splits_a_payment_into_children_awaiting_approval()
        {
            // A single authorizer is enough here, since the test stops before any approval.
            await Configure();
            await PutPayment("SP-A1");

            var (message, id) = await Split("SP-A1");

            Assert.Equal("Successfully saved", message);
            var rows = await In<ApplicationDbContext, List<TempSplitReceipt>>(db => db.TempSplitReceipt.Where(t => t.Id == id || t.ParentID == id).OrderBy(t => t.PayerName).ToListAsync());
            // Rows are ordered by payer name so the parent comes first, then the two children.
            // Children carry no PaymentRefNo and get numbered suffixes on both receipts. Each
            // child's AmountPaid is the amount given to it, not the parent's 1000.
            Assert.Equal(new[] { ("Ada Obi", "SP-A1", "RC-SP-A1", "IC-SP-A1", 1000m), ("Bola", null, "RC-SP-A1|1M", "IC-SP-A1|1M", 600m), ("Chi", null, "RC-SP-A1|2M", "IC-SP-A1|2M", 400m) },
                rows.Select(r => (r.PayerName, r.PaymentRefNo, r.ReceiptNo, r.IcmaReceipt, r.AmountPaid)));
            // The same agency, bank, branch and merchant are expected on all three rows. "M001" is
            // the merchant code AddUser gives the maker by default, not a value in the command.
            Assert.All(rows, r => Assert.Equal(("AG1", "First Bank", "Marina", "M001"), (r.AgencyCode, r.BankName, r.BranchName, r.MerchantCode)));
            // Once split, the same reference is no longer offered for splitting while it awaits
            // approval.
            Assert.Equal("This payment SP-A1 is pending authorization", await Confirm("SP-A1"));
        }

        [Fact]
        public async Task Add_refuses_parts_that_do_not_add_up_and_a_module_without_approval_setting()
        {
            await PutPayment("SP-A2");
            // The payment is seeded first, so the refusal can only come from the missing approval
            // setting.
            await Configure(configured: false);
            Assert.Equal("Approval setting not complete for this module", (await Split("SP-A2")).Message);

            await Configure();
            // The parts sum to 600 + 300 = 900, not 1000. The test expects a refusal and no parent
            // row, so Split returns a null id.
            var (message, id) = await Split("SP-A2", second: 300);

            Assert.Equal(("The splitted Amount is not equal to total paid amount", null), (message, id));
            // 600 + 399.6 = 999.6 is also refused, so a difference below one unit is not
            // tolerated.
            Assert.Equal(message, (await Split("SP-A2", second: 399.6m)).Message);
        }

        [Fact]
        public async Task Final_approval_moves_the_split_to_split_receipts_with_child_references()
        {
            // With one authorizer and one checker configured, a single authorizer's approval is
            // expected to be final.
            await Configure(authorizers: 1);
            await PutPayment("SP-F1");
            var (_, id) = await Split("SP-F1");

            var reply = await Authorize(id, "split-authorizer@example.org", "Authorizer");

            // The final approval returns the parent's receipt number as its data.
            Assert.Equal((true, "The approval was successful", "RC-SP-F1"), (reply.Succeeded, reply.Message, reply.Data));
            var receipts = await In<ApplicationDbContext, List<SplitReceipt>>(db => db.SplitReceipt.Where(r => r.Id == id || r.ParentID == id).OrderBy(r => r.PayerName).ToListAsync());
            // After approval the children gain references built from the parent's reference and
            // their suffix.
            Assert.Equal(new[] { "SP-F1", "SP-F1|1M", "SP-F1|2M" }, receipts.Select(r => r.PaymentRefNo));
            Assert.All(receipts, r => Assert.Equal((4, true, 1), (r.StatusId, r.IsApproved, r.CountOfAuthorized)));
            // The pending rows are expected to be moved out of TempSplitReceipt, not copied.
            Assert.False(await In<ApplicationDbContext, bool>(db => db.TempSplitReceipt.AnyAsync(t => t.Id == id || t.ParentID == id)));
            // The ICMA collection report is flagged as split, which is what makes Confirm answer
            // "already split" below.
            Assert.True(await In<IcmaCollectionContext, bool?>(db => db.CollectionReports.Where(c => c.PaymentRefNumber == "SP-F1").Select(c => c.IsSplitted).SingleAsync()));
            Assert.Equal("This payment SP-F1 is already split", await Confirm("SP-F1"));
        }

        [Fact]
        public async Task A_checker_validates_then_one_authorizer_finishes_and_a_rejection_frees_the_payment()
        {
            // SP-R1 is split under a one-authorizer rule and SP-R2 under a two-authorizer rule.
            // Changing the setting between the two splits gives each request its own requirement.
            await Configure(authorizers: 1);
            await PutPayment("SP-R1");
            await PutPayment("SP-R2");
            var (_, id) = await Split("SP-R1");
            await Configure(authorizers: 2);
            var (_, rejectedId) = await Split("SP-R2");

            // A checker's action only counts as a check, as shown by CountOfChecked 1 and
            // CountOfAuthorized 0.
            var validated = await Authorize(id, "split-checker@example.org", "Checker");
            var request = await In<ApplicationDbContext, TempSplitReceipt>(db => db.TempSplitReceipt.SingleAsync(t => t.Id == id));
            Assert.Equal(("Validated successfully", 1, 0), (validated.Message, request.CountOfChecked, request.CountOfAuthorized));
            // One authorizer finishes SP-R1 even though the module now asks for two. This means
            // the count in force when the split was raised is what applies.
            Assert.Equal("The approval was successful", (await Authorize(id, "split-authorizer@example.org", "Authorizer")).Message);

            var rejected = await Authorize(rejectedId, "split-authorizer@example.org", "Authorizer", approve: false);
            request = await In<ApplicationDbContext, TempSplitReceipt>(db => db.TempSplitReceipt.SingleAsync(t => t.Id == rejectedId));
            // A refusal still answers "Approved successfully", but leaves IsApproved false with
            // StatusId 5, and counts the authorizer's action.
            Assert.Equal(("Approved successfully", false, 5, 1), (rejected.Message, request.IsApproved, request.StatusId, request.CountOfAuthorized));
            // Once rejected, the request refuses further action, even from an authorizer who has
            // not yet acted.
            Assert.Equal("The approval cannot be processed, The request has been rejected.", (await Authorize(rejectedId, "split-authorizer-2@example.org", "Authorizer")).Message);
            // A rejection frees the payment, so it can be split again; this is why Split picks the
            // newest parent row.
            Assert.Equal("successful", await Confirm("SP-R2"));
            await Split("SP-R2");
            Assert.Equal("This payment SP-R2 is pending authorization", await Confirm("SP-R2"));
        }

        [Fact]
        public async Task Queries_read_the_pending_and_the_approved_splits()
        {
            // Two authorizers are required, so the first approval leaves the request pending for
            // the second.
            await Configure(authorizers: 2);
            await PutPayment("SP-Q1");
            var (_, id) = await Split("SP-Q1");
            const string authorizer = "split-query-authorizer@example.org";

            var pending = await _program.Send(new GetSplitPaymentPendingApprovalQuery(), authorizer, "Authorizer");
            Assert.Equal(("SP-Q1", 1000m), pending.Data.Where(p => p.Id == id).Select(p => (p.PaymentRefNo, p.AmountPaid)).Single());
            var waiting = await _program.Send(new GetChildSplitQueryQuery { ParentId = id, filter = SplitPaymentTable.TempSplitPayment }, authorizer, "Authorizer");
            // The children's amounts are sorted before joining, so the check does not depend on
            // the order the query returns them in.
            Assert.Equal(("SP-Q1", "400 600"), (waiting.Data.Parent.PaymentRefNo, string.Join(" ", waiting.Data.Children.Select(c => c.AmountPaid).Order())));
            await Authorize(id, authorizer, "Authorizer");
            // The same authorizer acting twice is refused.
            Assert.Equal("The approval cannot be processed, You have already acted on this request.", (await Authorize(id, authorizer, "Authorizer")).Message);
            pending = await _program.Send(new GetSplitPaymentPendingApprovalQuery(), authorizer, "Authorizer");
            // The pending list is per user: after acting, this authorizer no longer sees the
            // request.
            Assert.DoesNotContain(pending.Data, p => p.Id == id);

            await Authorize(id, "split-query-final@example.org", "Authorizer");
            var all = await _program.Send(new GetAllSplitPaymentQuery(), Maker, "Maker");
            // The parent and both children are expected in the full list after the second
            // authorizer finishes.
            Assert.Equal(3, all.Data.Count(r => r.Id == id || r.ParentID == id));
            // The SplitPayment filter makes these queries read the approved table rather than the
            // pending one.
            var byId = await _program.Send(new GetSplittedPaymentByIdQuery { Id = id, filter = SplitPaymentTable.SplitPayment }, Maker, "Maker");
            var byRef = await _program.Send(new GetSplittedPaymentByPaymentRefNoQuery { PaymentRefNo = "SP-Q1|2M", filter = SplitPaymentTable.SplitPayment }, Maker, "Maker");
            var family = await _program.Send(new GetChildSplitQueryQuery { ParentId = id, filter = SplitPaymentTable.SplitPayment }, Maker, "Maker");
            Assert.Equal(("SP-Q1", id, "SP-Q1|1M SP-Q1|2M"), (byId.Data.PaymentRefNo, byRef.Data.ParentID, string.Join(" ", family.Data.Children.Select(c => c.PaymentRefNo).Order())));
        }

        [Fact]
        public async Task Print_marks_a_split_receipt_printed_and_refuses_an_unknown_one()
        {
            // The receipt is written straight to the database, so printing does not depend on any
            // split or approval.
            var receipt = new SplitReceipt { PaymentRefNo = "SP-P1|1M", AmountPaid = 600, CreatedOn = DateTime.Now };
            // In saves the context after the lambda, so receipt.Id can be used from here on.
            await In<ApplicationDbContext, int>(db => { db.SplitReceipt.Add(receipt); return Task.FromResult(0); });
            const string printer = "split-printer@example.org";

            var reply = await _program.Send(new PrintDocumentCommand { RequestId = receipt.Id }, printer, "Maker");
            var unknown = await _program.Send(new PrintDocumentCommand { RequestId = "no-such-receipt" }, printer, "Maker");

            Assert.Equal(("Operation successful", "Payment Not found"), (reply.Message, unknown.Message));
            var printed = await In<ApplicationDbContext, SplitReceipt>(db => db.SplitReceipt.SingleAsync(r => r.Id == receipt.Id));
            // AddUser returns the existing user's id without creating a user, because Send has
            // already added the printer. PrintedBy is expected to hold that id rather than the
            // email.
            Assert.Equal((true, await _program.AddUser(printer)), (printed.IsPrinted, printed.PrintedBy));
        }
    }
}
