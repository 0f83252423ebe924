/*
 * Callers set every property; the two writers then join them with '^' in fixed orders. The totals
 * are the only doubles and always come out with two decimals and a '.' point, so 1234.5 becomes
 * 1234.50 on any server culture.
 */
using System.Globalization;

namespace Jalsano.TDS.BusinessObjects
{
    /// <summary>
    /// The OLTAS summary record of one major head: RT04 (ToString) or RT02 (ToRT02String), '^'-delimited.
    /// </summary>
    public class RT04
    {
        public string RecordType { get; set; }
        public string BankCode { get; set; }
        public string BranchCode { get; set; }
        public string MajorHeadCode { get; set; }
        public string ChallanCount { get; set; }
        public string ErrorChallanCount { get; set; }
        public string ErrorRefundCount { get; set; }
        public string BranchCount { get; set; }
        public string Trans_Date { get; set; }
        public string Refund_Date { get; set; }
        public string ZAOCode { get; set; }
        public string BranchScroll { get; set; }
        public double TotalChallanAmount { get; set; }
        public double TotalRefundAmount { get; set; }

        public override string ToString()
        {
            // Twelve fields. An unset string becomes an empty slot between carets, so the field
            // count stays fixed.
            return string.Join("^", RecordType, BankCode, BranchCode, MajorHeadCode, Trans_Date, ChallanCount,
                               TotalChallanAmount.ToString("0.00", CultureInfo.InvariantCulture), ErrorChallanCount, ErrorRefundCount,
                               TotalRefundAmount.ToString("0.00", CultureInfo.InvariantCulture), Refund_Date, BranchCount);
        }

        public string ToRT02String()
        {
            // Nine fields. ZAOCode and BranchScroll appear only here, and the refund fields only
            // in the RT04 line.
            return string.Join("^", RecordType, BankCode, BranchCode, ZAOCode, MajorHeadCode, BranchScroll, Trans_Date, ChallanCount,
                               TotalChallanAmount.ToString("0.00", CultureInfo.InvariantCulture));
        }
    }
}
