/*
 * Integration tests drive the credit-note HTTP API through a shared ProgramFixture, acting as the
 * initiator, validator and authorizer roles. Each test seeds rows straight into
 * ApplicationDbContext through InDb, calls an endpoint with a signed-in client, and reads the rows
 * back to check counters, status numbers and history. Configure sets the approval requirement for
 * the CRN module, and AddNote inserts a ready-made note whose defaults each test overrides. Every
 * test signs in with its own email addresses so that per-user lists and counts only see that
 * test's rows.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RevenueCompanionSuite.Domain.Entities.CreditNoteEntities;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    [Collection("Program")]
    public class CreditNoteTests
    {
        /// <summary>
        /// Prefix that Post and Data put in front of every relative endpoint path.
        /// </summary>
        private const string Api = "api/CreditNote/";
        /// <summary>
        /// xUnit shares this fixture across every class in the "Program" collection, and runs those
        /// classes one after another rather than in parallel.
        /// </summary>
        private readonly ProgramFixture _program;

        public CreditNoteTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// AddNote and Configure only add or remove entities inside the work, so what reaches the
        /// database depends on what _program.In does once the work returns.
        /// </summary>
        private Task<T> InDb<T>(Func<ApplicationDbContext, Task<T>> work) => _program.In(work);

        /// <summary>
        /// Gives the credit-note module (code CRN in the settings) this approval setting, or none.
        /// </summary>
        private Task<int> Configure(int? checkers, int authorizers = 1) => InDb(async db =>
        {
            // Finds the CRN module, or adds one when none exists; Entity gives back the tracked
            // instance so ModuleId can be read below.
            var module = await db.Module.FirstOrDefaultAsync(m => m.Code == "CRN") ?? db.Module.Add(new AppModule { Code = "CRN" }).Entity;
            // Saves before ModuleId is used as the configuration's key, so a module created on the
            // line above has its stored key by then.
            await db.SaveChangesAsync();
            // Every existing configuration for the module is removed first, so after this call the
            // module has at most one setting, and none when checkers is null.
            db.ModuleApprovalConfig.RemoveRange(db.ModuleApprovalConfig.Where(c => c.ModuleId == module.ModuleId));
            // For example, Configure(1, 2) stores one checker and two authorizers, and the create
            // test later finds exactly these numbers on the new note.
            if (checkers != null)
                db.ModuleApprovalConfig.Add(new ModuleApprovalConfig { ModuleId = module.ModuleId, NoOfCheckersRequired = checkers.Value, NoOfAuthorizersRequired = authorizers });
            return module.ModuleId;
        });

        /// <summary>
        /// Puts in a credit note raised by this initiator, waiting for one checker and one authorizer.
        /// </summary>
        private async Task<CreditNoteRequest> AddNote(string initiator, Action<CreditNoteRequest> set = null)
        {
            // The defaults are status 1, one checker, one authorizer, amount 5000 and merchant
            // M001, which is what the later tests treat as a freshly raised, unvalidated note.
            var note = new CreditNoteRequest
            {
                CreatedBy = await _program.AddUser(initiator, "Initiator"), MerchantCode = "M001", PayerName = "Ada Obi",
                RevenueCode = "R100", RevenueName = "PAYE", Amount = 5000, StatusId = 1, NoOfCheckersRequired = 1, NoOfAuthorizersRequired = 1
            };
            // Runs after the defaults, so its values win; for example, n => n.Amount = 0 gives a
            // zero-amount note.
            set?.Invoke(note);
            // Task.FromResult wraps the synchronous Add so that it fits the Func returning Task
            // that InDb expects.
            await InDb(db => Task.FromResult(db.CreditNote.Add(note)));
            return note;
        }

        /// <summary>
        /// AsNoTracking makes the values come from the database rather than from an instance
        /// already tracked by the context.
        /// </summary>
        private Task<CreditNoteRequest> Note(string id) => InDb(db => db.CreditNote.AsNoTracking().SingleAsync(c => c.CreditNoteId == id));

        /// <summary>
        /// Returns the HTTP status together with the parsed body, so that tests can assert on the
        /// status and on the body's "message" even for error replies; the body must be a JSON
        /// object or JObject.Parse throws.
        /// </summary>
        private static async Task<(HttpStatusCode, JObject)> Post(HttpClient client, string path, object body)
        {
            var reply = await client.PostAsJsonAsync(Api + path, body);
            return (reply.StatusCode, JObject.Parse(await reply.Content.ReadAsStringAsync()));
        }

        /// <summary>
        /// GetStringAsync throws on a status that is not success, so Data only suits calls that are
        /// expected to succeed; it returns just the "data" property.
        /// </summary>
        private static async Task<JToken> Data(HttpClient client, string path) => JObject.Parse(await client.GetStringAsync(Api + path))["data"];

        [Fact]
        public async Task CreateCreditNote_raises_a_new_request_with_its_documents()
        {
            // One checker and two authorizers, so the assertion below shows the note takes its
            // requirements from this setting and not from the request.
            await Configure(1, 2);
            var client = await _program.SignedInClient("cn-create@example.org", "Initiator");
            var documents = new[] { new { DocumentName = "receipt.pdf", DocumentFile = "JVBERi0=", DocumentType = "pdf" }, new { DocumentName = "letter.pdf", DocumentFile = "JVBERi1=", DocumentType = "pdf" } };

            var (status, reply) = await Post(client, "CreateCreditNote", new { PayerName = "Cn Create", RevenueCode = "R200", Amount = 1200.50m, Documents = documents });
            Assert.Equal((HttpStatusCode.OK, "Credit note created successfully"), (status, (string)reply["message"]));
            // The reply carries no id, so the note is found by its creator; AddUser for the email
            // that just signed in gives back that user's identifier.
            var initiator = await _program.AddUser("cn-create@example.org");
            var note = await InDb(db => db.CreditNote.AsNoTracking().SingleAsync(c => c.CreatedBy == initiator));
            // The request sends no merchant code, yet the stored note holds M001, and its amount
            // keeps its decimal fraction.
            Assert.Equal((1, 1, 2, "M001", 1200.50m), (note.StatusId, note.NoOfCheckersRequired, note.NoOfAuthorizersRequired, note.MerchantCode, note.Amount));
            // Names are sorted so the check does not depend on the order the documents were saved
            // in.
            var names = await InDb(db => db.Document.Where(d => d.CreditNoteId == note.CreditNoteId).Select(d => d.DocumentName).OrderBy(n => n).ToListAsync());
            Assert.Equal(new[] { "letter.pdf", "receipt.pdf" }, names);
        }

        [Fact]
        public async Task CreateCreditNote_without_an_approval_setting_fails()
        {
            // Removes the CRN setting entirely, which is the case the endpoint refuses with
            // BadRequest.
            await Configure(null);
            var client = await _program.SignedInClient("cn-nosetting@example.org", "Initiator");

            var (status, reply) = await Post(client, "CreateCreditNote", new { PayerName = "Cn Nosetting", Amount = 10m });
            Assert.Equal((HttpStatusCode.BadRequest, "Approval Setting not configured for this app module"), (status, (string)reply["message"]));
        }

        [Fact]
        public async Task A_resubmitted_note_keeps_its_origin_and_counts_its_rejections()
        {
            // With zero checkers required, the resubmitted note is expected straight at status 3
            // instead of status 1.
            await Configure(0);
            var client = await _program.SignedInClient("cn-resubmit@example.org", "Initiator");
            // A note at status 5 is the rejected starting point of the chain.
            var rejected = await AddNote("cn-resubmit@example.org", n => n.StatusId = 5);

            // Posts a resubmission pointing at the previous note, then loads the single note whose
            // PreviousCreditNoteId names it; SingleAsync fails if there is not exactly one.
            async Task<CreditNoteRequest> Resubmit(string previous)
            {
                var (status, _) = await Post(client, "CreateCreditNote", new { PayerName = "Cn Resubmit", Amount = 10m, IsRejectedCreditNote = true, PreviousCreditNoteId = previous });
                Assert.Equal(HttpStatusCode.OK, status);
                return await InDb(db => db.CreditNote.AsNoTracking().SingleAsync(c => c.PreviousCreditNoteId == previous));
            }
            // This builds the chain rejected, then first, then second, each pointing at the one
            // before.
            var first = await Resubmit(rejected.CreditNoteId);
            var second = await Resubmit(first.CreditNoteId);
            // The origin stays the first rejected note even two links down, while RejectCounter
            // rises by one per resubmission: 1 for first and 2 for second.
            Assert.Equal((rejected.CreditNoteId, 1, 3), (first.OriginCreditNoteId, first.RejectCounter, first.StatusId));
            Assert.Equal((rejected.CreditNoteId, 2), (second.OriginCreditNoteId, second.RejectCounter));
        }

        [Fact]
        public async Task ValidateRequest_records_the_check_and_marks_the_note_checked()
        {
            var note = await AddNote("cn-validate-init@example.org");
            var client = await _program.SignedInClient("cn-validator@example.org", "Validator");

            // The comment and the id travel in the query string with a null JSON body; %20 decodes
            // to the space in "Looks right".
            var (_, reply) = await Post(client, $"ValidateRequest?Comment=Looks%20right&CreditNoteRequestId={note.CreditNoteId}", null);
            Assert.Equal("Success", (string)reply["message"]);
            var row = await Note(note.CreditNoteId);
            // One check meets the default requirement of one checker, so the status moves from 1
            // to 2.
            Assert.Equal((1, 2), (row.CountOfChecked, row.StatusId));
            var check = await InDb(db => db.CreditNoteApprovalDetail.SingleAsync(d => d.CreditNoteId == note.CreditNoteId));
            Assert.Equal(("Validator", "Looks right"), (check.RoleName, check.Comment));
            // Once validated, the note no longer shows in the validator's list of notes that are
            // not deleted.
            Assert.DoesNotContain(note.CreditNoteId, (await Data(client, "GetList/false")).Select(n => (string)n["creditNoteId"]));
        }

        [Fact]
        public async Task ValidateRequest_without_a_comment_is_refused()
        {
            var note = await AddNote("cn-nocomment-init@example.org");
            var client = await _program.SignedInClient("cn-nocomment@example.org", "Validator");

            // An empty comment must be refused without counting a check.
            var (_, reply) = await Post(client, $"ValidateRequest?Comment=&CreditNoteRequestId={note.CreditNoteId}", null);
            Assert.Equal("Comment is required", (string)reply["message"]);
            Assert.Equal(0, (await Note(note.CreditNoteId)).CountOfChecked);
        }

        [Fact]
        public async Task Approval_counts_each_authorizer_and_the_last_one_completes_through_the_outside_service()
        {
            // The note starts validated at status 2 and needs two authorizers, so one approval is
            // not enough.
            var note = await AddNote("cn-approve-init@example.org", n => { n.StatusId = 2; n.NoOfAuthorizersRequired = 2; });
            var approval = new { CreditNoteId = note.CreditNoteId, IsApproved = true, Remark = "Fine" };

            var (status, _) = await Post(await _program.SignedInClient("cn-auth-a@example.org", "Authorizer"), "Approval", approval);
            Assert.Equal(HttpStatusCode.OK, status);
            var row = await Note(note.CreditNoteId);
            // After the first approval the count is 1, but the status and the outcome stay
            // unchanged.
            Assert.Equal((1, 2, (bool?)null), (row.CountOfAuthorized, row.StatusId, row.IsApproved));

            (status, _) = await Post(await _program.SignedInClient("cn-auth-b@example.org", "Authorizer"), "Approval", approval);
            Assert.Equal(HttpStatusCode.OK, status);
            row = await Note(note.CreditNoteId);
            // The second approval reaches the two required, so the status becomes 4, IsApproved
            // becomes true and an audit row names the note.
            Assert.Equal((2, 4, (bool?)true), (row.CountOfAuthorized, row.StatusId, row.IsApproved));
            Assert.NotNull(row.DateApproved);
            Assert.True(await InDb(db => db.Audit.AnyAsync(a => a.Description == $"Approved a credit note request with Id: {note.CreditNoteId}")));
        }

        [Fact]
        public async Task Approval_declined_rejects_the_note()
        {
            // One decline is enough to reject, even with two authorizers required and the note
            // still at status 1.
            var note = await AddNote("cn-decline-init@example.org", n => n.NoOfAuthorizersRequired = 2);
            var client = await _program.SignedInClient("cn-decliner@example.org", "Authorizer");

            var (status, _) = await Post(client, "Approval", new { CreditNoteId = note.CreditNoteId, IsApproved = false, Remark = "Wrong payer" });
            Assert.Equal(HttpStatusCode.OK, status);
            var row = await Note(note.CreditNoteId);
            Assert.Equal((1, 5, (bool?)false), (row.CountOfAuthorized, row.StatusId, row.IsApproved));

            (status, _) = await Post(await _program.SignedInClient("cn-decline-late@example.org", "Authorizer"), "Approval", new { CreditNoteId = note.CreditNoteId, IsApproved = true, Remark = "Fine" });
            Assert.Equal(HttpStatusCode.Conflict, status);
            row = await Note(note.CreditNoteId);
            Assert.Equal((1, 5), (row.CountOfAuthorized, row.StatusId));
        }

        [Fact]
        public async Task Approval_of_a_completed_note_is_a_conflict()
        {
            // The note is already complete at status 4 with IsApproved true, so a disapproval now
            // is refused.
            var note = await AddNote("cn-done-init@example.org", n => { n.StatusId = 4; n.IsApproved = true; n.CountOfAuthorized = 1; });
            var client = await _program.SignedInClient("cn-late@example.org", "Authorizer");

            var (status, reply) = await Post(client, "Approval", new { CreditNoteId = note.CreditNoteId, IsApproved = false, Remark = "Too late" });
            Assert.Equal(HttpStatusCode.Conflict, status);
            Assert.StartsWith("Disapproval cannot be processed", (string)reply["message"]);
        }

        [Fact]
        public async Task Approval_refused_by_the_outside_service_leaves_the_note_as_it_was()
        {
            // Amount 0 makes approval fail, and the error's message comes back as the reply's
            // message.
            var note = await AddNote("cn-refused-init@example.org", n => n.Amount = 0);
            var client = await _program.SignedInClient("cn-refused@example.org", "Authorizer");

            var (status, reply) = await Post(client, "Approval", new { CreditNoteId = note.CreditNoteId, IsApproved = true, Remark = "Fine" });
            Assert.Equal((HttpStatusCode.BadRequest, "proposedAmount must be greater than zero"), (status, (string)reply["message"]));
            var row = await Note(note.CreditNoteId);
            // The failed approval leaves no partial update: the count, status and outcome are
            // unchanged and no approval detail row is written.
            Assert.Equal((0, 1, (bool?)null), (row.CountOfAuthorized, row.StatusId, row.IsApproved));
            Assert.False(await InDb(db => db.CreditNoteApprovalDetail.AnyAsync(d => d.CreditNoteId == note.CreditNoteId)));
        }

        [Fact]
        public async Task GetDashboardStatistics_counts_an_initiators_requests_by_outcome()
        {
            // This initiator has four notes: one approved, one declined, one pending and one
            // deleted.
            await AddNote("cn-dash@example.org", n => { n.StatusId = 4; n.IsApproved = true; });
            await AddNote("cn-dash@example.org", n => { n.StatusId = 5; n.IsApproved = false; });
            await AddNote("cn-dash@example.org");
            await AddNote("cn-dash@example.org", n => n.IsDeleted = true);
            var client = await _program.SignedInClient("cn-dash@example.org", "Initiator");

            var data = await Data(client, "GetDashboardStatistics/Initiator");
            // The total is 3, not 4, so the deleted note is not counted, and each outcome counts
            // exactly one note.
            Assert.Equal((3, 1, 1, 1), ((int)data["noOfCreditNoteRequest"], (int)data["totalApprovedCreditNoteRequest"], (int)data["totalDeclinedCreditNoteRequest"], (int)data["totalPendingCreditNoteRequest"]));
            // Only a lower bound is checked, since other tests add initiators to the same
            // database.
            Assert.True((int)data["noOfInititors"] >= 1);
        }

        [Fact]
        public async Task GetDocumentByCreditNoteId_gives_the_notes_documents()
        {
            var note = await AddNote("cn-docs@example.org");
            await InDb(db => Task.FromResult(db.Document.Add(new Document { CreditNoteId = note.CreditNoteId, DocumentName = "proof.png", DocumentType = "png" })));
            var client = await _program.SignedInClient("cn-docs@example.org", "Initiator");

            var documents = await Data(client, $"GetDocumentByCreditNoteId/{note.CreditNoteId}");
            // Exactly one document is expected, the one seeded directly above.
            Assert.Equal(("proof.png", note.CreditNoteId), ((string)documents.Single()["documentName"], (string)documents.Single()["creditNoteId"]));
        }

        [Fact]
        public async Task GetList_gives_an_initiator_its_own_notes_newest_first_and_the_deleted_apart()
        {
            // CreatedOn is set two days and one day back so the newest-first order is known in
            // advance.
            var older = await AddNote("cn-list@example.org", n => n.CreatedOn = DateTime.Now.AddDays(-2));
            var newer = await AddNote("cn-list@example.org", n => n.CreatedOn = DateTime.Now.AddDays(-1));
            var deleted = await AddNote("cn-list@example.org", n => n.IsDeleted = true);
            // A note from another initiator, which must not appear in this initiator's lists.
            await AddNote("cn-list-other@example.org");
            var client = await _program.SignedInClient("cn-list@example.org", "Initiator");

            // Only this initiator's two notes that are not deleted appear, with newer before
            // older.
            Assert.Equal(new[] { newer.CreditNoteId, older.CreditNoteId }, (await Data(client, "GetList/false")).Select(n => (string)n["creditNoteId"]));
            var onlyDeleted = await Data(client, "GetList/true");
            // The deleted note is the only one listed under true, and its default status 1 is
            // shown as "Pending Validation".
            Assert.Equal((deleted.CreditNoteId, "Pending Validation"), ((string)onlyDeleted.Single()["creditNoteId"], (string)onlyDeleted.Single()["status"]));
        }

        [Fact]
        public async Task GetApprovalDetailList_gives_the_notes_history_newest_first()
        {
            var note = await AddNote("cn-history@example.org");
            await InDb(db =>
            {
                // Two history rows two hours and one hour back fix the expected order.
                db.CreditNoteApprovalDetail.Add(new CreditNoteApprovalDetail { CreditNoteId = note.CreditNoteId, RoleName = "Validator", Comment = "checked", CreatedOn = DateTime.Now.AddHours(-2) });
                db.CreditNoteApprovalDetail.Add(new CreditNoteApprovalDetail { CreditNoteId = note.CreditNoteId, RoleName = "Authorizer", Comment = "approved", CreatedOn = DateTime.Now.AddHours(-1) });
                // The lambda must return a Task of a value for InDb, so it returns a dummy 0.
                return Task.FromResult(0);
            });
            var client = await _program.SignedInClient("cn-history@example.org", "Initiator");

            var steps = await Data(client, $"GetApprovalDetailList/{note.CreditNoteId}");
            // Newest first, and each step carries R100, the revenue code of the note from AddNote.
            Assert.Equal(new[] { ("Authorizer", "approved", "R100"), ("Validator", "checked", "R100") },
                steps.Select(s => ((string)s["roleName"], (string)s["comment"], (string)s["revenueCode"])));
        }
    }
}
