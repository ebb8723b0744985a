/*
 * xUnit tests that drive the api/AgencyRevenue endpoints over HTTP as signed-in users and check
 * both the JSON replies and the rows in ApplicationDbContext. Each test gets a client from the
 * shared ProgramFixture and sends requests through Call, which folds the HTTP status into the
 * parsed reply under "http". It then reads request ids back by code through InDb. Setup has to run
 * before an agency or revenue is created, because creation is refused when the module has no
 * approval config. The database and the mail list outlive each test, so every test uses its own
 * codes and sign-in email, and mail is counted before and after rather than absolutely.
 */
using System.Net.Http.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, which matters here
    /// because they share one program and database through the fixture.
    /// </summary>
    [Collection("Program")]
    public class AgencyRevenueTests
    {
        private const string Api = "api/AgencyRevenue/";
        /// <summary>
        /// These are the Mode values sent in a request. With Generate, the approved agency ends up
        /// with a code other than the one sent (AR-GEN is replaced). With Given, the sent code is
        /// kept, so approving revenue AR-TR reports "Generated code: AR-TR".
        /// </summary>
        private const string Generate = "GenerateCodeOnInternalSystem", Given = "GenerateCodeOnExternalSystem";
        private readonly ProgramFixture _program;

        public AgencyRevenueTests(ProgramFixture program)
        {
            _program = program;
        }

        private Task<T> InDb<T>(Func<ApplicationDbContext, Task<T>> work) => _program.In(work);

        /// <summary>
        /// The module with this code (AGC agencies, RVC revenues) and its approval setup.
        /// </summary>
        private Task<int> Setup(string code) => InDb(async db =>
        {
            // Finds or adds the module for the code; since many tests call this, a later call
            // reuses the module an earlier one added.
            var module = await db.Module.FirstOrDefaultAsync(m => m.Code == code);
            if (module == null) db.Module.Add(module = new AppModule { Code = code });
            // Saved before the config lookup, so that the lookup and the new config use the
            // module's ModuleId as stored.
            await db.SaveChangesAsync();
            // The config (1 checker, 2 authorizers) is added only when the module has none;
            // without it create-agency is refused with 400, as
            // Agency_without_module_approval_setup_is_refused shows.
            if (!await db.ModuleApprovalConfig.AnyAsync(c => c.ModuleId == module.ModuleId))
                db.ModuleApprovalConfig.Add(new ModuleApprovalConfig { ModuleId = module.ModuleId, NoOfCheckersRequired = 1, NoOfAuthorizersRequired = 2 });
            return module.ModuleId;
        });

        private static async Task<JObject> Call(HttpClient client, string path, object body = null, bool get = false)
        {
            var reply = get ? await client.GetAsync(Api + path) : await client.PostAsJsonAsync(Api + path, body);
            // The reply body is parsed whatever the status, so error replies must be JSON objects
            // too, or JObject.Parse throws.
            var json = JObject.Parse(await reply.Content.ReadAsStringAsync());
            // The status code is added to the parsed body under "http", so a test can assert
            // status and message together, e.g. (409, "The agency already been approved").
            json["http"] = (int)reply.StatusCode;
            return json;
        }

        /// <summary>
        /// Each named document gets the content "content of " + name, which
        /// Supporting_document_is_read_then_deleted_for_good reads back as "content of Deed"; with
        /// no names, the document list is empty.
        /// </summary>
        private static object Agency(string code, string mode = Given, params string[] documents) => new
        {
            Mode = mode, AgencyName = "Agency " + code, ShortName = code, AgencyCode = code, IsExternalParty = false,
            AgencySupportingDocuments = documents.Select(d => new { Name = d, Document = "content of " + d, Type = "pdf" }).ToArray()
        };

        /// <summary>
        /// The code may be null, as in the Generate test, where it is only known after approval.
        /// </summary>
        private static object Revenue(string code, string agencyCode, string mode = Given) =>
            new { Mode = mode, AgencyName = "Agency " + agencyCode, AgencyCode = agencyCode, RevenueCode = code, RevenueName = "Revenue " + code };

        /// <summary>
        /// SingleAsync throws when no row or more than one row has the code, so each code is
        /// created once in the shared database; the AR-DUP test, which creates its code twice,
        /// filters on IsApproved instead.
        /// </summary>
        private Task<long> AgencyId(string code) => InDb(db => db.AgencyRequest.Where(a => a.AgencyCode == code).Select(a => a.Id).SingleAsync());
        private Task<long> RevenueId(string code) => InDb(db => db.RevenueRequest.Where(r => r.RevenueCode == code).Select(r => r.Id).SingleAsync());

        /// <summary>
        /// Creates an agency and has the split-payment service create it; returns its request id.
        /// </summary>
        private async Task<long> ApprovedAgency(HttpClient client, string code)
        {
            // Setup comes first, since without the AGC approval config creation is refused and the
            // id lookup after it would find no row.
            await Setup("AGC");
            await Call(client, "create-agency", Agency(code));
            var id = await AgencyId(code);
            Assert.Equal("The agency was approved successfully", (string)(await Call(client, $"approve?approvalType=Agency&id={id}&isApproved=true"))["message"]);
            return id;
        }

        private async Task<List<string>> MailSubjects()
        {
            // The mail list comes from the outside-services host, not the program, so a separate
            // client is built on OutsideServices:Url.
            using var service = new HttpClient { BaseAddress = new Uri(_program.Settings["OutsideServices:Url"]) };
            return JArray.Parse(await service.GetStringAsync("/api/Mail/messages?to=superadmin@revenuecompanion.local")).Select(m => (string)m["subject"]).ToList();
        }

        /// <summary>
        /// Builds a filter parameter from a JSON triple. Only("agencyCode", "AR-LIFE") gives
        /// &amp;filter=%5B%22agencyCode%22%2C%22%3D%22%2C%22AR-LIFE%22%5D, since EscapeDataString
        /// encodes the brackets, quotes, commas and equals sign.
        /// </summary>
        private static string Only(string field, string value) => "&filter=" + Uri.EscapeDataString($"[\"{field}\",\"=\",\"{value}\"]");

        [Fact]
        public async Task Pending_agency_is_created_edited_listed_deleted_and_restored()
        {
            await Setup("AGC");
            var client = await _program.SignedInClient("ar-agency@example.org");
            // Mails from earlier tests stay in the list, so the count is taken first, and creation
            // must raise it by exactly one.
            var mails = (await MailSubjects()).Count(s => s == "Agency Approval");

            Assert.Equal("Agency was created succssfully", (string)(await Call(client, "create-agency", Agency("AR-LIFE", Given, "Charter")))["message"]);
            Assert.Equal(mails + 1, (await MailSubjects()).Count(s => s == "Agency Approval"));
            var id = await AgencyId("AR-LIFE");
            // Gazette is sent with DocumentId 0. The listing below expects both Charter and
            // Gazette, so an update adds to the documents rather than replacing them.
            var update = new { AgencyId = id, Mode = Given, AgencyName = "Renamed agency", ShortName = "RA", AgencyCode = "AR-LIFE",
                AgencySupportingDocumentUpdate = new[] { new { DocumentId = 0L, AgencyId = id, Name = "Gazette", Document = "gazette", Type = "pdf" } } };
            Assert.Equal("Agency was updated successfully", (string)(await Call(client, "update-agency", update))["message"]);

            var agency = (await Call(client, $"get-agency-by-id?agencyId={id}", get: true))["data"];
            Assert.Equal(("Renamed agency", "M001", Given), ((string)agency["agencyName"], (string)agency["merchantCode"], (string)agency["mode"]));
            Assert.Equal(new[] { "Charter", "Gazette" }, agency["agencySupportingDocuments"].Select(d => (string)d["name"]).Order());
            // The agency reply leaves each document's content null; the content comes only from
            // get-document-by-id.
            Assert.All(agency["agencySupportingDocuments"], d => Assert.Equal(JTokenType.Null, d["document"].Type));
            // Only narrows the pending list to this agency, so Single holds even when other tests'
            // pending agencies are present.
            var pending = (await Call(client, "get-all-agency-request?status=Pending" + Only("agencyCode", "AR-LIFE"), get: true))["data"];
            Assert.Equal("ar-agency Tester", (string)pending.Single()["createdBy"]);

            // Deletion is soft: the row stays with IsDeleted true, and restore sets it back to
            // false.
            Assert.Equal("Agency was deleted successfully", (string)(await Call(client, $"delete-agency?agencyId={id}"))["message"]);
            Assert.True(await InDb(db => db.AgencyRequest.Where(a => a.Id == id).Select(a => a.IsDeleted.Value).SingleAsync()));
            Assert.True((bool)(await Call(client, $"restore-agency?agencyId={id}"))["succeeded"]);
            Assert.False(await InDb(db => db.AgencyRequest.Where(a => a.Id == id).Select(a => a.IsDeleted.Value).SingleAsync()));
        }

        [Fact]
        public async Task Pending_revenue_is_created_with_IPSA_edited_listed_deleted_and_restored()
        {
            await Setup("RVC");
            var client = await _program.SignedInClient("ar-revenue@example.org");
            var ipsa = new { InterswitchRevenueCode = "ISW-1", InterswitchRevenueName = "Tolls", EconomicCode = "1201", IPSAAgencyCode = "IP-9", IPSARevenueName = "Road tolls" };

            var created = await Call(client, "create-revenue", new { Mode = Given, AgencyName = "Works", AgencyCode = "AR-W", RevenueCode = "AR-R1", RevenueName = "Tolls", IPSA = ipsa });
            Assert.Equal("Revenue was created successfully", (string)created["message"]);
            var id = await RevenueId("AR-R1");
            // The with-expression copies the anonymous IPSA object with only EconomicCode changed,
            // so the update differs from creation in revenue name and economic code.
            var update = new { RevenueId = id, Mode = Given, AgencyName = "Works", AgencyCode = "AR-W", RevenueCode = "AR-R1", RevenueName = "Road tolls", IPSA = ipsa with { EconomicCode = "1202" } };
            Assert.Equal("Revenue was updated successfully", (string)(await Call(client, "update-revenue", update))["message"]);

            var revenue = (await Call(client, $"get-revenue-by-id?id={id}", get: true))["data"];
            // Single on ipsaRequest also checks that the update changed the one IPSA entry instead
            // of adding a second.
            Assert.Equal(("Road tolls", "1202", "ISW-1"), ((string)revenue["revenueName"], (string)revenue["ipsaRequest"].Single()["economicCode"], (string)revenue["ipsaRequest"].Single()["interswitchRevenueCode"]));
            var pending = (await Call(client, "get-all-revenue-request?status=Pending" + Only("revenueCode", "AR-R1"), get: true))["data"];
            Assert.Equal(("ar-revenue Tester", "AR-W"), ((string)pending.Single()["createdBy"], (string)pending.Single()["agencyCode"]));

            Assert.Equal("Revenue was deleted successfully", (string)(await Call(client, $"delete-revenue?id={id}"))["message"]);
            Assert.Equal("Revenue was restored successfully", (string)(await Call(client, $"restore-revenue?id={id}"))["message"]);
            Assert.False(await InDb(db => db.RevenueRequest.Where(r => r.Id == id).Select(r => r.IsDeleted.Value).SingleAsync()));
        }

        [Fact]
        public async Task Approval_creates_agency_and_revenue_at_the_split_payment_service_with_generated_codes()
        {
            await Setup("AGC");
            await Setup("RVC");
            var client = await _program.SignedInClient("ar-approver@example.org");
            await Call(client, "create-agency", Agency("AR-GEN", Generate));
            var agencyId = await AgencyId("AR-GEN");

            Assert.Equal("The agency was approved successfully", (string)(await Call(client, $"approve?approvalType=Agency&id={agencyId}&isApproved=true"))["message"]);
            var agency = await InDb(db => db.AgencyRequest.AsNoTracking().SingleAsync(a => a.Id == agencyId));
            Assert.True(agency.IsApproved);
            // In Generate mode approval replaces the sent code, so AR-GEN must no longer be the
            // agency's code.
            Assert.NotEqual("AR-GEN", agency.AgencyCode);
            // A second approval of an approved agency is a 409 conflict, and an approved agency
            // can no longer be deleted.
            var again = await Call(client, $"approve?approvalType=Agency&id={agencyId}&isApproved=true");
            Assert.Equal((409, "The agency already been approved"), ((int)again["http"], (string)again["message"]));
            Assert.Equal("The agency was has been approved and cannot be deleted, contact admin to delete", (string)(await Call(client, $"delete-agency?agencyId={agencyId}"))["message"]);

            // The revenue is created without a code under the agency's new code, so its id is
            // found by agency code; its own code exists only after approval.
            await Call(client, "create-revenue", Revenue(null, agency.AgencyCode, Generate));
            var revenueId = await InDb(db => db.RevenueRequest.Where(r => r.AgencyCode == agency.AgencyCode).Select(r => r.Id).SingleAsync());
            var approved = (string)(await Call(client, $"approve?approvalType=Revenue&id={revenueId}&isApproved=true"))["message"];
            var code = await InDb(db => db.RevenueRequest.Where(r => r.Id == revenueId).Select(r => r.RevenueCode).SingleAsync());
            Assert.NotEmpty(code);
            // The approval message ends with the code the program stored, which is read back just
            // above.
            Assert.Equal("Revenue approved successfully. Generated code: " + code, approved);
        }

        [Fact]
        public async Task Transfer_puts_an_approved_revenue_back_to_pending_and_approval_moves_it()
        {
            await Setup("RVC");
            var client = await _program.SignedInClient("ar-transfer@example.org");
            // ApprovedAgency runs Setup("AGC") itself; this test sets up RVC only for the revenue.
            await ApprovedAgency(client, "AR-TA");
            await ApprovedAgency(client, "AR-TB");
            await Call(client, "create-revenue", Revenue("AR-TR", "AR-TA"));
            var id = await RevenueId("AR-TR");
            Assert.Equal("Revenue approved successfully. Generated code: AR-TR", (string)(await Call(client, $"approve?approvalType=Revenue&id={id}&isApproved=true"))["message"]);

            // A create-revenue body that carries an existing RevenueCode and a destination agency
            // is taken as a transfer of that revenue.
            var transfer = new { RevenueCode = "AR-TR", DestinationAgencyCode = "AR-TB", DestinationAgencyName = "Agency AR-TB" };
            Assert.Equal("Revenue transfer request was successful", (string)(await Call(client, "create-revenue", transfer))["message"]);
            // The transfer sets IsApproved back to null, making the approved revenue pending
            // again; only the next approval moves it to AR-TB.
            Assert.Null(await InDb(db => db.RevenueRequest.Where(r => r.Id == id).Select(r => r.IsApproved).SingleAsync()));
            await Call(client, $"approve?approvalType=Revenue&id={id}&isApproved=true");
            var revenue = await InDb(db => db.RevenueRequest.AsNoTracking().SingleAsync(r => r.Id == id));
            Assert.Equal((true, "AR-TB", "Agency AR-TB"), (revenue.IsApproved, revenue.AgencyCode, revenue.AgencyName));
        }

        [Fact]
        public async Task Supporting_document_is_read_then_deleted_for_good()
        {
            await Setup("AGC");
            var client = await _program.SignedInClient("ar-documents@example.org");
            await Call(client, "create-agency", Agency("AR-DOC", Given, "Deed"));
            var agencyId = await AgencyId("AR-DOC");
            var id = await InDb(db => db.AgencySupportingDocument.Where(d => d.AgencyRequestId == agencyId).Select(d => d.Id).SingleAsync());

            // get-document-by-id is sent here as a POST with no body; unlike the agency reply, its
            // reply carries the content.
            Assert.Equal("content of Deed", (string)(await Call(client, $"get-document-by-id?id={id}"))["data"]["document"]);
            Assert.Equal("The document has been deleted", (string)(await Call(client, $"delete-document?id={id}"))["message"]);
            // Unlike agency deletion, this one is permanent: the same id now gives a 404.
            var gone = await Call(client, $"get-document-by-id?id={id}");
            Assert.Equal((404, "Document not found"), ((int)gone["http"], (string)gone["message"]));
        }

        [Fact]
        public async Task Agency_without_module_approval_setup_is_refused()
        {
            var moduleId = await Setup("AGC");
            // ExecuteDeleteAsync removes the config in the database straight away, without
            // SaveChanges.
            await InDb(db => db.ModuleApprovalConfig.Where(c => c.ModuleId == moduleId).ExecuteDeleteAsync());
            var client = await _program.SignedInClient("ar-nosetup@example.org");

            var reply = await Call(client, "create-agency", Agency("AR-NOSETUP"));
            Assert.Equal((400, "Kindly complete module setup for the agency registration"), ((int)reply["http"], (string)reply["message"]));
            Assert.False(await InDb(db => db.AgencyRequest.AnyAsync(a => a.AgencyCode == "AR-NOSETUP")));
            // Puts the config back for the tests that follow, which share this database.
            await Setup("AGC");
        }

        [Fact]
        public async Task Refusal_by_the_split_payment_service_leaves_the_agency_pending_and_disapproval_is_final()
        {
            var client = await _program.SignedInClient("ar-refused@example.org");
            // The first AR-DUP is approved, so the split-payment service already holds that code
            // when the second request is approved.
            await ApprovedAgency(client, "AR-DUP");
            await Call(client, "create-agency", Agency("AR-DUP"));
            // Two requests now carry AR-DUP, so the pending one is picked by IsApproved null
            // rather than through AgencyId, whose SingleAsync would throw.
            var id = await InDb(db => db.AgencyRequest.Where(a => a.AgencyCode == "AR-DUP" && a.IsApproved == null).Select(a => a.Id).SingleAsync());

            var refused = await Call(client, $"approve?approvalType=Agency&id={id}&isApproved=true");
            Assert.Equal((400, "Agency AR-DUP already exists"), ((int)refused["http"], (string)refused["message"]));
            // A refusal by the service leaves the request pending, so it can still be disapproved.
            Assert.Null(await InDb(db => db.AgencyRequest.Where(a => a.Id == id).Select(a => a.IsApproved).SingleAsync()));
            Assert.Equal("The agency was disapproved successfully", (string)(await Call(client, $"approve?approvalType=Agency&id={id}&isApproved=false"))["message"]);
            // Disapproval is final: approving afterwards is a 409, as with a second approval.
            var again = await Call(client, $"approve?approvalType=Agency&id={id}&isApproved=true");
            Assert.Equal((409, "The agency already been disapproved"), ((int)again["http"], (string)again["message"]));
        }

        [Fact]
        public async Task Transfer_of_an_unknown_revenue_is_not_found()
        {
            var client = await _program.SignedInClient("ar-unknown@example.org");

            // A transfer for a code that no revenue request has gives 404 with its own message.
            var reply = await Call(client, "create-revenue", new { RevenueCode = "AR-NOSUCH", DestinationAgencyCode = "AR-TB" });
            Assert.Equal((404, "The revenue you are trying to transfer does not exist"), ((int)reply["http"], (string)reply["message"]));
        }
    }
}
