/*
 * Exercises the tax agent endpoints end to end: each test posts agents, and sometimes
 * transactions, to the outside service's seed endpoint, then calls the program's api/TaxAgents
 * routes through a signed-in client from the shared fixture. List responses are unwrapped from
 * their "data" array by Rows. Only builds a startswith filter so that rows seeded by other tests
 * drop out. Classes in the "Program" collection share one ProgramFixture, so seeded data lives on
 * between tests, and each test therefore uses its own TIN prefix and user address.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    /// <summary>
    /// xUnit gives every class in this collection the same ProgramFixture instance and does not run
    /// those classes in parallel with each other.
    /// </summary>
    [Collection("Program")]
    public class TaxAgentTests
    {
        /// <summary>
        /// The trailing slash matters, because route names are appended straight after it.
        /// </summary>
        private const string Api = "api/TaxAgents/";
        private readonly ProgramFixture _program;

        public TaxAgentTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Puts agents (TIN, main?, year created) and transactions into the payer registration stand-in.
        /// </summary>
        private async Task Seed(object[] agents, object[] transactions = null)
        {
            // EnsureSuccessStatusCode makes a failed seed throw here rather than surface later as
            // a confusing assertion failure.
            using var service = new HttpClient { BaseAddress = new Uri(_program.Settings["OutsideServices:Url"]) };
            (await service.PostAsJsonAsync("/api/PayerRegistration/seed-tax-agents", new { agents, transactions })).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The reference number is "REF-" plus the TIN, so "G1-BR" becomes "REF-G1-BR", which the
        /// branch grid assertion checks. The year sets dateCreated to January 1, which gives the
        /// ordering test distinct dates.
        /// </summary>
        private static object Agent(string tin, bool isMain, int year = 2024) =>
            new { taxAgentReferenceNumber = "REF-" + tin, taxAgentTIN = tin, isMain, dateCreated = new DateTime(year, 1, 1) };

        /// <summary>
        /// Expects a JSON object body whose "data" property holds the rows.
        /// </summary>
        private static async Task<JArray> Rows(HttpClient client, string path) =>
            (JArray)JObject.Parse(await client.GetStringAsync(Api + path))["data"];

        /// <summary>
        /// Escapes the JSON array ["field","startswith","prefix"] so its quotes and brackets
        /// survive in the query string.
        /// </summary>
        private static string Only(string field, string prefix) => "filter=" + Uri.EscapeDataString($"[\"{field}\",\"startswith\",\"{prefix}\"]");

        [Fact]
        public async Task Main_and_branch_agent_grids_list_newest_first()
        {
            await Seed(new[] { Agent("G1-OLD", true, 2020), Agent("G1-NEW", true, 2024), Agent("G1-BR", false) });
            var client = await _program.SignedInClient("grids@example.org");

            // Of the three G1- agents only the two main ones come back, and the 2024 agent must
            // come before the 2020 one.
            var main = await Rows(client, "get-main-tax-agents?" + Only("TaxAgentTIN", "G1-"));
            Assert.Equal(new[] { "G1-NEW", "G1-OLD" }, main.Select(a => (string)a["taxAgentTIN"]));
            var branches = await Rows(client, "get-branch-tax-agents?" + Only("TaxAgentTIN", "G1-"));
            Assert.Equal("REF-G1-BR", (string)branches.Single()["taxAgentReferenceNumber"]);

            // Repeated calls reuse the program's connection to the service instead of opening one each.
            var port = new Uri(_program.Settings["OutsideServices:Url"]).Port;
            // Counts established TCP connections on the whole machine whose remote port is the
            // service's port.
            int Open() => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established);
            var before = Open();
            for (var i = 0; i < 5; i++) await Rows(client, "get-main-tax-agents");
            // Five calls may add at most one connection, so opening a connection per call fails
            // the test.
            Assert.InRange(Open(), 0, before + 1);
        }

        [Fact]
        public async Task Branch_agents_are_mapped_listed_and_unmapped()
        {
            await Seed(new[] { Agent("M2", true), Agent("M2-B1", false), Agent("M2-B2", false) });
            var client = await _program.SignedInClient("mapper@example.org");

            // The branches are posted B2 before B1, but the mapped list is expected as B1, B2, so
            // its order does not follow the posting order.
            var mapped = await client.PostAsJsonAsync(Api + "tax-agent-mapping", new[]
            {
                new { MainTaxAgentTIN = "M2", BranchTaxAgentTIN = "M2-B2" },
                new { MainTaxAgentTIN = "M2", BranchTaxAgentTIN = "M2-B1" }
            });
            Assert.Equal(HttpStatusCode.OK, mapped.StatusCode);
            Assert.Equal(new[] { "M2-B1", "M2-B2" }, (await Rows(client, "get-mapped-agents?mainAgentTin=M2")).Select(a => (string)a["taxAgentTIN"]));

            // The unmap endpoint takes a JSON array of branch TINs and answers with a body
            // carrying a succeeded flag.
            var unmapped = JObject.Parse(await (await client.PostAsJsonAsync(Api + "unMap-branch-tax-agent", new[] { "M2-B1" })).Content.ReadAsStringAsync());
            Assert.True((bool)unmapped["succeeded"]);
            Assert.Equal("M2-B2", (string)(await Rows(client, "get-mapped-agents?mainAgentTin=M2")).Single()["taxAgentTIN"]);
        }

        [Fact]
        public async Task A_mapping_the_service_refuses_is_a_bad_request_with_its_message()
        {
            await Seed(new[] { Agent("M3", true), Agent("M3-B1", false) });
            var client = await _program.SignedInClient("refused-mapper@example.org");

            // Main and branch are swapped here: M3-B1 is a branch, so the mapping is refused and
            // the service's message must come back in a 400.
            var reply = await client.PostAsJsonAsync(Api + "tax-agent-mapping", new[] { new { MainTaxAgentTIN = "M3-B1", BranchTaxAgentTIN = "M3" } });
            Assert.Equal(HttpStatusCode.BadRequest, reply.StatusCode);
            Assert.Equal("M3-B1 is not a main tax agent", (string)JObject.Parse(await reply.Content.ReadAsStringAsync())["message"]);
        }

        [Fact]
        public async Task Unmapping_without_a_list_is_refused()
        {
            var client = await _program.SignedInClient("unmapper@example.org");
            // A body that is the JSON literal null leaves the list unbound, and that must give
            // 400.
            var reply = await client.PostAsync(Api + "unMap-branch-tax-agent", new StringContent("null", System.Text.Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.BadRequest, reply.StatusCode);
        }

        [Fact]
        public async Task Agents_merge_under_the_signed_in_user_and_show_in_the_merged_report()
        {
            await Seed(new[] { Agent("MG-A", true), Agent("MG-B", false), Agent("MG-C", false) });
            var client = await _program.SignedInClient("merger@example.org");

            // CreatedBy is sent as another user, yet the report must show the signed-in address,
            // so the sent value is not what gets stored.
            var merger = await client.PostAsJsonAsync(Api + "tax-agent-merger", new { MergeToAgentUtin = "MG-A", AgentUtins = new[] { "MG-C", "MG-B" }, CreatedBy = "someone-else" });
            Assert.True((bool)JObject.Parse(await merger.Content.ReadAsStringAsync())["succeeded"]);

            var report = await Rows(client, "get-merged-taxagent-report?" + Only("MergeToAgentUtin", "MG-A"));
            Assert.Equal(new[] { "MG-B", "MG-C" }, report.Select(r => (string)r["agentUtin"]));
            Assert.All(report, r => Assert.Equal("merger@example.org", (string)r["createdBy"]));
        }

        [Fact]
        public async Task A_main_agents_reports_cover_it_and_its_mapped_branches()
        {
            // Builds a transaction whose reference joins kind and amount, for example
            // "Collection-40".
            object Tx(string utin, string kind, decimal amount) => new { agentUtin = utin, kind, reference = $"{kind}-{amount}", amount, year = 2024 };
            await Seed(new[] { Agent("R4", true), Agent("R4-B", false) }, new[]
            {
                Tx("R4", "Assessment", 100), Tx("R4-B", "Collection", 40), Tx("R4-B", "AnnualReturn", 20), Tx("R4-B", "Normalization", 5)
            });
            var client = await _program.SignedInClient("reports@example.org");
            // The mapping makes R4-B's transactions appear in R4's reports. The reply is not
            // checked here.
            await client.PostAsJsonAsync(Api + "tax-agent-mapping", new[] { new { MainTaxAgentTIN = "R4", BranchTaxAgentTIN = "R4-B" } });

            // Each value lists the expected rows, separated by spaces, as "utin=amount", with
            // "/count" added for summary rows that carry transactionCount.
            var expected = new Dictionary<string, string>
            {
                ["get-assessment-summary-details"] = "R4=100/1",
                ["get-assessment-list-details"] = "R4=100",
                ["get-collection-summary-details"] = "R4-B=40/1",
                ["get-agent-collection-details"] = "R4-B=40",
                ["get-annual-return-summary-details"] = "R4-B=20/1",
                ["get-agent-annual-return-details?year=2024&"] = "R4-B=20",
                ["get-normalization-return-summary-details"] = "R4-B=5/1",
                ["get-agent-normalization-details"] = "R4-B=5",
            };
            foreach (var (path, rows) in expected)
            {
                // Paths ending in '&' already hold a query, giving for example
                // "get-agent-annual-return-details?year=2024&mainAgentTin=R4". Other paths get '?'
                // first.
                var data = await Rows(client, path + (path.EndsWith('&') ? "" : "?") + "mainAgentTin=R4");
                // The amount comes from totalAmount, falling back to amount for detail rows.
                Assert.Equal(rows, string.Join(" ", data.Select(r => $"{r["agentUtin"]}={(decimal)(r["totalAmount"] ?? r["amount"])}" + (r["transactionCount"] is JToken n ? $"/{n}" : ""))));
            }
        }
    }
}
