/*
 * Looks up one module's approval setting by reading a matching ModuleApprovalConfig row from the
 * injected application context.
 */
using System;
using System.Threading.Tasks;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace RevenueCompanionSuite.Infrastructure.Persistence {
    /// <summary>
    /// get the approval configuration setting from the module Approval table
    /// </summary>
    public class GetModuleApprovalConfig {
        private readonly ApplicationDbContext _context;
        public GetModuleApprovalConfig(ApplicationDbContext context) {
            _context = context;
        }

        public async Task<object> GetApprovalModuleSetting(int ModuleId) {
            try {
                // Returns null when no row matches; if several match, any one may return since no
                // ordering applies.
                return await _context.ModuleApprovalConfig.Where(x => x.ModuleId == ModuleId).FirstOrDefaultAsync();

            } catch (Exception) { throw; }

        }
    }
}
