namespace Jalsano.TDS.BusinessObjects
{
    /// <summary>
    /// One line of a TTUM posting file: a debit of a branch's TDS account or the credit of the pool
    /// account. The page fills and pads the fields; each ToString writes one bank's layout of them.
    /// </summary>
    public class TTUM
    {
        public string AccountNo { get; set; }
        public string TranType { get; set; }
        public string Date { get; set; }
        public string MonthYear { get; set; }
        public string Particular1 { get; set; }
        public string Particular2 { get; set; }
        public string Amount { get; set; }
        public int BranchID { get; set; }

        /// <summary>
        /// Fixed width: account (16), type, date, amount, particulars, as the page pads them.
        /// </summary>
        public override string ToString()
        {
            return AccountNo.PadRight(16) + TranType + Date + Amount + Particular1 + Particular2;
        }

        public string ToStringTMB()
        {
            return string.Join("|", AccountNo, TranType, Amount, Date, Particular1, Particular2);
        }

        public string ToStringKGSGB()
        {
            return string.Join(",", AccountNo, TranType, Amount, Date, MonthYear, Particular1, Particular2);
        }

        /// <summary>
        /// Fixed width: account (17, zero-filled), type, date, amount, branch (8), narration (20).
        /// </summary>
        public string ToStringCBI()
        {
            return AccountNo.PadLeft(17, '0') + TranType + Date + Amount + Particular1.PadRight(8) + Particular2.PadRight(20);
        }

        /// <summary>
        /// Fixed width: bank number (3), account (16), branch (8), type, amount (17), date, narration (40).
        /// </summary>
        public string ToStringKB(int bankId)
        {
            return bankId.ToString("000") + AccountNo.PadRight(16) + Particular1.PadRight(8) + TranType + Amount.PadLeft(17) + Date + Particular2.PadRight(40);
        }
    }

    /// <summary>
    /// One row of the fund-transfer sheet; the properties are its columns, in this order.
    /// </summary>
    public class TTUMEXCEL
    {
        public string FromDP { get; set; }
        public string FromGL { get; set; }
        public string Amount { get; set; }
        public string TODP { get; set; }
        public string TOGL { get; set; }
        public string TxnDescription { get; set; }
    }
}
