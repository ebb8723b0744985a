namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    /// <summary>
    /// A tax line of a payment change, by its tax code.
    /// </summary>
    public class ModificationTaxLine
    {
        public string TaxCode { get; set; }
        public int TaxTypeId { get; set; }
    }

    /// <summary>
    /// The tax types a tax line's code is looked up in; none is held here.
    /// </summary>
    public class GetTaxType : List<ModificationTaxLine>
    {
    }
}
