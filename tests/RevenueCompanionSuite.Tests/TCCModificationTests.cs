/*
 * Tests for the TCC modification API, called over HTTP by clients signed in as Initiator,
 * Validator or Authorizer. A change to a certificate's business name is raised by an initiator,
 * then validated by checkers and approved by authorizers. Only the last authorizer's approval
 * posts the new name to the TCC service that the fixture's outside-services app runs. Seed and
 * BusinessName write and read that service directly. AddChange inserts a change row at a chosen
 * status, so later steps can be tested without walking through the earlier ones. The tests treat
 * StatusId 1 as awaiting checks, 2 as checked, 4 as approved and 5 as rejected.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    [Collection("Program")]
    public class TCCModificationTests
    {
        /// <summary>
        /// Every route below is appended to this prefix.
        /// </summary>
        private const string Api = "api/TCCModification/";
        private readonly ProgramFixture _program;

        public TCCModificationTests(ProgramFixture program)
        {
            _program = program;
        }

        private Task<T> InDb<T>(Func<ApplicationDbContext, Task<T>> work) => _program.In(work);

        /// <summary>
        /// The approval settings of the modification module ("MOD"), put in when no test has yet.
        /// </summary>
        private Task<ModuleApprovalConfig> ModificationModule() => InDb(async db =>
        {
            // Finds the approval setting through the module with code "MOD". A setting made by an
            // earlier test is reused, so the module is created at most once per database.
            var config = await db.ModuleApprovalConfig.Join(db.Module.Where(m => m.Code == "MOD"), c => c.ModuleId, m => m.ModuleId, (c, m) => c).FirstOrDefaultAsync();
            if (config != null) return config;
            var module = new AppModule { Code = "MOD" };
            db.Module.Add(module);
            // Saves the module first so that it is stored before its ModuleId is put on the new
            // setting.
            await db.SaveChangesAsync();
            config = new ModuleApprovalConfig { ModuleId = module.ModuleId, ModuleCode = "MOD", NoOfCheckersRequired = 1, NoOfAuthorizersRequired = 1, IsActive = true };
            db.ModuleApprovalConfig.Add(config);
            // The new setting is saved by the fixture after the lambda returns, and the returned
            // object carries the counts the tests compare against.
            return config;
        });

        /// <summary>
        /// Puts a certificate into the TCC service stand-in.
        /// </summary>
        private async Task Seed(string tccNo, string businessName)
        {
            // The payer name seeded here is "Payer of " plus the number, which matches what
            // Request sends in its search record.
            using var service = new HttpClient { BaseAddress = new Uri(_program.Settings["OutsideServices:Url"]) };
            (await service.PostAsJsonAsync("/api/Invoice/seed-tcc", new[] { new { tccNo, payerName = "Payer of " + tccNo, businessName } })).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The business name the TCC service holds for a certificate.
        /// </summary>
        private async Task<string> BusinessName(string tccNo)
        {
            using var service = new HttpClient { BaseAddress = new Uri(_program.Settings["OutsideServices:Url"]) };
            // Reads data.businessName from the service's JSON reply. This is how tests see whether
            // an approval has posted the new name.
            return (string)JObject.Parse(await service.GetStringAsync("/api/Invoice/get-tcc-details?tccNo=" + tccNo))["data"]["businessName"];
        }

        /// <summary>
        /// Puts a change to a certificate's business name straight into the database.
        /// </summary>
        private Task<string> AddChange(string tccNo, int statusId, string newName = "New Name Ltd", int checkers = 1, int authorizers = 1,
            bool isApproved = false, string createdBy = "someone Tester", string actedBy = null) => InDb(async db =>
        {
            // The row's required counts are fixed here rather than taken from the module setting.
            // ModifiedDetails holds the new name as JSON under "BusinessType". CreatedBy follows
            // the "first name Tester" form that AddUser gives users, so an initiator like
            // "tcc-owner" matches "tcc-owner Tester".
            var tcc = new TCC
            {
                TCCNo = tccNo, StatusId = statusId, NoOfCheckersRequired = checkers, NoOfAuthorizersRequired = authorizers, IsApproved = isApproved,
                ModifiedField = "BusinessType", ModifiedDetails = $"{{\"BusinessType\":\"{newName}\"}}", CreatedBy = createdBy, Reason = "Renamed"
            };
            db.TCC.Add(tcc);
            // Saved at once so that TCCId holds the stored id before an approval detail points at
            // it.
            await db.SaveChangesAsync();
            // With actedBy set, one earlier approval step is recorded for the change.
            if (actedBy != null)
                db.TCCApprovalDetail.Add(new TCCApprovalDetail { TCCId = tcc.TCCId, CreatedBy = actedBy, Comment = "Done", ActedUponOn = DateTime.Now });
            return tcc.TCCId;
        });

        /// <summary>
        /// Reads with no tracking from a new scope, so the row reflects what the HTTP calls have
        /// saved rather than a cached entity.
        /// </summary>
        private Task<TCC> Change(string tccId) => InDb(db => db.TCC.AsNoTracking().SingleAsync(t => t.TCCId == tccId));

        private async Task<T> State<T>(string tccId, Func<TCC, T> pick) => pick(await Change(tccId));

        /// <summary>
        /// The body is parsed whatever the status code, so the API is expected to answer errors
        /// with JSON as well.
        /// </summary>
        private static async Task<(HttpStatusCode Status, JObject Body)> Post(HttpClient client, string path, object body)
        {
            var reply = await client.PostAsJsonAsync(Api + path, body);
            return (reply.StatusCode, JObject.Parse(await reply.Content.ReadAsStringAsync()));
        }

        private static async Task<JObject> Get(HttpClient client, string path) => JObject.Parse(await client.GetStringAsync(Api + path));

        /// <summary>
        /// The search record holds the name as it is now and the edit record holds the proposed
        /// one; equal names mean no change. The document defaults to an empty object.
        /// </summary>
        private static object Request(string tccNo, string oldName, string newName, object document = null) => new
        {
            TCCNo = tccNo, Reason = "Wrong name",
            TCCSearchRecord = new { BusinessType = oldName, PayerName = "Payer of " + tccNo },
            TCCEditRecord = new { BusinessType = newName },
            Document = document ?? new { }
        };

        [Fact]
        public async Task SearchByTCCNo_gives_the_certificate_from_the_TCC_service()
        {
            await ModificationModule();
            await Seed("TCC-S1", "Ada Stores");
            var client = await _program.SignedInClient("tcc-search@example.org");

            var found = await Get(client, "search-TCC-by-TCCNo?tccNo=TCC-S1");
            Assert.Equal(("Payer of TCC-S1", "Ada Stores"), ((string)found["data"]["payerName"], (string)found["data"]["businessName"]));
            var missing = await Get(client, "search-TCC-by-TCCNo?tccNo=TCC-S0");
            // An unknown certificate gives a reply with succeeded false rather than an HTTP error,
            // as GetStringAsync would throw on one.
            Assert.False((bool)missing["succeeded"]);
            Assert.StartsWith("TCC Details not found for : TCC-S0", (string)missing["message"]);
        }

        [Fact]
        public async Task CreateTCCModifyRecord_raises_the_change_with_its_document()
        {
            var config = await ModificationModule();
            var client = await _program.SignedInClient("tcc-maker@example.org", "Initiator");

            var (_, reply) = await Post(client, "CreateTCCModifyRecord",
                Request("TCC-C1", "Ada Stores", " Ada Ventures ", new { DocumentName = "cac.pdf", DocumentFile = "JVBERi0=", DocumentType = "application/pdf" }));
            Assert.Equal("Record save successfully", (string)reply["message"]);
            var tcc = await InDb(db => db.TCC.AsNoTracking().SingleAsync(t => t.TCCNo == "TCC-C1"));
            // CreatedBy is the initiator's "first name Tester" form, and PayerName comes from the
            // search record.
            Assert.Equal(("BusinessType", "{\"BusinessType\":\"Ada Ventures\"}", "tcc-maker Tester", "Payer of TCC-C1"), (tcc.ModifiedField, tcc.ModifiedDetails, tcc.CreatedBy, tcc.PayerName));
            // A module that needs checkers is expected to start the change at StatusId 1,
            // otherwise at 2. The required authorizer count is copied from the module setting.
            Assert.Equal((config.NoOfCheckersRequired > 0 ? 1 : 2, config.NoOfAuthorizersRequired), (tcc.StatusId, tcc.NoOfAuthorizersRequired));
            var document = await InDb(db => db.TCCDocument.AsNoTracking().SingleAsync(d => d.TCCId == tcc.TCCId));
            Assert.Equal("cac.pdf", document.DocumentName);
        }

        [Fact]
        public async Task CreateTCCModifyRecord_refuses_other_roles_and_an_unchanged_business_name()
        {
            await ModificationModule();
            var validator = await _program.SignedInClient("tcc-notmaker@example.org", "Validator");
            // Only initiators may raise a change; a validator gets 403 Forbidden.
            Assert.Equal(HttpStatusCode.Forbidden, (await validator.PostAsJsonAsync(Api + "CreateTCCModifyRecord", Request("TCC-C2", "Same", "Other"))).StatusCode);

            var initiator = await _program.SignedInClient("tcc-maker2@example.org", "Initiator");
            var (_, reply) = await Post(initiator, "CreateTCCModifyRecord", Request("TCC-C2", "Same", "Same"));
            Assert.StartsWith("No changes was made", (string)reply["message"]);
            // The unchanged request is refused before anything is stored.
            Assert.False(await InDb(db => db.TCC.AnyAsync(t => t.TCCNo == "TCC-C2")));
        }

        [Fact]
        public async Task A_change_in_process_blocks_searching_and_requesting_the_certificate_again()
        {
            await ModificationModule();
            await Seed("TCC-P1", "Busy Ltd");
            // A change already checked and waiting for approval blocks the certificate.
            await AddChange("TCC-P1", statusId: 2);
            var client = await _program.SignedInClient("tcc-busy@example.org", "Initiator");

            var search = await Get(client, "search-TCC-by-TCCNo?tccNo=TCC-P1");
            // The search answers statusId 99 for a certificate with a change in process, rather
            // than a plain result.
            Assert.Equal(99, (int)search["statusId"]);
            var (_, create) = await Post(client, "CreateTCCModifyRecord", Request("TCC-P1", "Busy Ltd", "Idle Ltd"));
            Assert.StartsWith("This request is already under process", (string)create["message"]);
        }

        [Fact]
        public async Task ValidateTCC_and_TCCApproval_check_approve_and_post_the_new_business_name()
        {
            await Seed("TCC-A1", "Ada Stores");
            // The change starts at StatusId 1 and needs one checker and one authorizer, so it is
            // not ready for approval yet.
            var tccId = await AddChange("TCC-A1", statusId: 1, newName: "Ada Ventures");
            var validator = await _program.SignedInClient("tcc-checker@example.org", "Validator");
            var authorizer = await _program.SignedInClient("tcc-authorizer@example.org", "Authorizer");

            var (early, _) = await Post(authorizer, "TCCApproval", new { TCCId = tccId, IsApproved = true });
            // Approval before validation is refused with 400 Bad Request, and the service keeps
            // the old name.
            Assert.Equal((HttpStatusCode.BadRequest, "Ada Stores"), (early, await BusinessName("TCC-A1")));
            Assert.Equal("Success", (string)(await Post(validator, "ValidateTCC", new { TCCId = tccId, Comment = "Checked" })).Body["data"]);
            var (status, approved) = await Post(authorizer, "TCCApproval", new { TCCId = tccId, IsApproved = true });
            Assert.Equal((HttpStatusCode.OK, "Approval was successfully performed"), (status, (string)approved["message"]));
            var tcc = await Change(tccId);
            // One check and one approval complete the change: StatusId 4, IsApproved true, one of
            // each count.
            Assert.Equal((4, true, 1, 1), (tcc.StatusId, tcc.IsApproved, tcc.CountOfChecked, tcc.CountOfAuthorized));
            var certificate = await Get(authorizer, "search-TCC-by-TCCNo?tccNo=TCC-A1");
            // The search reads the certificate back from the service, so it shows the name the
            // approval posted.
            Assert.Equal("Ada Ventures", (string)certificate["data"]["businessName"]);
        }

        [Fact]
        public async Task ValidateTCC_moves_a_change_on_only_at_its_last_checker()
        {
            await ModificationModule();
            // Two checkers are needed, so the first validation must leave the change at StatusId
            // 1.
            var tccId = await AddChange("TCC-V2", statusId: 1, checkers: 2);
            var validator = await _program.SignedInClient("tcc-checker2@example.org", "Validator");

            await Post(validator, "ValidateTCC", new { TCCId = tccId, Comment = "One" });
            Assert.Equal((1, 1), await State(tccId, t => (t.StatusId, t.CountOfChecked)));
            // A validator who has already checked the change no longer sees it in GetTCCList.
            Assert.DoesNotContain(tccId, (await Get(validator, "GetTCCList"))["data"].Select(t => (string)t["tccId"]));
            await Post(validator, "ValidateTCC", new { TCCId = tccId, Comment = "Two" });
            // A third validation, after the two required ones, is answered with a completion
            // message and leaves the count at 2.
            var (_, done) = await Post(validator, "ValidateTCC", new { TCCId = tccId, Comment = "Three" });
            Assert.Equal("Number of required checker has been completed", (string)done["data"]);
            Assert.Equal((2, 2), await State(tccId, t => (t.StatusId, t.CountOfChecked)));
        }

        [Fact]
        public async Task TCCApproval_needs_a_comment_and_posts_nothing_before_the_last_authorizer()
        {
            await Seed("TCC-A2", "Two Step Ltd");
            // The change is already checked and needs two authorizers, so one approval is not
            // final.
            var tccId = await AddChange("TCC-A2", statusId: 2, newName: "Three Step Ltd", authorizers: 2);
            var authorizer = await _program.SignedInClient("tcc-authorizer2@example.org", "Authorizer");

            Assert.Equal("Comment must be provided to complete this action",
                (string)(await Post(authorizer, "TCCApproval", new { TCCId = tccId, IsApproved = true })).Body["message"]);
            await Post(authorizer, "TCCApproval", new { TCCId = tccId, IsApproved = true, Remark = "Fine" });
            // The first of two approvals only raises CountOfAuthorized. StatusId stays 2 and the
            // service's name stays the old one.
            Assert.Equal((2, 1), await State(tccId, t => (t.StatusId, t.CountOfAuthorized)));
            Assert.Equal("Two Step Ltd", await BusinessName("TCC-A2"));
        }

        [Fact]
        public async Task TCCApproval_keeps_the_change_open_when_the_TCC_service_refuses_it()
        {
            // "TCC-X1" was never seeded, so the service has no such certificate and refuses the
            // update.
            var tccId = await AddChange("TCC-X1", statusId: 2);
            var authorizer = await _program.SignedInClient("tcc-authorizer3@example.org", "Authorizer");

            var (status, reply) = await Post(authorizer, "TCCApproval", new { TCCId = tccId, IsApproved = true });
            Assert.Equal((HttpStatusCode.BadRequest, "bad request"), (status, (string)reply["message"]));
            Assert.Equal((2, 0), await State(tccId, t => (t.StatusId, t.CountOfAuthorized)));
            // When the service refuses, no approval step is recorded and the counts stay as they
            // were, so the change can be approved again later.
            Assert.False(await InDb(db => db.TCCApprovalDetail.AnyAsync(d => d.TCCId == tccId)));
        }

        [Fact]
        public async Task TCCApproval_rejects_with_a_comment_and_refuses_a_completed_change()
        {
            await Seed("TCC-R1", "Kept Ltd");
            // Two authorizers are required, yet the test expects a single rejection to end the
            // change.
            var tccId = await AddChange("TCC-R1", statusId: 2, authorizers: 2);
            var done = await AddChange("TCC-R2", statusId: 4, isApproved: true);
            var authorizer = await _program.SignedInClient("tcc-authorizer4@example.org", "Authorizer");

            await Post(authorizer, "TCCApproval", new { TCCId = tccId, IsApproved = false, Remark = "Not the payer's name" });
            Assert.Equal((5, false), await State(tccId, t => (t.StatusId, t.IsApproved)));
            var (status, reply) = await Post(authorizer, "TCCApproval", new { TCCId = done, IsApproved = true });
            // A change that is already approved is refused with 409 Conflict.
            Assert.Equal(HttpStatusCode.Conflict, status);
            Assert.StartsWith("Approval can't be processed", (string)reply["message"]);
            (status, _) = await Post(await _program.SignedInClient("tcc-authorizer5@example.org", "Authorizer"), "TCCApproval", new { TCCId = tccId, IsApproved = true });
            // A second authorizer gets 409 Conflict on the rejected change too. The status stays 5
            // and the service keeps the old name.
            Assert.Equal((HttpStatusCode.Conflict, 5, "Kept Ltd"), (status, await State(tccId, t => t.StatusId), await BusinessName("TCC-R1")));
        }

        [Fact]
        public async Task TCC_list_approval_details_and_modified_record_show_a_change()
        {
            await ModificationModule();
            var tccId = await AddChange("TCC-L1", statusId: 1);
            // A change already at StatusId 2 is past checking and should not appear in the
            // validator's list.
            var checkedId = await AddChange("TCC-L2", statusId: 2);
            await InDb(db => Task.FromResult(db.TCCDocument.Add(new TCCDocument { TCCId = tccId, DocumentName = "deed.pdf" })));
            var validator = await _program.SignedInClient("tcc-lister@example.org", "Validator");

            var list = (await Get(validator, "GetTCCList"))["data"].Select(t => (string)t["tccId"]).ToList();
            Assert.Contains(tccId, list);
            Assert.DoesNotContain(checkedId, list);
            await Post(validator, "ValidateTCC", new { TCCId = tccId, Comment = "Looks right" });
            var steps = (JArray)(await Get(validator, $"GetTCCApprovalDetailList/{tccId}"))["data"];
            // The one recorded step shows the comment, the actor's role and the actor's name in
            // "first name Tester" form.
            Assert.Equal(("Looks right", "Validator", "tcc-lister Tester"), ((string)steps.Single()["comment"], (string)steps.Single()["roleName"], (string)steps.Single()["createdBy"]));
            var record = (await Get(validator, $"GetTCCModifiedRecordByTccId?tccId={tccId}"))["data"];
            // The modified record combines the change, its approval steps and its document in one
            // reply.
            Assert.Equal(("TCC-L1", "Looks right", "deed.pdf"), ((string)record["tcc"][0]["tccNo"], (string)record["approvalDetails"][0]["comment"], (string)record["document"]["documentName"]));
        }

        [Fact]
        public async Task Pending_approved_and_rejected_requests_are_listed_by_status()
        {
            var pending = await AddChange("TCC-Q1", statusId: 1);
            // actedBy records a checker step for each of these changes. The authorizer steps added
            // below are dated a minute later, so they are the most recent.
            var approved = await AddChange("TCC-Q2", statusId: 4, isApproved: true, actedBy: "Cid Checker");
            var rejected = await AddChange("TCC-Q3", statusId: 5, actedBy: "Cid Checker");
            await InDb(db => Task.FromResult(db.TCCApprovalDetail.Add(new TCCApprovalDetail { TCCId = approved, CreatedBy = "Ann Authorizer", ActedUponOn = DateTime.Now.AddMinutes(1) })));
            await InDb(db => Task.FromResult(db.TCCApprovalDetail.Add(new TCCApprovalDetail { TCCId = rejected, CreatedBy = "Rex Authorizer", ActedUponOn = DateTime.Now.AddMinutes(1) })));
            var client = await _program.SignedInClient("tcc-viewer@example.org", "Authorizer");

            Assert.Contains(pending, (await Get(client, "GetPendingTCCRequest"))["data"].Select(t => (string)t["tccId"]));
            var approvedRow = (await Get(client, "GetApprovedTCCRequest"))["data"].Single(t => (string)t["tccId"] == approved);
            // The approved row names the later, authorizer step as approvedBy, not the checker's.
            Assert.Equal(("Approved", "Ann Authorizer"), ((string)approvedRow["status"], (string)approvedRow["approvedBy"]));
            var rejectedRow = (await Get(client, "GetRejectedTCCRequest"))["data"].Single(t => (string)t["tccId"] == rejected);
            // The reason shown is the one AddChange stores on every change.
            Assert.Equal(("Rejected", "Rex Authorizer", "Renamed"), ((string)rejectedRow["status"], (string)rejectedRow["disapprovedBy"], (string)rejectedRow["reason"]));
        }

        [Fact]
        public async Task GetPendingTCCRequest_shows_an_initiator_only_its_own_checked_changes()
        {
            // Both changes are checked and pending. Only the first was created under the name the
            // signed-in initiator has.
            var own = await AddChange("TCC-Q4", statusId: 2, createdBy: "tcc-owner Tester");
            var others = await AddChange("TCC-Q5", statusId: 2, createdBy: "another Tester");
            var client = await _program.SignedInClient("tcc-owner@example.org", "Initiator");

            var ids = (await Get(client, "GetPendingTCCRequest"))["data"].Select(t => (string)t["tccId"]).ToList();
            Assert.Contains(own, ids);
            // An initiator sees only changes whose CreatedBy matches its own name.
            Assert.DoesNotContain(others, ids);
        }
    }
}
