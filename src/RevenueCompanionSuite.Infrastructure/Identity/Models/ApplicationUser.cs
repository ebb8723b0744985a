/*
 * Adds name, title, department, merchant code and scheme to the Identity user; RoleId and RankId
 * are plain strings, separate from Identity's own user-role link.
 */
using Microsoft.AspNetCore.Identity;

namespace RevenueCompanionSuite.Infrastructure.Identity.Models
{
    public class ApplicationUser : IdentityUser
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string RoleId { get; set; }
        public string RankId { get; set; }
        public string MerchantCode { get; set; }
        public string Title { get; set; }
        public string DepartmentName { get; set; }
        public string Scheme { get; set; }
    }
}
