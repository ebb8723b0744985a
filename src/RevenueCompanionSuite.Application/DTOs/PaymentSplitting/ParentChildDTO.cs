namespace RevenueCompanionSuite.Application.DTOs.PaymentSplitting
{
    /// <summary>
    /// A split payment and the child payments it was split into.
    /// </summary>
    public class ParentChildDTO
    {
        public ReceiptSplittedResponseDTO Parent { get; set; }
        public List<ReceiptSplittedResponseDTO> Children { get; set; }
    }
}
