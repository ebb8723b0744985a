/*
 * Exercises the payment normalisation API end to end, mostly over HTTP through a signed-in client
 * and, in three tests, by sending commands and queries straight through _program.Send. Each test
 * first seeds the stores it needs through In and Put, which open a context of the given kind, run
 * the work and save. It then calls an endpoint and reads the stored rows back to see what changed.
 * Every test uses its own payment and assessment references, and list checks filter by prefix, so
 * rows left by other tests on the shared fixture do not upset the results. add-new reads its
 * approval counts from the PNM module setting, so Configure has to run before it.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RevenueCompanion.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Application.Features.CreditNote.Commands;
using RevenueCompanionSuite.Application.Features.CreditNote.Queries;
using RevenueCompanionSuite.Domain.Entities.Assessment;
using RevenueCompanionSuite.Domain.Entities.PaymentNormalisation;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Domain.ExternalEntities;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    /// <summary>
    /// The "Program" collection makes xUnit hand one shared ProgramFixture to every test here and
    /// not run them in parallel with each other, so rows added by one test stay in the databases
    /// for the next.
    /// </summary>
    [Collection("Program")]
    public class PaymentNormalizationTests
    {
        /// <summary>
        /// Get and Post append their path to this prefix, so "add-new" is sent to
        /// api/v1/PaymentNormalization/add-new.
        /// </summary>
        private const string Api = "api/v1/PaymentNormalization/";
        private readonly ProgramFixture _program;

        public PaymentNormalizationTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Works on one of the program's databases (the application's or a host's) and saves.
        /// </summary>
        private Task<T> In<TContext, T>(Func<TContext, Task<T>> work) => _program.In(work);

        /// <summary>
        /// Wraps a synchronous change in In, returning a dummy 0 so the generic In can be reused.
        /// In's save stores whatever the action added, or changed on an entity it loaded, such as
        /// setting UsedByPlatform on a row fetched with Single.
        /// </summary>
        private Task Put<TContext>(Action<TContext> put) => In<TContext, int>(db => { put(db); return Task.FromResult(0); });

        /// <summary>
        /// Gives the normalisation module (code PNM in the settings) one checker and one authorizer, or
        /// no approval setting.
        /// </summary>
        private Task Configure(bool configured = true) => In<ApplicationDbContext, int>(async db =>
        {
            // Finds the module by code or adds it. The save before going on means a newly added
            // module is stored before its ModuleId is used for the config rows below.
            var module = await db.Module.FirstOrDefaultAsync(m => m.Code == "PNM") ?? db.Module.Add(new AppModule { Code = "PNM" }).Entity;
            await db.SaveChangesAsync();
            // Every existing setting of the module is removed first. Repeated calls therefore
            // leave at most one setting, and Configure(false) leaves none. The removal and the add
            // are both saved by In afterwards.
            db.ModuleApprovalConfig.RemoveRange(db.ModuleApprovalConfig.Where(c => c.ModuleId == module.ModuleId));
            if (configured)
                db.ModuleApprovalConfig.Add(new ModuleApprovalConfig { ModuleId = module.ModuleId, NoOfCheckersRequired = 1, NoOfAuthorizersRequired = 1 });
            return 0;
        });

        /// <summary>
        /// A payment of 1000 (in reconciliation and ICMA's collection reports, paid by payerUtin
        /// yesterday) and a CMBS assessment of this year for assessedUtin, both for revenue R-PN.
        /// </summary>
        private async Task PutPaymentAndAssessment(string reference, string assessment, string payerUtin = "UT-1", string assessedUtin = "UT-1", string revenueCode = "R-PN")
        {
            // The same payment reference goes into two stores, the reconciliation collection and
            // the ICMA collection reports, each through its own context. The lookups that match a
            // payment to an assessment then find it in both.
            await Put<IReconcileContext>(db => db.Collection.Add(new Collection
            {
                PaymentRefNumber = reference, PayerId = payerUtin, Payername = "Ada Obi", RevenueCode = "R-PN", RevenueName = "Rates",
                Amount = 1000, PaymentDate = DateTime.Now.AddDays(-1)
            }));
            // Balance and PaymentBalance start at the full 1000. Once a 400 request is approved
            // against this payment, Balance reads 600.
            await Put<IcmaCollectionContext>(db => db.CollectionReports.Add(new CollectionReport
            {
                PaymentRefNumber = reference, PayerUtin = payerUtin, PayerName = "Ada Obi", PayerAddress = "1 Marina", RevenueCode = "R-PN",
                RevenueName = "Rates", Amount = 1000, Balance = 1000, PaymentBalance = 1000, PaymentDate = DateTime.Now.AddDays(-1),
                BankCode = "B01", BankName = "First Bank", BranchCode = "BR1", BranchName = "Marina", ChannelCode = "BANK"
            }));
            // The assessment is for this tax year, created ten days ago and not reversed. Only its
            // revenue code and UTIN vary, while the payment always keeps R-PN, so changing either
            // one produces the mismatch refusals.
            await Put<AssessmentsContext>(db => db.Assessment.Add(new Assessment
            {
                AssessmentRefNo = assessment, AgentUtin = assessedUtin, PayerName = "Ada Obi", Platformcode = "CMBS", RevenueCode = revenueCode,
                RevenueName = "Rates", AgencyCode = "AG1", AgencyName = "Lands", TaxYear = DateTime.Now.Year.ToString(),
                DateCreated = DateTime.Now.AddDays(-10), IsReversed = false
            }));
        }

        /// <summary>
        /// A request of 400 out of a 1000 payment, raised by this requester, as add-new leaves it.
        /// </summary>
        private async Task<int> AddRequest(string reference, string assessment, string requester, Action<NormalizationRequest> set = null)
        {
            // Balance is ActualAmount minus AmountUsed, 1000 - 400 = 600. Status 1, one checker,
            // one authorizer and merchant M001 match what the add-new test finds stored. CreatedBy
            // is the id AddUser gives for the requester.
            var request = new NormalizationRequest
            {
                PaymentReferenceNumber = reference, AssessmentReferenceNumber = assessment, ActualAmount = 1000, AmountUsed = 400, Balance = 600,
                MerchantCode = "M001", StatusId = 1, NoOfCheckersRequired = 1, NoOfAuthorizersRequired = 1, CreditNoteRequestTypeId = 1,
                CreatedBy = await _program.AddUser(requester, "Initiator"), RequestedByName = requester, DateRequested = DateTime.Now, CreatedOn = DateTime.Now
            };
            // set runs after the defaults are filled in, so a test can override the status, the
            // amounts or the approval flag before the row is stored.
            set?.Invoke(request);
            await Put<ApplicationDbContext>(db => db.NormalizationRequest.Add(request));
            // The id is read after Put has saved the row.
            return request.NormalizationRequestId;
        }

        /// <summary>
        /// AsNoTracking with the ApprovalDetail include gives a fresh read of the request and its
        /// approval steps as the API left them. SingleAsync throws if the id has no row.
        /// </summary>
        private Task<NormalizationRequest> Request(int id) =>
            In<ApplicationDbContext, NormalizationRequest>(db => db.NormalizationRequest.AsNoTracking().Include(r => r.ApprovalDetail).SingleAsync(r => r.NormalizationRequestId == id));

        /// <summary>
        /// The body is parsed as a JSON object whatever the status code, so a reply without a JSON
        /// object body throws here.
        /// </summary>
        private static async Task<(HttpStatusCode, JObject)> Reply(HttpResponseMessage reply) =>
            (reply.StatusCode, JObject.Parse(await reply.Content.ReadAsStringAsync()));

        private static async Task<(HttpStatusCode, JObject)> Get(HttpClient client, string path) => await Reply(await client.GetAsync(Api + path));

        /// <summary>
        /// Only the "message" field is returned and the status code is dropped, so callers check
        /// outcomes by message text.
        /// </summary>
        private static async Task<string> Post(HttpClient client, string path, object body) =>
            (string)JObject.Parse(await (await client.PostAsJsonAsync(Api + path, body)).Content.ReadAsStringAsync())["message"];

        /// <summary>
        /// Expects "data" to be an array and takes one string field from each element.
        /// </summary>
        private static string[] Refs(JObject reply, string field) => ((JArray)reply["data"]).Select(r => (string)r[field]).ToArray();

        [Fact]
        public async Task Lookups_find_the_payment_and_the_assessment_it_may_be_set_against()
        {
            // No request uses this payment yet, so the lookup below reports its whole 1000 as
            // balance.
            await PutPaymentAndAssessment("PN-L1", "AS-L1");
            var client = await _program.SignedInClient("pn-lookup@example.org", "Initiator");

            var (status, payment) = await Get(client, "search-by-paymentref?PaymentRef=PN-L1");
            Assert.Equal((HttpStatusCode.OK, "Record found", 1000d), (status, (string)payment["message"], (double)payment["data"]["balance"]));
            // The assessment lookup takes both references, because it checks the assessment
            // against the payment before returning it.
            var (_, assessment) = await Get(client, "get-assessment?assessmentRef=AS-L1&PaymentRefNo=PN-L1");
            Assert.Equal(("Record Retrieved", "UT-1"), ((string)assessment["message"], (string)assessment["data"]["agentUtin"]));
            var (_, both) = await Get(client, "GetAssessmentCollection?AssessmentRefNo=AS-L1&PaymentRefNo=PN-L1");
            Assert.Equal(("AS-L1", "PN-L1"), ((string)both["data"]["assessment"]["assessmentRefNo"], (string)both["data"]["collection"]["paymentRefNumber"]));
        }

        [Fact]
        public async Task An_assessment_of_another_payer_or_revenue_is_refused_for_the_payment()
        {
            // The first pair differs only in payer (payment UT-1, assessment UT-2) and the second
            // only in revenue (R-PN against R-OTHER), so each refusal below has exactly one cause.
            await PutPaymentAndAssessment("PN-L2", "AS-L2", assessedUtin: "UT-2");
            await PutPaymentAndAssessment("PN-L3", "AS-L3", revenueCode: "R-OTHER");
            var client = await _program.SignedInClient("pn-lookup@example.org", "Initiator");

            var (status, reply) = await Get(client, "get-assessment?assessmentRef=AS-L2&PaymentRefNo=PN-L2");
            Assert.Equal((HttpStatusCode.BadRequest, "This payment belong to a payer other than the owner of assessment."), (status, (string)reply["message"]));
            (_, reply) = await Get(client, "get-assessment?assessmentRef=AS-L3&PaymentRefNo=PN-L3");
            Assert.Equal("The Revenue of Payment cannot be different from Revenue of Assessment.", (string)reply["message"]);
            (_, reply) = await Get(client, "get-assessment?assessmentRef=AS-L2&PaymentRefNo=PN-NONE");
            Assert.Equal("No record found for payment ref number specified", (string)reply["message"]);
        }

        [Fact]
        public async Task A_used_payment_is_refused_while_a_request_on_it_awaits_approval_and_then_shows_its_balance()
        {
            await PutPaymentAndAssessment("PN-U1", "AS-U1");
            // The payment is flagged as used, which makes the search look at the requests raised
            // on it.
            await Put<IReconcileContext>(db => db.Collection.Single(c => c.PaymentRefNumber == "PN-U1").UsedByPlatform = "Yes");
            var id = await AddRequest("PN-U1", "AS-U1", "pn-used@example.org");
            // The second request is rejected (status 5, IsApproved false). The search still
            // succeeds after the first is approved, so this one neither blocks the search nor
            // lowers the balance.
            await AddRequest("PN-U1", "AS-U1", "pn-used@example.org", r => { r.IsApproved = false; r.StatusId = 5; });
            // No role is passed here, unlike the other sign-ins.
            var client = await _program.SignedInClient("pn-used@example.org");

            var (status, reply) = await Get(client, "search-by-paymentref?PaymentRef=PN-U1");
            // The first request still has IsApproved unset, so the search refuses the payment.
            Assert.Equal((HttpStatusCode.BadRequest, "One or more occurence of the payment ref no is awaiting approval, please contact the approving officer"), (status, (string)reply["message"]));
            await Put<ApplicationDbContext>(db => db.NormalizationRequest.Single(r => r.NormalizationRequestId == id).IsApproved = true);
            (status, reply) = await Get(client, "search-by-paymentref?PaymentRef=PN-U1");
            // Once the first request is approved, the balance is 1000 - 400 = 600. The rejected
            // request's 400 is not taken off.
            Assert.Equal((HttpStatusCode.OK, 600d), (status, (double)reply["data"]["balance"]));
        }

        [Fact]
        public async Task AddNew_raises_a_request_and_marks_the_payment_used()
        {
            // add-new fails without the module setting; see the next test.
            await Configure();
            await PutPaymentAndAssessment("PN-A1", "AS-A1");
            var client = await _program.SignedInClient("pn-add@example.org", "Initiator");

            // Sets 250 of the 1000 payment against the assessment, leaving 750.
            var message = await Post(client, "add-new", new { PaymentReferenceNumber = "PN-A1", AssessmentReferenceNumber = "AS-A1", ActualAmount = 1000, AmountUsed = 250, Balance = 750, TransType = "1" });
            Assert.Equal("Added succesfully", message);
            var request = await In<ApplicationDbContext, NormalizationRequest>(db => db.NormalizationRequest.SingleAsync(r => r.PaymentReferenceNumber == "PN-A1"));
            // Both counts of 1 come from Configure's setting, and RequestedById must be the
            // signed-in user's id.
            Assert.Equal((1, 1, 1, 250d, "M001", await _program.AddUser("pn-add@example.org")), (request.StatusId, request.NoOfCheckersRequired, request.NoOfAuthorizersRequired, request.AmountUsed, request.MerchantCode, request.RequestedById));
            // Both payment stores must mark the reference as used, not just one of them.
            Assert.Equal("Yes", await In<IReconcileContext, string>(db => db.Collection.Where(c => c.PaymentRefNumber == "PN-A1").Select(c => c.UsedByPlatform).SingleAsync()));
            Assert.Equal("Yes", await In<IcmaCollectionContext, string>(db => db.CollectionReports.Where(c => c.PaymentRefNumber == "PN-A1").Select(c => c.UsedByPlatform).SingleAsync()));
        }

        [Fact]
        public async Task AddNew_without_an_approval_setting_fails_and_adds_nothing()
        {
            await Configure(false);
            var client = await _program.SignedInClient("pn-nosetting@example.org", "Initiator");

            // Only some fields are posted, since the missing setting makes the call fail anyway.
            var message = await Post(client, "add-new", new { PaymentReferenceNumber = "PN-A2", AssessmentReferenceNumber = "AS-A2", AmountUsed = 10 });
            Assert.Equal("Failed", message);
            // A failed add stores no request.
            Assert.False(await In<ApplicationDbContext, bool>(db => db.NormalizationRequest.AnyAsync(r => r.PaymentReferenceNumber == "PN-A2")));
            // Puts the setting back so later tests on the shared fixture find one.
            await Configure();
        }

        [Fact]
        public async Task ValidateRequest_records_the_check_and_sends_the_request_for_authorisation()
        {
            // The request is left at status 1, the state a validator acts on.
            var id = await AddRequest("PN-V1", "AS-V1", "pn-validate-init@example.org");
            var client = await _program.SignedInClient("pn-validator@example.org", "Validator");

            Assert.Equal("Validated successfully", await Post(client, "ValidateRequest", new { NormalizationRequestId = id, Comment = "Matches" }));
            var request = await Request(id);
            // One check out of the one required moves the status from 1 to 2. The step records the
            // validator's role and comment.
            Assert.Equal((1, 2, "Validator", "Matches"), (request.CountOfChecked, request.StatusId, request.ApprovalDetail.Single().RoleName, request.ApprovalDetail.Single().Comment));
        }

        [Fact]
        public async Task Approve_by_the_last_authorizer_posts_the_request_and_sets_the_payment_against_the_assessment()
        {
            // Payer and assessed UTIN are both UT-P1, and the check below expects the report's
            // PayerUtin to be UT-P1.
            await PutPaymentAndAssessment("PN-P1", "AS-P1", payerUtin: "UT-P1", assessedUtin: "UT-P1");
            // Status 2 is where a validated request stands, as the previous test shows, so this
            // authorizer's approval is the last one needed.
            var id = await AddRequest("PN-P1", "AS-P1", "pn-approve-init@example.org", r => r.StatusId = 2);
            var client = await _program.SignedInClient("pn-approver@example.org", "Authorizer");

            Assert.Equal("Approved successfully", await Post(client, "approve", new { creditRequestId = id, IsApproved = true, Comment = "Fine", PaymentPeriod = "2026-01" }));
            var request = await Request(id);
            // Status 4 with one authorisation and one recorded step.
            Assert.Equal((4, true, 1, 1), (request.StatusId, request.IsApproved, request.CountOfAuthorized, request.ApprovalDetail.Count));
            var report = await In<IcmaCollectionContext, CollectionReport>(db => db.CollectionReports.SingleAsync(c => c.PaymentRefNumber == "PN-P1"));
            // 1000 - 400 leaves a report balance of 600. The platform code CMBS and the UTIN match
            // the assessment's, and the report is flagged as pushed.
            Assert.Equal((600m, "CMBS", "UT-P1", true), (report.Balance, report.PlatformCode, report.PayerUtin, report.IsPushedToPlatformOwner));
            // UsedByPlatform in the reconciliation store now holds the platform code CMBS.
            Assert.Equal("CMBS", await In<IReconcileContext, string>(db => db.Collection.Where(c => c.PaymentRefNumber == "PN-P1").Select(c => c.UsedByPlatform).SingleAsync()));

            // A second approval of the finished request is refused, so it cannot be posted twice.
            Assert.Equal("The approval cannot be processed, The credit note request has completed its approval life cycle.",
                await Post(client, "approve", new { creditRequestId = id, IsApproved = true, Comment = "Again" }));
            // An amount under one is posted as it is.
            id = await AddRequest("PN-P1", "AS-P1", "pn-approve-init@example.org", r => { r.StatusId = 2; r.AmountUsed = 0.4; });
            // Reuses the same payment and assessment with a new request.
            Assert.Equal("Approved successfully", await Post(client, "approve", new { creditRequestId = id, IsApproved = true, Comment = "Small" }));
        }

        [Fact]
        public async Task Approve_refused_by_the_outside_service_leaves_the_request_as_it_was()
        {
            await PutPaymentAndAssessment("PN-P2", "AS-P2");
            // Clearing the assessment's revenue code makes the approval fail, and that failure
            // message comes back as the reply.
            await Put<AssessmentsContext>(db => db.Assessment.Single(a => a.AssessmentRefNo == "AS-P2").RevenueCode = null);
            var id = await AddRequest("PN-P2", "AS-P2", "pn-refused-init@example.org", r => r.StatusId = 2);
            var client = await _program.SignedInClient("pn-approver@example.org", "Authorizer");

            Assert.Equal("revenueCode is required", await Post(client, "approve", new { creditRequestId = id, IsApproved = true, Comment = "Fine" }));
            var request = await Request(id);
            // After the failure the request still has status 2, no approval flag, no authorisation
            // count and no step, so nothing from the failed approval was saved.
            Assert.Equal((2, null, 0, 0), (request.StatusId, request.IsApproved, request.CountOfAuthorized, request.ApprovalDetail.Count));
        }

        [Fact]
        public async Task GetRequestList_gives_the_requests_the_user_has_not_acted_on_or_those_of_a_status()
        {
            var waiting = await AddRequest("PN-G1", "AS-G1", "pn-grid-init@example.org");
            // checkedOne and seen are both at status 2, but only seen gets a step by this user,
            // below.
            var checkedOne = await AddRequest("PN-G2", "AS-G2", "pn-grid-init@example.org", r => r.StatusId = 2);
            var seen = await AddRequest("PN-G3", "AS-G3", "pn-grid-init@example.org", r => r.StatusId = 2);
            var client = await _program.SignedInClient("pn-grid@example.org", "Validator");
            var user = await _program.AddUser("pn-grid@example.org");
            await Put<ApplicationDbContext>(db => db.ApprovalDetail.Add(new ApprovalDetail { NormalizationRequestId = seen, UserId = user, RoleName = "Validator" }));

            var (_, all) = await Get(client, "GetRequestList");
            // Without a status the list leaves out what the user has acted on: G3 is missing and
            // G1 (status 1) is present.
            Assert.Equal(new[] { "PN-G1", "PN-G2" }, Refs(all, "paymentReferenceNumber").Where(r => r.StartsWith("PN-G")).OrderBy(r => r));
            var (_, pending) = await Get(client, "GetRequestList?statusId=2");
            // With statusId=2 the status alone decides, so G3 is back even though the user acted
            // on it, and G1 drops out.
            Assert.Equal(new[] { "PN-G2", "PN-G3" }, Refs(pending, "paymentReferenceNumber").Where(r => r.StartsWith("PN-G")).OrderBy(r => r));
            // Status 2 is shown with this name.
            Assert.All((JArray)pending["data"], r => Assert.Equal("Pending Authorization", (string)r["status"]));
        }

        [Fact]
        public async Task A_request_is_shown_with_its_steps_and_details()
        {
            var approver = await _program.AddUser("pn-detail-approver@example.org", "Validator");
            await PutPaymentAndAssessment("PN-D1", "AS-D1");
            // Marks the payment used, as in the refusal test, so the details call goes through the
            // awaiting-approval check.
            await Put<IReconcileContext>(db => db.Collection.Single(c => c.PaymentRefNumber == "PN-D1").UsedByPlatform = "Yes");
            var id = await AddRequest("PN-D1", "AS-D1", "pn-detail-init@example.org");
            await Put<ApplicationDbContext>(db => db.ApprovalDetail.Add(new ApprovalDetail { NormalizationRequestId = id, UserId = approver, RoleName = "Validator", Comment = "Matches", CreatedOn = DateTime.Now }));
            var client = await _program.SignedInClient("pn-detail@example.org", "Authorizer");

            var (_, single) = await Get(client, $"GetRequestById/{id}");
            // fullName comes from the approver's user record as the fixture made it, not from the
            // request.
            Assert.Equal(("PN-D1", "pn-detail-approver Tester"), ((string)single["data"]["paymentReferenceNumber"], (string)single["data"]["approvalDetail"][0]["fullName"]));
            var (_, details) = await Get(client, $"get-approval-details/{id}");
            // approverUserId must be the id of the user who left the step.
            Assert.Equal(("PN-D1", "Matches", approver), ((string)details["data"]["normalizationRequest"]["paymentReferenceNumber"],
                (string)details["data"]["approvalDetails"][0]["comment"], (string)details["data"]["approvalDetails"][0]["approverUserId"]));
            // The request itself awaiting approval does not hide its assessment and payment.
            Assert.Equal(("UT-1", 600d), ((string)details["data"]["searchFromAssessmentDTO"]["agentUtin"], (double)details["data"]["searchFromReconciliationDTO"]["balance"]));
        }

        [Fact]
        public async Task Payment_approval_lists_give_the_pending_requests_of_all_direct_assessment_and_agent_payers()
        {
            // Rows go into the separate normalisation store. The assertions below show PayerType 1
            // rows in approveDA and PayerType 2 rows in approveAG.
            NormalisationRequest Row(string reference, int payerType, bool? approved = null, string merchant = "M001") => new()
            {
                PaymentRefNumber = reference, PayerType = payerType, IsApproved = approved, MerchantCode = merchant, PayerName = "Payer " + reference,
                PaymentAmount = 100, RequestedBy = "pn-queue", RequestedDate = DateTime.Now
            };
            // PNQ-DUP has a pending type-2 row and an approved type-1 row. PNQ-DONE is rejected
            // and PNQ-ELSE has another merchant, and neither appears in any list.
            await Put<PaymentNormalisationDataContext>(db => db.NormalisationRequests.AddRange(Row("PNQ-DA", 1), Row("PNQ-AG", 2), Row("PNQ-DUP", 2),
                Row("PNQ-DUP", 1, true), Row("PNQ-DONE", 2, false), Row("PNQ-ELSE", 2, null, "M999")));
            var client = await _program.SignedInClient("pn-queue@example.org", "Authorizer");
            async Task<string[]> Queue(string path) =>
                Refs((await Get(client, path)).Item2, "paymentRefNumber").Where(r => r.StartsWith("PNQ-")).OrderBy(r => r).ToArray();

            // Only pending rows appear. PNQ-DUP shows once, through its pending row.
            Assert.Equal(new[] { "PNQ-AG", "PNQ-DA", "PNQ-DUP" }, await Queue("payment/approve"));
            Assert.Equal(new[] { "PNQ-DA" }, await Queue("payment/approveDA"));
            // The agent payers' list first closes a request whose payment another request has already normalised.
            Assert.Equal(new[] { "PNQ-AG" }, await Queue("payment/approveAG"));
            // Calling approveAG closed PNQ-DUP's pending row, so the full list no longer shows it.
            Assert.Equal(new[] { "PNQ-AG", "PNQ-DA" }, await Queue("payment/approve"));
        }

        [Fact]
        public async Task A_users_revenues_are_replaced_and_read_back_by_name()
        {
            // The revenue table supplies the names that get-user-revenue returns.
            await Put<IcmaCollectionContext>(db => db.CollectionRevenue.AddRange(new CollectionRevenue { RevenueCode = "R-UR1", RevenueName = "Ground rent" },
                new CollectionRevenue { RevenueCode = "R-UR2", RevenueName = "Land use" }));
            var user = await _program.AddUser("pn-revenue-user@example.org");
            var client = await _program.SignedInClient("pn-revenue-admin@example.org", "Admin");

            Assert.Equal("Record updated successfully", await Post(client, "update-user-revenue", new { UserId = user, RevenueCode = new[] { "R-UR1", "R-UR2" } }));
            // The second update replaces the user's revenues, so only R-UR2 remains.
            Assert.Equal("Record updated successfully", await Post(client, "update-user-revenue", new { UserId = user, RevenueCode = new[] { "R-UR2" } }));
            var (_, revenues) = await Get(client, $"get-user-revenue?userId={user}");
            Assert.Equal(new[] { "Land use" }, Refs(revenues, "revenueName"));
            // An unknown user id is refused with a message.
            Assert.Equal("User not found", await Post(client, "update-user-revenue", new { UserId = "no-such-user", RevenueCode = new[] { "R-UR1" } }));
        }

        [Fact]
        public async Task Disapprove_rejects_the_request_through_the_mediator()
        {
            await PutPaymentAndAssessment("PN-R1", "AS-R1");
            // Two authorizers are required, yet the single disapproval below is enough to close
            // the request.
            var id = await AddRequest("PN-R1", "AS-R1", "pn-reject-init@example.org", r => { r.StatusId = 2; r.NoOfAuthorizersRequired = 2; });

            // The command goes through the mediator as this user and role, without HTTP.
            var reply = await _program.Send(new DisapproveNormalizationRequestCommand { CreditRequestId = id, Comment = "Wrong assessment" }, "pn-reject@example.org", "Authorizer");
            Assert.Equal("Disapproved successfully", reply.Message);
            var request = await Request(id);
            // Status 5, approval false and one step holding the rejection comment.
            Assert.Equal((5, false, "Wrong assessment"), (request.StatusId, request.IsApproved, request.ApprovalDetail.Single().Comment));

            // Another authorizer cannot approve the rejected request afterwards.
            reply = await _program.Send(new ApproveNormalizationRequestCommand { creditRequestId = id, IsApproved = true, Comment = "Fine" }, "pn-approver@example.org", "Authorizer");
            Assert.Equal("The approval cannot be processed, The credit note request has completed its approval life cycle.", reply.Message);
            request = await Request(id);
            // The count of 1 is the disapproval. The refused approval adds no count and leaves
            // status and flag unchanged.
            Assert.Equal((5, false, 1), (request.StatusId, request.IsApproved, request.CountOfAuthorized));
        }

        [Fact]
        public async Task Requests_not_attended_to_are_those_the_user_has_no_step_on()
        {
            var user = await _program.AddUser("pn-attend@example.org", "Validator");
            var open = await AddRequest("PN-N1", "AS-N1", "pn-attend-init@example.org");
            var acted = await AddRequest("PN-N2", "AS-N2", "pn-attend-init@example.org");
            await Put<ApplicationDbContext>(db => db.ApprovalDetail.Add(new ApprovalDetail { NormalizationRequestId = acted, UserId = user, RoleName = "Validator" }));

            // Sent as the same user whose id the query carries.
            var reply = await _program.Send(new GetCreditNoteRequestsNotAttendedToByUserQuery { UserId = user }, "pn-attend@example.org", "Validator");
            var ids = reply.Data.Select(r => r.NormalizationRequestId).ToList();
            // Contains and DoesNotContain are used because requests from other tests also appear
            // in the reply.
            Assert.Contains(open, ids);
            Assert.DoesNotContain(acted, ids);
        }
    }
}
