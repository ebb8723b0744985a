/*
 * Drives the high-net-worth endpoints over HTTP against the shared program fixture, then checks
 * both the JSON replies and the rows left in the application database. Test data comes in two
 * ways. Register entries and taxpayers are posted to the outside service whose base address is the
 * OutsideServices:Url setting. Pending proposals are written straight into the database through
 * InDb. The whole collection shares one database and one outside service, so each test uses its
 * own reference prefix and user, and narrows every grid read with a startswith filter on that
 * prefix. The approval tests follow a proposal from maker to checker to authorizer, checking
 * counts, recorded approval details and the final register at TaxSmart.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RevenueCompanionSuite.Domain.Entities.HighNetWorth;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    /// <summary>
    /// Tests in the "Program" collection share one ProgramFixture and do not run in parallel with
    /// each other, so rows from earlier tests stay visible; the per-test prefixes and addresses
    /// keep the assertions apart.
    /// </summary>
    [Collection("Program")]
    public class HighNetWorthTests
    {
        private const string Api = "api/HighNetWorth/";
        private readonly ProgramFixture _program;

        public HighNetWorthTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Hands the work to the fixture, which supplies the ApplicationDbContext, and passes the
        /// lambda's result back.
        /// </summary>
        private Task<T> InDb<T>(Func<ApplicationDbContext, Task<T>> work) => _program.In(work);

        /// <summary>
        /// Puts taxpayers (reference, name) or register entries into the outside services' stand-in.
        /// </summary>
        private async Task Seed(string path, object rows)
        {
            // A new client is made for each call and disposed at the end; a non-success reply
            // makes EnsureSuccessStatusCode throw, which fails the test.
            using var service = new HttpClient { BaseAddress = new Uri(_program.Settings["OutsideServices:Url"]) };
            (await service.PostAsJsonAsync(path, rows)).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Each taxpayer's UTIN is "U-" plus its reference, the same rule AddRequest uses, so a
        /// taxpayer seeded as "AP-1" gets "U-AP-1" and matches a request made for "AP-1".
        /// </summary>
        private Task SeedTaxpayers(string merchant, params (string reference, string name)[] payers) =>
            Seed("/api/PayerRegistration/seed-taxpayers", payers.Select(p => new { merchantCode = merchant, payerUtin = "U-" + p.reference, taxPayerReferenceNumber = p.reference, payerName = p.name }));

        /// <summary>
        /// Every register entry gets the same minimum income; isValid decides whether the entry
        /// counts as active in the register grid tests.
        /// </summary>
        private Task SeedRegister(string merchant, params (string reference, bool isValid)[] entries) =>
            Seed("/api/TaxSmart/seed-high-net-worth-individuals", entries.Select(e => new { merchantCode = merchant, taxPayerReferenceNumber = e.reference, minimumIncome = 5000000, e.isValid }));

        /// <summary>
        /// A proposal put in as the create job leaves it: pending, with the required counts copied on.
        /// </summary>
        private Task<int> AddRequest(string reference, string createdBy, int checkers = 1, int authorizers = 1, int countOfChecked = 0) => InDb(async db =>
        {
            // MinimumIncome differs from the value SeedRegister uses, so the authorised-register
            // test can tell that the income on the register (7000000) came from this request.
            var request = new HighNetworthRequest
            {
                TaxPayerReferenceNumber = reference, TaxPayerUtin = "U-" + reference, TaxPayerName = "Payer " + reference, MinimumIncome = 7000000,
                IsValid = true, CreatedBy = createdBy, MerchantCode = "M001", NoOfCheckersRequired = checkers, NoOfAuthorizersRequired = authorizers, CountOfChecked = countOfChecked
            };
            db.HighNetworthRequest.Add(request);
            await db.SaveChangesAsync();
            // HighNetWorthId is read after SaveChangesAsync, so the key the database generated is
            // the one returned.
            return request.HighNetWorthId;
        });

        /// <summary>
        /// Builds the grid's filter query parameter: the JSON array [field, "startswith", prefix]
        /// is URI-escaped, so Only("taxPayerReferenceNumber", "HL-") gives "filter=" followed by
        /// the escaped form of ["taxPayerReferenceNumber","startswith","HL-"]. The prefix is
        /// inserted as is, inside the quotes.
        /// </summary>
        private static string Only(string field, string prefix) => "filter=" + Uri.EscapeDataString($"[\"{field}\",\"startswith\",\"{prefix}\"]");

        /// <summary>
        /// Takes the reply's "data" array and keeps each row's taxPayerReferenceNumber, in the
        /// order the endpoint returned them; the cast throws if "data" is not an array.
        /// </summary>
        private static async Task<string[]> References(HttpClient client, string path) =>
            ((JArray)JObject.Parse(await client.GetStringAsync(Api + path))["data"]).Select(r => (string)r["taxPayerReferenceNumber"]).ToArray();

        /// <summary>
        /// Posts one approve or disapprove action with a fixed remark, using the property names the
        /// request body carries, HightNetworthId included.
        /// </summary>
        private static async Task<(HttpStatusCode, JObject)> Act(HttpClient client, int id, bool approve) =>
            await Reply(await client.PostAsJsonAsync(Api + "approve-disapprove-hni-request", new { HightNetworthId = id, IsApproved = approve, Remark = "seen" }));

        /// <summary>
        /// Returns the status together with the parsed body, so refusals can be checked as well as
        /// successes; the body must be a JSON object or JObject.Parse throws.
        /// </summary>
        private static async Task<(HttpStatusCode, JObject)> Reply(HttpResponseMessage reply) =>
            (reply.StatusCode, JObject.Parse(await reply.Content.ReadAsStringAsync()));

        [Fact]
        public async Task GetAllHighNetWorthIndividual_gives_the_merchants_register_as_a_grid()
        {
            // HL-1 is active and HL-2 inactive, both for merchant M001.
            await SeedRegister("M001", ("HL-1", true), ("HL-2", false));
            // HL-3 belongs to another merchant and must appear in neither read below.
            await SeedRegister("M999", ("HL-3", true));
            var client = await _program.SignedInClient("hni-register@example.org");

            // Without includeInactive only the active HL-1 comes back.
            Assert.Equal(new[] { "HL-1" }, await References(client, "GetAllHighNetWorthIndividual?" + Only("taxPayerReferenceNumber", "HL-")));
            // includeInactive=true adds the inactive HL-2, and the order checked is HL-1 then
            // HL-2.
            Assert.Equal(new[] { "HL-1", "HL-2" }, await References(client, "GetAllHighNetWorthIndividual?includeInactive=true&" + Only("taxPayerReferenceNumber", "HL-")));
        }

        [Fact]
        public async Task GetTaxPayerList_gives_the_merchants_taxpayers_not_yet_flagged_by_the_grids_filter()
        {
            await SeedTaxpayers("M001", ("TL-1", "Tola A"), ("TL-2", "Tola B"));
            await SeedTaxpayers("M999", ("TL-3", "Tola C"));
            // TL-2 is both an M001 taxpayer and on the register, so it counts as already flagged;
            // TL-3 belongs to M999.
            await SeedRegister("M001", ("TL-2", true));
            var client = await _program.SignedInClient("hni-taxpayers@example.org");

            // Of the three seeded taxpayers only TL-1 is left: TL-2 is on the register and TL-3 is
            // another merchant's.
            Assert.Equal(new[] { "TL-1" }, await References(client, "GetTaxPayerList?" + Only("taxPayerReferenceNumber", "TL-")));
        }

        [Fact]
        public async Task Create_saves_each_proposal_pending_with_the_modules_approval_counts()
        {
            var client = await _program.SignedInClient("hni-maker@example.org", "Maker");
            // Same address as the signed-in client; the user id returned here is what CreatedBy is
            // compared with.
            var makerId = await _program.AddUser("hni-maker@example.org");
            await InDb(async db =>
            {
                var module = new AppModule { Code = "HNI" };
                db.Module.Add(module);
                await db.SaveChangesAsync();
                // The module coded HNI needs 2 checkers and 1 authorizer, the counts every created
                // row must copy; the entry returned by Add only serves as the lambda's result.
                return db.ModuleApprovalConfig.Add(new ModuleApprovalConfig { ModuleId = module.ModuleId, NoOfCheckersRequired = 2, NoOfAuthorizersRequired = 1 });
            });

            var (status, reply) = await Reply(await client.PostAsJsonAsync(Api + "create-highNetWorth-Individuals", new[]
            {
                // PostgreSQL refuses the NUL in this first name, and that item alone is not saved.
                new { TaxPayerReferenceNumber = "CR-0", MinimumIncome = 5000000m, TaxPayerUtin = "U-CR-0", TaxPayerName = "Nul\0led" },
                new { TaxPayerReferenceNumber = "CR-1", MinimumIncome = 6000000m, TaxPayerUtin = "U-CR-1", TaxPayerName = "Chidi" },
                new { TaxPayerReferenceNumber = "CR-2", MinimumIncome = 8000000m, TaxPayerUtin = "U-CR-2", TaxPayerName = "Bisi" }
            }));
            // The reply is OK although one of the three items was not saved.
            Assert.Equal(HttpStatusCode.OK, status);
            // The message carries both counts: 2 saved out of 3 sent.
            Assert.Equal("2 records processed successfully out of 3 records sent", (string)reply["message"]);
            var rows = await InDb(db => db.HighNetworthRequest.Where(r => r.TaxPayerReferenceNumber.StartsWith("CR-")).OrderBy(r => r.TaxPayerReferenceNumber).ToListAsync());
            // Ordered by reference, so CR-1 then CR-2; CR-0 is absent.
            Assert.Equal(new[] { 6000000m, 8000000m }, rows.Select(r => r.MinimumIncome));
            // Every saved row has the maker's user id as creator, merchant M001, 2 checkers and 1
            // authorizer from the module setting, IsApproved still null and IsValid true.
            Assert.All(rows, r => Assert.Equal((makerId, "M001", 2, 1, (bool?)null, true), (r.CreatedBy, r.MerchantCode, r.NoOfCheckersRequired, r.NoOfAuthorizersRequired, r.IsApproved, r.IsValid)));
        }

        [Fact]
        public async Task A_maker_has_their_own_proposals_to_act_on()
        {
            var client = await _program.SignedInClient("hni-ada@example.org", "Maker");
            var ada = await _program.AddUser("hni-ada@example.org");
            await AddRequest("AL-A1", ada);
            // A proposal by a second maker, placed between the signed-in maker's two.
            await AddRequest("AL-B1", await _program.AddUser("hni-bola@example.org", "Maker"));
            await AddRequest("AL-A2", ada);

            var rows = (JArray)JObject.Parse(await client.GetStringAsync(Api + "GetAllHighNetWorthIndividualForApproval?" + Only("taxPayerReferenceNumber", "AL-")))["data"];
            // Only the signed-in maker's two proposals come back; the other maker's AL-B1 is left
            // out.
            Assert.Equal(new[] { "AL-A1", "AL-A2" }, rows.Select(r => (string)r["taxPayerReferenceNumber"]));
            // The grid shows the creator as a display name, while the stored CreatedBy is the user
            // id that AddUser returned.
            Assert.All(rows, r => Assert.Equal("hni-ada Tester", (string)r["createdBy"]));
        }

        [Fact]
        public async Task A_request_is_checked_then_authorised_into_TaxSmarts_register()
        {
            // The expected name on the final register is this seeded taxpayer name, not the "Payer
            // AP-1" that AddRequest stores.
            await SeedTaxpayers("M001", ("AP-1", "Amaka"));
            var maker = await _program.AddUser("hni-ap-maker@example.org", "Maker");
            // Default counts: one checker and one authorizer are needed before the request is
            // final.
            var id = await AddRequest("AP-1", maker);
            var checker = await _program.SignedInClient("hni-ap-checker@example.org", "Checker");
            var authorizer = await _program.SignedInClient("hni-ap-authorizer@example.org", "Authorizer");

            var (status, reply) = await Act(checker, id, true);
            // The checker's reply text is in "message".
            Assert.Equal((HttpStatusCode.OK, "Successfully Approved"), (status, (string)reply["message"]));
            (status, reply) = await Act(authorizer, id, true);
            // The authorizer's final reply puts its text in "data", not "message".
            Assert.Equal((HttpStatusCode.OK, "Approved was successfully performed"), (status, (string)reply["data"]));

            var (_, request) = await Reply(await authorizer.GetAsync(Api + $"get-hni-by-id-for-approval?id={id}"));
            Assert.Equal(new[] { "hni-ap-authorizer Tester/Authorizer", "hni-ap-checker Tester/Checker" },
                request["data"]["highNetworthApprovalDetails"].Select(d => $"{d["userId"]}/{d["roleName"]}").Order());
            var register = (JArray)JObject.Parse(await authorizer.GetStringAsync(Api + "GetAllHighNetWorthIndividual?" + Only("taxPayerReferenceNumber", "AP-")))["data"];
            // The register entry combines three sources: the name from the seeded taxpayer, the
            // income of 7000000 from the request, and the maker's display name as creator.
            Assert.Equal(("Amaka", 7000000m, "hni-ap-maker Tester"), ((string)register.Single()["taxPayerName"], (decimal)register.Single()["minimumIncome"], (string)register.Single()["createBy"]));
        }

        [Fact]
        public async Task Reset_unflags_the_register_at_TaxSmart()
        {
            await SeedRegister("M001", ("RS-1", true));
            var client = await _program.SignedInClient("hni-reset@example.org");

            var (status, reply) = await Reply(await client.PostAsync(Api + "reset-highNetWorth-Individuals", null));
            Assert.Equal((HttpStatusCode.OK, "High net worth has been reset successfully"), (status, (string)reply["message"]));
            // After the reset the RS-1 entry seeded above is gone from the grid.
            Assert.Empty(await References(client, "GetAllHighNetWorthIndividual?" + Only("taxPayerReferenceNumber", "RS-")));
        }

        [Fact]
        public async Task Resetting_an_empty_register_gives_TaxSmarts_refusal()
        {
            var client = await _program.SignedInClient("hni-reset-twice@example.org");
            // The result of this first reset is ignored. It empties whatever earlier tests left on
            // the register, so the next reset always finds an empty one.
            await client.PostAsync(Api + "reset-highNetWorth-Individuals", null);

            var (status, reply) = await Reply(await client.PostAsync(Api + "reset-highNetWorth-Individuals", null));
            // The remote refusal comes back as BadRequest, with its text after the prefix "Remote
            // Server: ".
            Assert.Equal((HttpStatusCode.BadRequest, "Remote Server: There is no high net worth payer to reset"), (status, (string)reply["message"]));
        }

        [Fact]
        public async Task A_final_approval_TaxSmart_refuses_leaves_the_request_pending()
        {
            // With checkers set to 0 the authorizer can act first. RF-UNKNOWN is never seeded as a
            // taxpayer, so the final step reaches the remote service with a reference it does not
            // know.
            var id = await AddRequest("RF-UNKNOWN", await _program.AddUser("hni-rf-maker@example.org", "Maker"), checkers: 0);
            var authorizer = await _program.SignedInClient("hni-rf-authorizer@example.org", "Authorizer");

            var (status, reply) = await Act(authorizer, id, true);
            Assert.Equal((HttpStatusCode.BadRequest, "An error occured from remote server: Taxpayer not found"), (status, (string)reply["message"]));
            var row = await InDb(db => db.HighNetworthRequest.AsNoTracking().SingleAsync(r => r.HighNetWorthId == id));
            // A refused final approval leaves IsApproved null and CountOfAuthorized at 0.
            Assert.Equal(((bool?)null, 0), (row.IsApproved, row.CountOfAuthorized));
            // No approval detail is kept for the refused action either.
            Assert.False(await InDb(db => db.HighNetworthApprovalDetails.AnyAsync(d => d.HighNetWorthId == id)));
        }

        [Fact]
        public async Task Authorizers_see_a_request_only_once_every_checker_has_acted()
        {
            var maker = await _program.AddUser("hni-seq-maker@example.org", "Maker");
            // Needs 2 checks and has 1, so it is still at the checking stage.
            await AddRequest("SQ-HALF", maker, checkers: 2, countOfChecked: 1);
            // Needs 2 checks and has both, so it has moved on to authorisation.
            await AddRequest("SQ-DONE", maker, checkers: 2, countOfChecked: 2);
            var checker = await _program.SignedInClient("hni-seq-checker@example.org", "Checker");
            var authorizer = await _program.SignedInClient("hni-seq-authorizer@example.org", "Authorizer");

            // The checker sees only the half-checked request.
            Assert.Equal(new[] { "SQ-HALF" }, await References(checker, "GetAllHighNetWorthIndividualForApproval?" + Only("taxPayerReferenceNumber", "SQ-")));
            // The authorizer sees only the request whose checks are complete.
            Assert.Equal(new[] { "SQ-DONE" }, await References(authorizer, "GetAllHighNetWorthIndividualForApproval?" + Only("taxPayerReferenceNumber", "SQ-")));
        }

        [Fact]
        public async Task One_checkers_disapproval_closes_the_request_for_the_other_checkers()
        {
            var id = await AddRequest("DS-1", await _program.AddUser("hni-ds-maker@example.org", "Maker"), checkers: 2);
            var first = await _program.SignedInClient("hni-ds-checker1@example.org", "Checker");
            var second = await _program.SignedInClient("hni-ds-checker2@example.org", "Checker");

            var (status, reply) = await Act(first, id, false);
            // A disapproval reports its text in "data".
            Assert.Equal((HttpStatusCode.OK, "Successfully disapproved"), (status, (string)reply["data"]));
            // After one checker disapproves, the request drops out of the other checker's list.
            Assert.Empty(await References(second, "GetAllHighNetWorthIndividualForApproval?" + Only("taxPayerReferenceNumber", "DS-")));
            (status, _) = await Act(second, id, true);
            // The second checker's approval is refused with Conflict, and CountOfChecked stays 0,
            // so the disapproval did not count as a check.
            Assert.Equal((HttpStatusCode.Conflict, 0), (status, (await InDb(db => db.HighNetworthRequest.AsNoTracking().SingleAsync(r => r.HighNetWorthId == id))).CountOfChecked));
        }

        [Fact]
        public async Task A_checker_cannot_act_twice_on_a_request()
        {
            var id = await AddRequest("TW-1", await _program.AddUser("hni-tw-maker@example.org", "Maker"), checkers: 2);
            var checker = await _program.SignedInClient("hni-tw-checker@example.org", "Checker");
            // This first approval raises CountOfChecked to 1; with 2 checks required the request
            // stays open to checkers.
            await Act(checker, id, true);

            var (status, reply) = await Act(checker, id, true);
            Assert.Equal((HttpStatusCode.Conflict, "You have approved/disapproved this request previously"), (status, (string)reply["message"]));
            // The refused second action leaves the count at 1.
            Assert.Equal(1, (await InDb(db => db.HighNetworthRequest.AsNoTracking().SingleAsync(r => r.HighNetWorthId == id))).CountOfChecked);
        }
    }
}
