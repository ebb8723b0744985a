namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// The roles by name, as the signed-in user's role claim carries them; the number is the
    /// RoleId that Sp_Dashboard receives.
    /// </summary>
    public enum Roles
    {
        Administrator,
        Initiator,
        Validator,
        Authorizer,
        Admin,
        Maker,
        Checker,
        MERCHANT
    }
}
