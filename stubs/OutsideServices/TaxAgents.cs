// Payer registration stand-in for the tax-agent part: the PayerRegistration paths that
// TaxAgentRepository calls under ExternalLinks:PayerServiceUrl. It holds the agents and their
// transactions put in through POST /api/PayerRegistration/seed-tax-agents, and the mappings and
// mergers the program sends; every list and summary is computed from them.
namespace OutsideServices
{
    public record TaxAgent(string TaxAgentReferenceNumber, string TaxAgentTIN, bool IsMain, DateTime DateCreated);
    public record AgentTransaction(string AgentUtin, string Kind, string Reference, decimal Amount, int Year);
    public record TaxAgentSeed(List<TaxAgent> Agents, List<AgentTransaction> Transactions);
    public record TaxAgentMapping(string MainTaxAgentTIN, string BranchTaxAgentTIN);
    public record TaxAgentMerger(string MergeToAgentUtin, List<string> AgentUtins, string CreatedBy);
    public record MergedTaxAgent(string AgentUtin, string MergeToAgentUtin, string CreatedBy, DateTime DateCreated);

    public static class TaxAgents
    {
        public static void MapTaxAgents(this WebApplication app)
        {
            var agents = new List<TaxAgent>();
            var transactions = new List<AgentTransaction>();
            var mainOfBranch = new Dictionary<string, string>();
            var merged = new List<MergedTaxAgent>();
            var api = app.MapGroup("/api/PayerRegistration");

            IResult Reply(object data, string message = null) => Results.Ok(new { succeeded = true, message, data });
            IResult Fail(string message) => Results.BadRequest(new { succeeded = false, message });
            TaxAgent Agent(string tin) => agents.FirstOrDefault(a => a.TaxAgentTIN == tin);
            // A main agent's reports cover the main agent itself and the branches mapped to it.
            IEnumerable<AgentTransaction> Under(string mainTin, string kind) => transactions.Where(t => t.Kind == kind
                && (t.AgentUtin == mainTin || mainOfBranch.GetValueOrDefault(t.AgentUtin ?? "") == mainTin));
            IResult Summary(string mainTin, string kind)
            {
                lock (agents)
                    return Reply(Under(mainTin, kind).GroupBy(t => t.AgentUtin)
                        .Select(g => new { AgentUtin = g.Key, TransactionCount = g.Count(), TotalAmount = g.Sum(t => t.Amount) }).ToList());
            }
            IResult Details(string mainTin, string kind, int? year = null)
            {
                lock (agents)
                    return Reply(Under(mainTin, kind).Where(t => year == null || t.Year == year).ToList());
            }

            api.MapPost("seed-tax-agents", (TaxAgentSeed seed) =>
            {
                lock (agents)
                {
                    agents.AddRange(seed.Agents ?? new());
                    transactions.AddRange(seed.Transactions ?? new());
                }
                return Results.NoContent();
            });
            api.MapGet("get-main-tax-agents", () => { lock (agents) return Reply(agents.Where(a => a.IsMain).ToList()); });
            api.MapGet("get-branch-tax-agents", () => { lock (agents) return Reply(agents.Where(a => !a.IsMain).ToList()); });

            api.MapPost("tax-agent-mapping", (List<TaxAgentMapping> model) =>
            {
                lock (agents)
                {
                    foreach (var m in model)
                    {
                        if (Agent(m.MainTaxAgentTIN)?.IsMain != true) return Fail($"{m.MainTaxAgentTIN} is not a main tax agent");
                        if (Agent(m.BranchTaxAgentTIN)?.IsMain != false) return Fail($"{m.BranchTaxAgentTIN} is not a branch tax agent");
                        if (mainOfBranch.ContainsKey(m.BranchTaxAgentTIN) || model.Count(x => x.BranchTaxAgentTIN == m.BranchTaxAgentTIN) > 1)
                            return Fail($"{m.BranchTaxAgentTIN} is already mapped");
                    }
                    foreach (var m in model) mainOfBranch[m.BranchTaxAgentTIN] = m.MainTaxAgentTIN;
                    return Reply(null, $"{model.Count} branch tax agent(s) mapped");
                }
            });
            api.MapGet("get-mapped-agents", (string mainTaxAgentTin = null) =>
            {
                lock (agents)
                    return Reply(mainOfBranch.Where(m => m.Value == mainTaxAgentTin).Select(m => new { TaxAgentTIN = m.Key }).ToList());
            });
            api.MapPost("unMap-branch-tax-agent", (List<string> branchTaxAgentTin) =>
            {
                lock (agents)
                {
                    var unmapped = branchTaxAgentTin.Count(mainOfBranch.Remove);
                    return unmapped == 0 ? Fail("None of these branch tax agents is mapped") : Reply(null, $"{unmapped} branch tax agent(s) unmapped");
                }
            });

            api.MapPost("tax-agent-merger", (TaxAgentMerger model) =>
            {
                lock (agents)
                {
                    if (Agent(model.MergeToAgentUtin) == null) return Fail($"{model.MergeToAgentUtin} is not a tax agent");
                    if (model.AgentUtins == null || model.AgentUtins.Count == 0) return Fail("No tax agent to merge");
                    var unknown = model.AgentUtins.FirstOrDefault(u => Agent(u) == null || u == model.MergeToAgentUtin);
                    if (unknown != null) return Fail($"{unknown} cannot be merged into {model.MergeToAgentUtin}");
                    merged.AddRange(model.AgentUtins.Select(u => new MergedTaxAgent(u, model.MergeToAgentUtin, model.CreatedBy, DateTime.Now)));
                    return Reply(null, $"{model.AgentUtins.Count} tax agent(s) merged into {model.MergeToAgentUtin}");
                }
            });
            api.MapGet("get-merged-taxagent-report", () => { lock (agents) return Reply(merged.ToList()); });

            api.MapGet("get-assessment-list-details", (string mainTaxAgentTin = null) => Details(mainTaxAgentTin, "Assessment"));
            api.MapGet("get-assessment-Summary-details", (string mainTaxAgentTin = null) => Summary(mainTaxAgentTin, "Assessment"));
            api.MapGet("get-collection-Summary-details", (string mainTaxAgentTin = null) => Summary(mainTaxAgentTin, "Collection"));
            api.MapGet("get-agent-collection-details", (string mainTaxAgentTin = null) => Details(mainTaxAgentTin, "Collection"));
            api.MapGet("get-annual-return-Summary-details", (string mainTaxAgentTin = null) => Summary(mainTaxAgentTin, "AnnualReturn"));
            api.MapGet("get-normalization-Summary-details", (string mainTaxAgentTin = null) => Summary(mainTaxAgentTin, "Normalization"));
            api.MapGet("get-agent-normalization-details", (string mainTaxAgentTin = null) => Details(mainTaxAgentTin, "Normalization"));
            api.MapGet("get-agent-annual-return-details", (string mainTaxAgentTin = null, string year = null) =>
                Details(mainTaxAgentTin, "AnnualReturn", int.TryParse(year, out var y) ? y : null));
        }
    }
}
