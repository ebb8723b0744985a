/*
 * Exercises the module-approval endpoints: approval settings per module, the modules grid, the
 * initiator list, and the mapping of supervisors to initiators. Modules, and some settings and
 * mappings, are written straight into the ApplicationDbContext. The endpoints are then called with
 * a signed-in client, and their JSON replies and the stored rows are compared. Post and Get parse
 * the body without checking the HTTP status, so refusals are judged by the statusCode, message and
 * data fields in the body. Module codes and user addresses differ per test because the whole
 * "Program" collection shares one database.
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
    /// Shares the program fixture, and so the database, with the other "Program" collection tests;
    /// they do not run in parallel with each other.
    /// </summary>
    [Collection("Program")]
    public class ModuleApprovalTests
    {
        private readonly ProgramFixture _program;

        public ModuleApprovalTests(ProgramFixture program)
        {
            _program = program;
        }

        private Task<T> InDb<T>(Func<ApplicationDbContext, Task<T>> work) => _program.In(work);

        /// <summary>
        /// Saves at once so the database-generated ModuleId can be returned for use in request
        /// bodies and paths.
        /// </summary>
        private Task<int> AddModule(string code) => InDb(async db =>
        {
            var module = new AppModule { Code = code };
            db.Module.Add(module);
            await db.SaveChangesAsync();
            return module.ModuleId;
        });

        /// <summary>
        /// The reply's status code is not checked: any JSON object body is returned, so error
        /// replies can be asserted on their fields.
        /// </summary>
        private static async Task<JObject> Post(HttpClient client, string path, object body)
        {
            var reply = await client.PostAsJsonAsync($"api/ModuleApproval/{path}", body);
            return JObject.Parse(await reply.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// GetStringAsync throws on a non-success status, so Get is used only where a success reply
        /// is expected.
        /// </summary>
        private static async Task<JObject> Get(HttpClient client, string path) =>
            JObject.Parse(await client.GetStringAsync($"api/ModuleApproval/{path}"));

        [Fact]
        public async Task UpdateCreateModuleApproval_creates_then_updates_the_modules_settings()
        {
            var client = await _program.SignedInClient("ma-setup@example.org");
            var moduleId = await AddModule("MA-SETUP");
            // Kept as one anonymous object so a later with expression can copy it and change only
            // NoOfCheckersRequired.
            var command = new { ModuleId = moduleId, NoOfCheckersRequired = 1, NoOfAuthorizersRequired = 2, ModuleCode = "MA-SETUP", MerchantCode = "M001", IsActive = true, IsApprovalSequence = true };

            var created = await Post(client, "UpdateCreateModuleApproval", command);
            var row = await InDb(db => db.ModuleApprovalConfig.AsNoTracking().SingleAsync(c => c.ModuleId == moduleId));
            // The first call creates the setting. Data carries the new ModuleApprovalId, and
            // CreatedBy holds the signed-in address itself rather than a display name.
            Assert.Equal((row.ModuleApprovalId, "ma-setup@example.org", 2, "M001"), ((int)created["data"], row.CreatedBy, row.NoOfAuthorizersRequired, row.MerchantCode));

            // The same module again, with only the checker count changed from 1 to 3; this time
            // the existing row is expected to be updated.
            var updated = await Post(client, "UpdateCreateModuleApproval", command with { NoOfCheckersRequired = 3 });
            Assert.Equal("Update was successful", (string)updated["message"]);
            // The id is unchanged, so no second setting row was added for the module.
            Assert.Equal(row.ModuleApprovalId, (int)updated["data"]);
            row = await InDb(db => db.ModuleApprovalConfig.AsNoTracking().SingleAsync(c => c.ModuleId == moduleId));
            // The update stores the new checker count and records the signed-in address as
            // UpdatedBy.
            Assert.Equal((3, "ma-setup@example.org"), (row.NoOfCheckersRequired, row.UpdatedBy));
        }

        [Fact]
        public async Task GetModuleSettingById_gives_the_modules_settings()
        {
            var client = await _program.SignedInClient("ma-byid@example.org");
            var moduleId = await AddModule("MA-BYID");
            // Written directly with 4 checkers, 1 authorizer and MappedUsers set, the values the
            // reply must echo.
            await InDb(db => Task.FromResult(db.ModuleApprovalConfig.Add(new ModuleApprovalConfig { ModuleId = moduleId, NoOfCheckersRequired = 4, NoOfAuthorizersRequired = 1, MappedUsers = true })));

            // The path carries the merchant code, then the module id.
            var reply = await Get(client, $"GetModuleSettingById/M001/{moduleId}");
            Assert.Equal("Record Retrieved", (string)reply["message"]);
            Assert.Equal((4, 1, true), ((int)reply["data"]["noOfCheckersRequired"], (int)reply["data"]["noOfAuthorizersRequired"], (bool)reply["data"]["mappedUsers"]));
        }

        [Fact]
        public async Task AllModules_filters_pages_and_counts_the_grid()
        {
            var client = await _program.SignedInClient("ma-grid@example.org");
            var ids = new[] { await AddModule("MA-GRID-1"), await AddModule("MA-GRID-2"), await AddModule("MA-GRID-3") };

            // Only this test's three modules start with MA-GRID.
            var filter = Uri.EscapeDataString("[\"code\",\"startswith\",\"MA-GRID\"]");
            // requireTotalCount=true asks for totalCount in the reply, and take=2 limits the page
            // to two rows.
            var reply = JObject.Parse(await client.GetStringAsync($"api/ModuleApproval/AllModules/M001?filter={filter}&requireTotalCount=true&take=2"));
            // totalCount counts all 3 matches, although only 2 rows are returned.
            Assert.Equal(3, (int)reply["totalCount"]);
            // The page starts with the newest module: the third id, then the second.
            Assert.Equal(new[] { ids[2], ids[1] }, reply["data"].Select(m => (int)m["moduleId"]));
        }

        [Fact]
        public async Task GetAllInitiators_lists_the_users_in_the_Initiator_role()
        {
            var client = await _program.SignedInClient("ma-initiators@example.org");
            var initiator = await _program.AddUser("ma-init-a@example.org", "Initiator");
            var validator = await _program.AddUser("ma-val-a@example.org", "Validator");

            var ids = (await Get(client, "GetAllInitiators"))["data"].Select(u => (string)u["id"]).ToList();
            // The user added with the Initiator role is listed, and the Validator user is not.
            Assert.Contains(initiator, ids);
            Assert.DoesNotContain(validator, ids);
        }

        [Fact]
        public async Task MapUser_and_UnmapUser_link_supervisors_to_an_initiator_once()
        {
            var client = await _program.SignedInClient("ma-map@example.org");
            var initiator = await _program.AddUser("ma-init-b@example.org", "Initiator");
            var authorizer = await _program.AddUser("ma-auth-b@example.org", "Authorizer");
            var validator = await _program.AddUser("ma-val-b@example.org", "Validator");
            // SuperviorUserId is spelled as the request expects. Each SupervisorType is later
            // expected to match the flag set on the stored mapping row.
            var request = new
            {
                InitiatorUserId = initiator,
                SupervisorsDetail = new object[] { new { SuperviorUserId = authorizer, SupervisorType = "Authorizer" }, new { SuperviorUserId = validator, SupervisorType = "Validator" } }
            };

            Assert.Equal("Successful", (string)(await Post(client, "MapUser", request))["message"]);
            // A second identical call also reports success; the row check below shows it added
            // nothing.
            Assert.Equal("Successful", (string)(await Post(client, "MapUser", request))["message"]);
            var rows = await InDb(db => db.UserMapping.AsNoTracking().Where(m => m.InitiatorUserId == initiator).OrderBy(m => m.Id).ToListAsync());
            // Exactly two rows, in insertion order: the authorizer with only
            // IsSupervisorAnAuthorizer set, and the validator with only IsSupervisorAValidator
            // set.
            Assert.Equal(new[] { (authorizer, true, false), (validator, false, true) }, rows.Select(m => (m.SupervisorUserId, m.IsSupervisorAnAuthorizer, m.IsSupervisorAValidator)));

            // Unmap reports 1 in data and leaves no mapping for the initiator, so both supervisors
            // are removed.
            Assert.Equal(1, (int)(await Post(client, "UnmapUser", request))["data"]);
            Assert.False(await InDb(db => db.UserMapping.AnyAsync(m => m.InitiatorUserId == initiator)));
        }

        [Fact]
        public async Task Mapping_lists_give_candidates_mapped_supervisors_and_counts()
        {
            var client = await _program.SignedInClient("ma-lists@example.org");
            await _program.AddUser("ma-admin@example.org", "Administrator");
            var initiator = await _program.AddUser("ma-init-c@example.org", "Initiator");
            var mapped = await _program.AddUser("ma-auth-c@example.org", "Authorizer");
            var free = await _program.AddUser("ma-val-c@example.org", "Validator");
            // Makes the authorizer an existing supervisor of the first initiator.
            await InDb(db => Task.FromResult(db.UserMapping.Add(new UserMapping { InitiatorUserId = initiator, SupervisorUserId = mapped, IsSupervisorAnAuthorizer = true })));

            var candidates = (await Get(client, $"get-userlist-for-map/{initiator}"))["data"].Select(u => (string)u["id"]).ToList();
            // The unmapped validator is a candidate for this initiator.
            Assert.Contains(free, candidates);
            // Its already-mapped supervisor is not, and neither is the initiator itself.
            Assert.DoesNotContain(mapped, candidates);
            Assert.DoesNotContain(initiator, candidates);
            var lone = await _program.AddUser("ma-init-lone@example.org", "Initiator");
            var loneCandidates = (await Get(client, $"get-userlist-for-map/{lone}"))["data"].Select(u => (string)u["id"]).ToList();
            // For an initiator with no mappings, the same authorizer is a candidate again, so the
            // exclusion is per initiator; neither initiator appears in the list.
            Assert.Equal((true, false, false), (loneCandidates.Contains(mapped), loneCandidates.Contains(lone), loneCandidates.Contains(initiator)));

            var supervisors = (await Get(client, $"GetUsersMappedToInitiators/{initiator}"))["data"];
            // The single mapped supervisor is reported with its role name.
            Assert.Equal((mapped, "Authorizer"), ((string)supervisors.Single()["id"], (string)supervisors.Single()["roleName"]));

            // An "=" filter on id narrows the grid to this one initiator.
            var filter = Uri.EscapeDataString($"[\"id\",\"=\",\"{initiator}\"]");
            var initiators = JObject.Parse(await client.GetStringAsync($"api/ModuleApproval/GetAllMappedInitiators?filter={filter}"))["data"];
            // count is the number of supervisors mapped to the initiator, 1 here.
            Assert.Equal(("ma-init-c", 1), ((string)initiators.Single()["firstName"], (int)initiators.Single()["count"]));
        }

        [Fact]
        public async Task Settings_for_an_unknown_module_are_refused_and_not_found()
        {
            var client = await _program.SignedInClient("ma-unknown@example.org");

            // A module id for which no module was created in this test; only two fields are sent.
            var reply = await Post(client, "UpdateCreateModuleApproval", new { ModuleId = 987654, NoOfCheckersRequired = 1 });
            // The refusal is in the body: statusCode 404 and its message.
            Assert.Equal((404, "Module does not exist"), ((int)reply["statusCode"], (string)reply["message"]));
            reply = await Get(client, "GetModuleSettingById/M001/987654");
            // Reading settings for that id gives "Empty Record" with null data.
            Assert.Equal("Empty Record", (string)reply["message"]);
            Assert.Equal(JTokenType.Null, reply["data"].Type);
        }

        [Fact]
        public async Task MapUser_without_supervisors_asks_for_all_fields()
        {
            var client = await _program.SignedInClient("ma-empty@example.org");

            // An empty SupervisorsDetail array, with an initiator id that was never added as a
            // user.
            var reply = await Post(client, "MapUser", new { InitiatorUserId = "ma-nobody", SupervisorsDetail = Array.Empty<object>() });
            // data is -1 on this refusal.
            Assert.Equal((-1, "all fields are required"), ((int)reply["data"], (string)reply["message"]));
        }
    }
}
