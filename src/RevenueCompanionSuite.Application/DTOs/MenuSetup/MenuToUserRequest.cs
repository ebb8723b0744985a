/*
 * Assigns a list of menu identifiers, given as strings, to one user.
 */
namespace RevenueCompanionSuite.Application.DTOs.MenuSetup;

public class MenuToUserRequest
{
    public string UserId { get; set; }
    public List<string> Menus { get; set; }
}
