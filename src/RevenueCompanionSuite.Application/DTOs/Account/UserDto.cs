namespace RevenueCompanionSuite.Application.DTOs.Account
{
    /// <summary>
    /// A user of the Identity database, by the names the callers show.
    /// </summary>
    public class UserDto
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
