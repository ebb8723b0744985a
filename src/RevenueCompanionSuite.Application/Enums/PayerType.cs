namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// A payment normalisation request's PayerType: a payer known by UTIN (the DA list) or by TCC
    /// (the AG list).
    /// </summary>
    public enum PayerType
    {
        Utin = 1,
        Tcc = 2
    }
}
