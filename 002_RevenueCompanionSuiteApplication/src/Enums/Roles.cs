namespace RevenueCompanionSuite.Application.Enums
{
    public enum Roles
    {
        Administrator,
        Initiator,
        Validator,
        Authorizer
    }
}
