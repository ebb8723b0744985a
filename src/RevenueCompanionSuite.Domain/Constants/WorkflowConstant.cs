namespace RevenueCompanionSuite.Domain.Constants
{
    /// <summary>
    /// The workflow roles, as the fifth element of the signed-in user's scheme names them.
    /// </summary>
    public static class WorkflowConstant
    {
        public const string Signatory = "Signatory";
        public const string Controller = "Controller";
        public const string Validator = "Validator";
        public const string SuperAdmin = "SuperAdmin";
    }
}
