namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// Which table a split payment is read from: the approved splits (SplitReceipt) or those
    /// awaiting approval (TempSplitReceipt).
    /// </summary>
    public enum SplitPaymentTable
    {
        SplitPayment,
        TempSplitPayment
    }
}
