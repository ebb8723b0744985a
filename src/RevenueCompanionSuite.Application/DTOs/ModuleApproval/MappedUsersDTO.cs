/*
 * A mapped user with first and last name, role name and an integer Count.
 */
namespace RevenueCompanionSuite.Application.DTOs.ModuleApproval
{
    public class MappedUsersDTO
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string RoleName { get; set; }
        public int Count { get; set; }
    }
}
