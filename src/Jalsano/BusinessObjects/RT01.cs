using System.Globalization;

namespace Jalsano.TDS.BusinessObjects
{
    /// <summary>
    /// The OLTAS challan record of one challan. Fields are '^'-delimited; RT1FileNumber ("C" or "I" and
    /// the RT file number) always stands as a field of its own.
    /// </summary>
    public class RT01
    {
        public string RT1FileNumber { get; set; }
        public string MajorHeadCode { get; set; }
        public string NatureofPayment { get; set; }
        public string UserID { get; set; }
        public string FinancialYear { get; set; }
        public double TotalAmountpaid { get; set; }
        public bool IsJK { get; set; }
        public bool IsSBP { get; set; }

        private string Amount
        {
            get { return TotalAmountpaid.ToString("0.00", CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Record type, bank code (J&amp;K's when IsJK), file number, major head, nature, amount.
        /// </summary>
        public override string ToString()
        {
            return string.Join("^", "01", IsJK ? "632" : "029", RT1FileNumber, MajorHeadCode, NatureofPayment, Amount);
        }

        public string ToStringJK()
        {
            return string.Join("^", "01", RT1FileNumber, MajorHeadCode, Amount);
        }

        /// <summary>
        /// Financial year first; with IsSBP the line ends with the user who made it.
        /// </summary>
        public string ToStringBOM()
        {
            return string.Join("^", FinancialYear, RT1FileNumber, MajorHeadCode, NatureofPayment, Amount) + (IsSBP ? "^" + UserID : "");
        }

        public string ToStringTMB()
        {
            return string.Join("^", RT1FileNumber, NatureofPayment, MajorHeadCode, Amount);
        }

        public string ToStringKB()
        {
            return string.Join("^", RT1FileNumber, MajorHeadCode, NatureofPayment, Amount);
        }
    }
}
