/*
 * Tests the payment modification flow. A request changes a payment's payer or revenue details, a
 * validator checks it, one or more authorizers approve it, and the change is written back to the
 * payment held by the eTax service. Payments are posted to the outside service at
 * OutsideServices:Url and read back from its eTax endpoint, which shows whether an approval
 * reached it. Change requests are mostly written straight into the Payment table by AddChange with
 * a chosen StatusId, so a test can start at any stage. In these tests StatusId 1 awaits checking,
 * 2 awaits authorising, 4 is approved and 5 rejected. Some queries go through the fixture's
 * mediator instead of HTTP.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RevenueCompanion.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Application.Features.ReceiptModification.Queries;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Domain.Entities.Setup;
using RevenueCompanionSuite.Domain.ExternalEntities;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    /// <summary>
    /// Shares the fixture and its database with the rest of the "Program" collection; the PM-
    /// prefixes and per-test addresses keep rows apart.
    /// </summary>
    [Collection("Program")]
    public class PaymentModificationTests
    {
        private const string Api = "api/PaymentModification/";
        private readonly ProgramFixture _program;

        public PaymentModificationTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Works with any DbContext the fixture supplies, such as IcmaCollectionContext; the
        /// one-argument overload below fixes the context to ApplicationDbContext.
        /// </summary>
        private Task<T> InDb<T, TContext>(Func<TContext, Task<T>> work) where TContext : DbContext => _program.In(work);

        private Task<T> InDb<T>(Func<ApplicationDbContext, Task<T>> work) => InDb<T, ApplicationDbContext>(work);

        /// <summary>
        /// The approval settings of the modification module ("MOD"), put in when no test has yet.
        /// </summary>
        private Task<ModuleApprovalConfig> ModificationModule() => InDb(async db =>
        {
            // Finds the setting through its module's code rather than an id, because the ids are
            // generated by the database.
            var config = await db.ModuleApprovalConfig.Join(db.Module.Where(m => m.Code == "MOD"), c => c.ModuleId, m => m.ModuleId, (c, m) => c).FirstOrDefaultAsync();
            if (config != null) return config;
            var module = new AppModule { Code = "MOD" };
            db.Module.Add(module);
            // Saved first so the generated ModuleId can be put on the setting.
            await db.SaveChangesAsync();
            // Defaults: one checker, one authorizer, active.
            config = new ModuleApprovalConfig { ModuleId = module.ModuleId, ModuleCode = "MOD", NoOfCheckersRequired = 1, NoOfAuthorizersRequired = 1, IsActive = true };
            db.ModuleApprovalConfig.Add(config);
            // The setting is returned right after Add. Its ModuleApprovalId and ModuleId are later
            // used to detach it from the module and put it back.
            return config;
        });

        /// <summary>
        /// Puts a payment into the payment service and eTax stand-in, with every field it holds.
        /// </summary>
        private async Task Seed(string reference, string assessmentNo = null)
        {
            // Posts one payment with the same values as ExistingDetails in AddChange; assessmentNo
            // defaults to null. payerID and payerUtin are cast to string because an anonymous type
            // member cannot be given a bare null.
            using var service = new HttpClient { BaseAddress = new Uri(_program.Settings["OutsideServices:Url"]) };
            (await service.PostAsJsonAsync("/api/PaymentCollections/seed-payments", new[] { new { paymentRefNumber = reference, payerName = "ADA OBI",
                payerAddress = "1 Marina", agencyCode = "AG1", agencyName = "Works", revenueCode = "RV1", revenueName = "Levy", paymentPeriod = "2024",
                amount = 5000m, assessmentNo, payerID = (string)null, payerUtin = (string)null } })).EnsureSuccessStatusCode();
        }

        private async Task<JToken> HeldPayment(string reference)
        {
            // Reads the payment back from the eTax endpoint; its payer and revenue fields show
            // whether an approved change was posted.
            using var service = new HttpClient { BaseAddress = new Uri(_program.Settings["OutsideServices:Url"]) };
            return JObject.Parse(await service.GetStringAsync("/api/Etax/GetPaymentDetails?pPaymentReference=" + reference))["data"];
        }

        /// <summary>
        /// The search record repeats the seeded values, and the edit record carries the new payer
        /// plus a new revenue and agency. The document content is passed as the string shown.
        /// </summary>
        private static object Request(string reference, string newPayer = "ADA OBI-EZE") => new
        {
            PaymentRefNo = reference, Reason = "Wrong payer",
            PaymentSearchRecord = new { PayerName = "ADA OBI", PayerAddress = "1 Marina", AgencyCode = "AG1", AgencyName = "Works", RevenueCode = "RV1", RevenueName = "Levy", PaymentPeriod = "2024", Amount = 5000 },
            PaymentEditRecord = new { PayerName = newPayer, RevenueCode = "RV2", RevenueName = "Toll", AgencyCode = "AG2", AgencyName = "Roads" },
            Document = new { DocumentName = "teller.pdf", DocumentFile = "JVBERi0=", DocumentType = "application/pdf" }
        };

        /// <summary>
        /// Puts a change to a payment's payer name straight into the database.
        /// </summary>
        private Task<string> AddChange(string reference, int statusId, Action<Payment> set = null) => InDb(async db =>
        {
            // Defaults to a payer-name change needing one checker and one authorizer, created by
            // the display name the signed-in test users get.
            var payment = new Payment
            {
                PaymentRefNo = reference, StatusId = statusId, NoOfCheckersRequired = 1, NoOfAuthorizersRequired = 1, Reason = "Wrong payer",
                ModifiedField = "PayerName", ModifiedDetails = "{\"PayerName\":\"ADA OBI-EZE\"}", CreatedBy = "pm Tester",
                ExistingDetails = "{\"PayerName\":\"ADA OBI\",\"PayerAddress\":\"1 Marina\",\"AgencyName\":\"Works\",\"RevenueName\":\"Levy\",\"AgencyCode\":\"AG1\",\"RevenueCode\":\"RV1\",\"PaymentPeriod\":\"2024\",\"Amount\":5000}"
            };
            // Applied before saving, so a test can alter any field, such as counts or
            // ModifiedDetails, and still get back the stored id.
            set?.Invoke(payment);
            db.Payment.Add(payment);
            await db.SaveChangesAsync();
            return payment.PaymentId;
        });

        /// <summary>
        /// Reads with AsNoTracking in a fresh context, so each call sees the values stored at that
        /// moment.
        /// </summary>
        private Task<Payment> Change(string paymentId) => InDb(db => db.Payment.AsNoTracking().SingleAsync(p => p.PaymentId == paymentId));

        /// <summary>
        /// The HTTP status is returned alongside the body and not checked here; a body that is not
        /// a JSON object makes the parse throw.
        /// </summary>
        private static async Task<(HttpStatusCode Status, JObject Body)> Post(HttpClient client, string path, object body)
        {
            var reply = await client.PostAsJsonAsync(Api + path, body);
            return (reply.StatusCode, JObject.Parse(await reply.Content.ReadAsStringAsync()));
        }

        /// <summary>
        /// GetStringAsync throws on a non-success status, so Get is used only where success is
        /// expected.
        /// </summary>
        private static async Task<JObject> Get(HttpClient client, string path) => JObject.Parse(await client.GetStringAsync(Api + path));

        [Fact]
        public async Task SearchByPaymentRef_gives_the_payment_from_eTax_and_its_message_for_an_unknown_one()
        {
            await Seed("PM-S1");
            var client = await _program.SignedInClient("pm-search@example.org");

            var found = await client.GetAsync(Api + "search-Payment-by-PaymentRefNo?paymentRefNo=PM-S1");
            Assert.Equal(HttpStatusCode.OK, found.StatusCode);
            Assert.Equal("ADA OBI", (string)JObject.Parse(await found.Content.ReadAsStringAsync())["data"]["payerName"]);
            // A reference never seeded; the search answers BadRequest with a message naming it.
            var missing = await client.GetAsync(Api + "search-Payment-by-PaymentRefNo?paymentRefNo=PM-S0");
            Assert.Equal(HttpStatusCode.BadRequest, missing.StatusCode);
            Assert.Equal("No payment with reference PM-S0", (string)JObject.Parse(await missing.Content.ReadAsStringAsync())["message"]);

            // Both searches are logged, and ordering by Id puts them in request order.
            var logs = await InDb(db => db.RequestEtaxLog.AsNoTracking().Where(l => l.PaymentReference.StartsWith("PM-S")).OrderBy(l => l.Id).ToListAsync());
            // The found payment is logged with RequestStatus 2, ApplicationType "Interactive" and
            // the reply text holding the payer name.
            Assert.Equal(("PM-S1", 2, "Interactive"), (logs[0].PaymentReference, logs[0].RequestStatus, logs[0].ApplicationType));
            Assert.Contains("ADA OBI", logs[0].ResponseMessage);
            // The unknown reference is logged with RequestStatus 1 and the error text as
            // Description.
            Assert.Equal(("PM-S0", 1, "No payment with reference PM-S0"), (logs[1].PaymentReference, logs[1].RequestStatus, logs[1].Description));
        }

        [Fact]
        public async Task GetRevenue_lists_the_collection_reports_revenues()
        {
            // The revenue goes into IcmaCollectionContext; Task.FromResult(0) is there only
            // because InDb needs a Task result.
            await InDb<int, IcmaCollectionContext>(db =>
            {
                db.CollectionRevenue.Add(new CollectionRevenue { RevenueCode = "PM-RV1", RevenueName = "Levy" });
                return Task.FromResult(0);
            });
            var client = await _program.SignedInClient("pm-revenue@example.org");

            var revenues = (await Get(client, "Get-Revenue"))["data"];
            Assert.Equal("Levy", (string)revenues.Single(r => (string)r["revenueCode"] == "PM-RV1")["revenueName"]);
        }

        [Fact]
        public async Task CreatePaymentModifyRecord_raises_the_change_with_its_document()
        {
            var config = await ModificationModule();
            var client = await _program.SignedInClient("pm-maker@example.org", "Initiator");

            // The new payer name is sent with leading and trailing spaces; the stored
            // ModifiedDetails holds it trimmed.
            var (_, reply) = await Post(client, "CreatePaymentModifyRecord", Request("PM-C1", " ADA OBI-EZE "));
            Assert.Equal("Record save successfully", (string)reply["message"]);
            var payment = await InDb(db => db.Payment.AsNoTracking().SingleAsync(p => p.PaymentRefNo == "PM-C1"));
            // ModifiedField joins both changed parts with "+". StatusId is expected to be 1 when
            // the module needs checkers and 2 when it needs none; with the default one checker it
            // is 1.
            Assert.Equal(("PayerName+RevenueName", "pm-maker Tester", config.NoOfCheckersRequired > 0 ? 1 : 2), (payment.ModifiedField, payment.CreatedBy, payment.StatusId));
            var modified = JObject.Parse(payment.ModifiedDetails);
            // Revenue is stored as a JSON string inside ModifiedDetails, so it is parsed a second
            // time to reach AgencyName.
            Assert.Equal(("ADA OBI-EZE", "Roads"), ((string)modified["PayerName"], (string)JObject.Parse((string)modified["Revenue"])["AgencyName"]));
            // The uploaded document is stored against the new payment's id.
            Assert.Equal("teller.pdf", (await InDb(db => db.PaymentDocument.AsNoTracking().SingleAsync(d => d.PaymentId == payment.PaymentId))).DocumentName);
        }

        [Fact]
        public async Task A_payment_with_a_change_in_approval_cannot_be_changed_again()
        {
            await ModificationModule();
            // StatusId 2 means this reference already has a change awaiting authorisation.
            await AddChange("PM-C2", statusId: 2);
            var client = await _program.SignedInClient("pm-maker2@example.org", "Initiator");

            var (_, reply) = await Post(client, "CreatePaymentModifyRecord", Request("PM-C2"));
            Assert.StartsWith("This request is already under process", (string)reply["message"]);
            // The refused request adds no second row for the reference.
            Assert.Equal(1, await InDb(db => db.Payment.CountAsync(p => p.PaymentRefNo == "PM-C2")));
        }

        [Fact]
        public async Task ValidatePayment_and_PaymentApproval_check_approve_and_post_the_change()
        {
            await Seed("PM-A1");
            // Revenue is a JSON string nested in the outer JSON, the same shape the create
            // endpoint stores; the escapes are doubled for the C# literal.
            var paymentId = await AddChange("PM-A1", statusId: 1, p => p.ModifiedDetails =
                "{\"PayerName\":\"ADA OBI-EZE\",\"Revenue\":\"{\\\"RevenueCode\\\":\\\"RV2\\\",\\\"RevenueName\\\":\\\"Toll\\\",\\\"AgencyCode\\\":\\\"AG2\\\",\\\"AgencyName\\\":\\\"Roads\\\"}\"}");
            var checker = await _program.SignedInClient("pm-checker@example.org", "Validator");
            var authorizer = await _program.SignedInClient("pm-authorizer@example.org", "Authorizer");

            Assert.Equal("Success", (string)(await Post(checker, "ValidatePayment", new { PaymentId = paymentId, Comment = "Checked" })).Body["message"]);
            // Validation moved the change from status 1 to 2.
            Assert.Equal(2, (await Change(paymentId)).StatusId);
            var (status, approved) = await Post(authorizer, "PaymentApproval", new { PaymentId = paymentId, IsApproved = true });
            Assert.Equal((HttpStatusCode.OK, "Approval was successfully performed"), (status, (string)approved["message"]));
            var payment = await Change(paymentId);
            // Status 4, approved, with one check and one authorisation counted.
            Assert.Equal((4, true, 1, 1), (payment.StatusId, payment.IsApproved, payment.CountOfChecked, payment.CountOfAuthorized));
            var held = await HeldPayment("PM-A1");
            // Payer, revenue and agency are changed at eTax, and the payment period is left at its
            // seeded value.
            Assert.Equal(("ADA OBI-EZE", "Toll", "AG2", "2024"), ((string)held["payerName"], (string)held["revenueName"], (string)held["agencyCode"], (string)held["paymentPeriod"]));
        }

        [Fact]
        public async Task With_two_authorizers_required_the_second_approval_completes_the_change()
        {
            await ModificationModule();
            await Seed("PM-A3");
            // Already checked once and waiting at status 2, but needing two authorisations.
            var paymentId = await AddChange("PM-A3", statusId: 2, p => (p.NoOfAuthorizersRequired, p.CountOfChecked) = (2, 1));
            var first = await _program.SignedInClient("pm-first-authorizer@example.org", "Authorizer");
            var second = await _program.SignedInClient("pm-second-authorizer@example.org", "Authorizer");

            await Post(first, "PaymentApproval", new { PaymentId = paymentId, IsApproved = true, Remark = "Right payer" });
            var payment = await Change(paymentId);
            // After the first of two approvals the change stays at 2 with one authorisation
            // counted, and the eTax payer is not yet changed.
            Assert.Equal((2, 1, "ADA OBI"), (payment.StatusId, payment.CountOfAuthorized, (string)(await HeldPayment("PM-A3"))["payerName"]));
            // The authorizer who has acted no longer sees the change in GetPaymentList.
            Assert.DoesNotContain(paymentId, (await Get(first, "GetPaymentList"))["data"].Select(p => (string)p["paymentId"]));
            // The authorizer who has not yet acted still sees it.
            Assert.Contains(paymentId, (await Get(second, "GetPaymentList"))["data"].Select(p => (string)p["paymentId"]));
            var (_, approved) = await Post(second, "PaymentApproval", new { PaymentId = paymentId, IsApproved = true });
            Assert.Equal("Approval was successfully performed", (string)approved["message"]);
            payment = await Change(paymentId);
            // The second approval completes it: status 4, approved, two authorisations.
            Assert.Equal((4, true, 2), (payment.StatusId, payment.IsApproved, payment.CountOfAuthorized));
            Assert.Equal("ADA OBI-EZE", (string)(await HeldPayment("PM-A3"))["payerName"]);
        }

        [Fact]
        public async Task PaymentApproval_refuses_a_payment_made_against_an_assessment()
        {
            // Seeded as paid against an assessment number, which the approval is expected to
            // refuse.
            await Seed("PM-A2", assessmentNo: "AS-77");
            var paymentId = await AddChange("PM-A2", statusId: 2);
            var authorizer = await _program.SignedInClient("pm-authorizer2@example.org", "Authorizer");

            var (status, reply) = await Post(authorizer, "PaymentApproval", new { PaymentId = paymentId, IsApproved = true });
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Contains("paid using Assessment Reference AS-77", (string)reply["message"]);
            var payment = await Change(paymentId);
            // The refusal leaves the status at 2 and counts no authorisation.
            Assert.Equal((2, 0), (payment.StatusId, payment.CountOfAuthorized));
            // The eTax payment keeps its original payer.
            Assert.Equal("ADA OBI", (string)(await HeldPayment("PM-A2"))["payerName"]);
        }

        [Fact]
        public async Task PaymentApproval_rejects_only_with_a_remark_and_names_an_unknown_change()
        {
            await Seed("PM-R1");
            // Two authorisations are required, yet one rejection below ends the request.
            var paymentId = await AddChange("PM-R1", statusId: 2, p => p.NoOfAuthorizersRequired = 2);
            var authorizer = await _program.SignedInClient("pm-authorizer3@example.org", "Authorizer");

            // A rejection without a Remark is refused with this message.
            Assert.Equal("Comment must be provided to complete this action",
                (string)(await Post(authorizer, "PaymentApproval", new { PaymentId = paymentId, IsApproved = false })).Body["message"]);
            await Post(authorizer, "PaymentApproval", new { PaymentId = paymentId, IsApproved = false, Remark = "Not the payer" });
            var payment = await Change(paymentId);
            // With a remark, the change moves to 5, IsApproved is false, RejectedCounter is 1, and
            // the remark is stored as the approval detail's comment.
            Assert.Equal((5, false, 1, "Not the payer"), (payment.StatusId, payment.IsApproved, payment.RejectedCounter,
                (await InDb(db => db.PaymentApprovalDetail.SingleAsync(d => d.PaymentId == paymentId))).Comment));
            Assert.Contains(paymentId, (await Get(authorizer, "GetRejectedPaymentRequest"))["data"].Select(p => (string)p["paymentId"]));
            var (refused, _) = await Post(authorizer, "PaymentApproval", new { PaymentId = paymentId, IsApproved = true });
            // Approving after the rejection is refused with Conflict; the status stays 5 and the
            // eTax payer is unchanged.
            Assert.Equal((HttpStatusCode.Conflict, 5, "ADA OBI"), (refused, (await Change(paymentId)).StatusId, (string)(await HeldPayment("PM-R1"))["payerName"]));
            var (status, unknown) = await Post(authorizer, "PaymentApproval", new { PaymentId = "no-such-change", IsApproved = true });
            // An id with no change behind it gives BadRequest with the id in the message.
            Assert.Equal((HttpStatusCode.BadRequest, "Invalid payment id no-such-change provided"), (status, (string)unknown["message"]));
        }

        [Fact]
        public async Task Payment_list_approval_details_and_modified_record_show_a_change()
        {
            var config = await ModificationModule();
            var paymentId = await AddChange("PM-L1", statusId: 1);
            // An already approved change, which must not appear in the list.
            var authorizedId = await AddChange("PM-L2", statusId: 4);
            // A document is attached only to the first change, for the modified-record check at
            // the end.
            await InDb(db => Task.FromResult(db.PaymentDocument.Add(new PaymentDocument { PaymentId = paymentId, DocumentName = "deed.pdf" })));
            var validator = await _program.SignedInClient("pm-lister@example.org", "Validator");

            // Listed while the modification module has no approval setting.
            Task<int> MoveConfig(int moduleId) => InDb(db => db.ModuleApprovalConfig.Where(c => c.ModuleApprovalId == config.ModuleApprovalId).ExecuteUpdateAsync(c => c.SetProperty(x => x.ModuleId, moduleId)));
            // ExecuteUpdateAsync writes straight to the database, bypassing tracking. Setting
            // ModuleId to 0 detaches the setting from the module while the list is read, and the
            // next call restores the original ModuleId before the assertions run.
            await MoveConfig(0);
            var list = (await Get(validator, "GetPaymentList"))["data"].Select(p => (string)p["paymentId"]).ToList();
            await MoveConfig(config.ModuleId);
            // Even without a module setting, the change awaiting checking is listed, and the
            // approved one is not.
            Assert.Contains(paymentId, list);
            Assert.DoesNotContain(authorizedId, list);
            // The validator's comment becomes the approval detail checked next.
            await Post(validator, "ValidatePayment", new { PaymentId = paymentId, Comment = "Looks right" });
            var steps = (JArray)(await Get(validator, $"GetPaymentApprovalDetailList/{paymentId}"))["data"];
            // One step recorded, with the comment, the Validator role and the validator's full
            // name.
            Assert.Equal(("Looks right", "Validator", "pm-lister Tester"), ((string)steps.Single()["comment"], (string)steps.Single()["roleName"], (string)steps.Single()["fullname"]));
            var record = (await Get(validator, $"GetPaymentModifiedRecordByPaymentId/{paymentId}"))["data"];
            // The modified record joins the payment rows, their approval details and the attached
            // document.
            Assert.Equal(("PM-L1", "Looks right", "deed.pdf"), ((string)record["payment"][0]["paymentRefNo"], (string)record["approvalDetails"][0]["comment"], (string)record["document"]["documentName"]));
        }

        [Fact]
        public async Task Pending_approved_and_rejected_requests_are_listed()
        {
            var pending = await AddChange("PM-Q1", statusId: 1);
            var approved = await AddChange("PM-Q2", statusId: 4, p => p.IsApproved = true);
            // The three changes sit at status 1, at 4 and approved, and at 5 with the Rejected
            // approval state.
            var rejected = await AddChange("PM-Q3", statusId: 5, p => p.PaymentApprovalState = Domain.Common.PaymentApprovalState.Rejected);
            await _program.AddUser("pm-signatory@example.org", "Authorizer");
            using (var scope = _program.Services.CreateScope())
            {
                var users = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
                var user = await users.FindByEmailAsync("pm-signatory@example.org");
                // The Scheme string is set through UserManager before SignedInClient runs, so the
                // client is made for the updated user.
                user.Scheme = "RCS,M001,1,Payments,Signatory";
                await users.UpdateAsync(user);
            }
            var client = await _program.SignedInClient("pm-signatory@example.org");

            Assert.Contains(pending, (await Get(client, "GetPendingPaymentRequest"))["data"].Select(p => (string)p["paymentId"]));
            Assert.Contains(approved, (await Get(client, "GetApprovedPaymentRequest"))["data"].Select(p => (string)p["paymentId"]));
            var rejectedList = (await Get(client, "GetRejectedPaymentRequest"))["data"].Select(p => (string)p["paymentId"]).ToList();
            // The rejected list holds the rejected change and not the pending one.
            Assert.Equal((true, false), (rejectedList.Contains(rejected), rejectedList.Contains(pending)));
        }

        [Fact]
        public async Task Agency_receipt_and_modification_type_queries_answer_through_the_mediator()
        {
            await InDb<int, IcmaCollectionContext>(async db =>
            {
                db.CollectionAgency.Add(new CollectionAgency { AgencyId = 7701, AgencyCode = "AG77", AgencyName = "Works" });
                db.CollectionReports.Add(new CollectionReport { PaymentRefNumber = "PM-M1", PayerName = "ADA OBI", RevenueName = "Levy", Amount = 5000 });
                // Saves the agency and the receipt, and returns the saved-row count as the
                // lambda's result.
                return await db.SaveChangesAsync();
            });
            await InDb(db =>
            {
                db.ModificationType.Add(new ModificationType { TypeCode = "PMT", Description = "Payment" });
                // Two request types under different TypeCode values, so filtering by TypeCode can
                // be checked.
                db.ModificationRequestType.AddRange(new ModificationRequestType { TypeCode = "PMT", RequestTypeCode = "PNAME", Description = "Payer name" },
                    new ModificationRequestType { TypeCode = "TCC", RequestTypeCode = "BNAME", Description = "Business name" });
                return Task.FromResult(0);
            });
            const string user = "pm-mediator@example.org";

            // The agency is looked up by the AgencyId saved above.
            Assert.Equal("AG77", (await _program.Send(new ConfirmAgencyQuery { AgencyId = 7701 }, user)).Data.AgencyCode);
            // The receipt is found by its payment reference in the collection reports.
            Assert.Equal("ADA OBI", (await _program.Send(new ConfirmReceiptNoQuery { paymentRefNo = "PM-M1" }, user)).Data.PayerName);
            Assert.Contains("PMT", (await _program.Send(new GetModificationTypeQuery(), user)).Data.Select(t => t.TypeCode));
            // Only the request type under PMT comes back; the TCC one is filtered out.
            Assert.Equal(new[] { "PNAME" }, (await _program.Send(new ModificationRequestTypeQuery { TypeCode = "PMT" }, user)).Data.Select(t => t.RequestTypeCode));
        }
    }
}
