namespace RevenueCompanionSuite.Domain.Settings
{
    /// <summary>
    /// The modules' codes and ids (settings section "ModuleCode").
    /// </summary>
    public class ModuleCode
    {
    }
}
