/*
 * Carries payer, revenue type, bank, cheque and settlement data for one payment;
 * ApplicationDbContext and IcmaCollectionContext both map this class, so the same shape is read
 * from either database.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities
{
    /// <summary>
    /// A payment row of ICMA's vehicle and income payment report; the column names are ICMA's.
    /// </summary>
    public class VehicleIncomePaymentReport
    {
        public int Id { get; set; }
        public string MDA_Ref_No { get; set; }
        public string MDA_Name { get; set; }
        public string TIN { get; set; }
        public string Payer_Name { get; set; }
        public string Payer_Address { get; set; }
        public string Doc_No { get; set; }
        public string Collection_Channel { get; set; }
        public string Revenue_Type { get; set; }
        public string Revenue_Subtype { get; set; }
        public DateTime Payment_Date { get; set; }
        public string Batch_No { get; set; }
        /// <summary>
        /// Amount_Paid and Prev_Paid are decimals, so sums over them keep exact currency values.
        /// </summary>
        public decimal Amount_Paid { get; set; }
        /// <summary>
        /// These are three separate flags, and nothing in the code here sets an order among
        /// remitted, verified and settled.
        /// </summary>
        public bool Is_Remitted { get; set; }
        public bool Is_Verified { get; set; }
        public bool Is_Settled { get; set; }
        /// <summary>
        /// Nullable, so a payment can carry no assessment year; readers must allow for null.
        /// </summary>
        public int? Assmnt_Year { get; set; }
        public decimal Prev_Paid { get; set; }
        public string Bank_Branch { get; set; }
        public string Payment_Type { get; set; }
        public string Depositor_Name { get; set; }
        public string Depositor_Address { get; set; }
        public string Owner_Name { get; set; }
        public string Account_Code { get; set; }
        public string Account_Name { get; set; }
        public string Cheque_Serial { get; set; }
        public DateTime? Cheque_Date { get; set; }
        public string Cheque_Bank { get; set; }
        public string Cheque_Branch { get; set; }
    }
}
