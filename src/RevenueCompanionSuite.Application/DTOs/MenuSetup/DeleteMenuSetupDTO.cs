/*
 * Carries only the id of the menu setup to delete.
 */
namespace RevenueCompanionSuite.Application.DTOs.MenuSetup;

public class DeleteMenuSetupDTO
{
    public int MenuSetupId { get; set; }
}
