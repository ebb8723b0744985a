namespace RevenueCompanionSuite.Application.Constants.Settings
{
    /// <summary>
    /// The sub-modules' ids, as approval records carry them in RequestType.
    /// </summary>
    public static class SubModulesLoad
    {
        public const string VirtualTax = "VirtualTax";
    }
}
