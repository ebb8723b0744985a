/*
 * Tests of routes that run without signing in, each using a plain client from the fixture. They
 * cover the /info text, the 401 answer for a protected route called without a token, and the
 * General lookups, which must reflect the ApprovalRanking and Bank tables as rows are added.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    [Collection("Program")]
    public class GeneralTests
    {
        private readonly ProgramFixture _program;

        public GeneralTests(ProgramFixture program)
        {
            _program = program;
        }

        [Fact]
        public async Task Info_gives_the_version_and_build_time()
        {
            var text = await _program.CreateClient().GetStringAsync("/info");
            Assert.StartsWith("Version: ", text);
            Assert.Contains("Last Updated: ", text);
        }

        [Fact]
        public async Task A_route_needing_sign_in_answers_401_without_a_token()
        {
            // A plain CreateClient client sends no token, so this protected route must answer 401.
            var reply = await _program.CreateClient().GetAsync("api/ModuleApproval/AllModules/M001");
            Assert.Equal(HttpStatusCode.Unauthorized, reply.StatusCode);
        }

        [Fact]
        public async Task Approval_ranking_and_banks_come_from_their_tables()
        {
            var client = _program.CreateClient();
            var banks = JObject.Parse(await client.GetStringAsync("api/General/Banks"));
            Assert.True((bool)banks["succeeded"]);
            // Expects the Bank table to be empty at this point, so no bank may be stored in the
            // shared database before this test runs.
            Assert.Empty(banks["data"]);

            // The scope and its context are disposed once the rows are saved, before the requests
            // below read them.
            using (var scope = _program.Services.CreateScope())
            {
                var db = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
                db.ApprovalRanking.AddRange(new ApprovalRank { Name = "Checker" }, new ApprovalRank { Name = "Authorizer" });
                db.Bank.Add(new Bank { Name = "First Bank", Code = "011" });
                await db.SaveChangesAsync();
            }

            var ranks = JObject.Parse(await client.GetStringAsync("api/General/ApprovalRanking"));
            Assert.Equal("List retrieved", (string)ranks["message"]);
            // Sorted because the endpoint's order is not part of the check.
            Assert.Equal(new[] { "Authorizer", "Checker" }, ranks["data"].Select(r => (string)r["name"]).OrderBy(n => n));
            banks = JObject.Parse(await client.GetStringAsync("api/General/Banks"));
            // Single requires exactly the one bank seeded above.
            Assert.Equal("011", (string)banks["data"].Single()["code"]);
        }
    }
}
