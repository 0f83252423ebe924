using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class ChallanFacade
    {
        // Stamps the unsent challans that match the condition with this run's RT file number (the
        // stored one plus one), then reads them with the sum of their deductions.
        private const string ReadForOltas =
            "WITH stamped AS (UPDATE challan SET rt_file_no = (SELECT number + 1 FROM rt_file) WHERE NOT oltas_sent {0} " +
            "RETURNING id, major_head, nature_of_payment, rt_file_no) " +
            "SELECT s.id, s.major_head, s.nature_of_payment, s.rt_file_no, SUM(d.amount) AS amount " +
            "FROM stamped s JOIN deduction d ON d.challan_id = s.id " +
            "GROUP BY s.id, s.major_head, s.nature_of_payment, s.rt_file_no ORDER BY s.id";

        /// <summary>
        /// True when a TTUM file was generated today and no OLTAS run followed it.
        /// </summary>
        public bool IsOltasBlocked()
        {
            return (bool)SqlHelper.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM oltas_status WHERE status_date = current_date AND ttum_generated)");
        }

        /// <summary>
        /// The month's deductions without a challan, summed per branch and form type.
        /// </summary>
        public List<TTUM> GetTTUMData(int month, bool flag, int finYear, int bankId, string abConcept, string vendorBranchCode)
        {
            DataTable table = SqlHelper.ExecuteDataTable(
                "SELECT b.id, b.code, b.tds_account, d.form_type, SUM(d.amount) AS amount FROM deduction d JOIN branch b ON b.id = d.branch_id " +
                "WHERE d.month = @p0 AND d.fin_year = @p1 AND d.challan_id IS NULL " +
                "GROUP BY b.id, b.code, b.tds_account, d.form_type ORDER BY b.code, d.form_type", month, finYear);
            List<TTUM> list = new List<TTUM>();
            foreach (DataRow row in table.Rows)
            {
                TTUM ttum = new TTUM();
                ttum.BranchID = (int)row["id"];
                ttum.AccountNo = (string)row["tds_account"];
                ttum.Particular1 = (string)row["code"];
                ttum.Particular2 = (string)row["form_type"];
                ttum.MonthYear = month.ToString();
                ttum.Amount = ((decimal)row["amount"]).ToString("0.00", CultureInfo.InvariantCulture);
                list.Add(ttum);
            }
            return list;
        }

        /// <summary>
        /// The branch, form type and MMYY keys of the deductions without a challan.
        /// </summary>
        public DataTable GetTTUMMonthList(int bankId, string abConcept, string staffBranchCode, string vendorBranchCode)
        {
            return SqlHelper.ExecuteDataTable(
                "SELECT DISTINCT branch_id AS \"BRANCHID\", form_type AS \"FORMTYPE\", " +
                "lpad(month::text, 2, '0') || right((CASE WHEN month <= 3 THEN fin_year + 1 ELSE fin_year END)::text, 2) AS \"MONTHYEAR\" " +
                "FROM deduction WHERE challan_id IS NULL ORDER BY 1, 2, 3");
        }

        /// <summary>
        /// Creates a challan per major head and nature of payment of the month's deductions that
        /// have none, and gives the new challans (ChallanID, ChallanDate, ChallanNo).
        /// </summary>
        public DataTable CreateChallan(int month, int finYear)
        {
            return SqlHelper.ExecuteDataTable(
                "WITH created AS (INSERT INTO challan (major_head, nature_of_payment) " +
                "SELECT DISTINCT major_head, nature_of_payment FROM deduction WHERE month = @p0 AND fin_year = @p1 AND challan_id IS NULL " +
                "ORDER BY major_head, nature_of_payment " +
                "RETURNING id, major_head, nature_of_payment, challan_no, challan_date), " +
                "linked AS (UPDATE deduction d SET challan_id = c.id FROM created c WHERE d.month = @p0 AND d.fin_year = @p1 " +
                "AND d.challan_id IS NULL AND d.major_head = c.major_head AND d.nature_of_payment = c.nature_of_payment) " +
                "SELECT id AS \"ChallanID\", challan_date AS \"ChallanDate\", challan_no AS \"ChallanNo\" FROM created ORDER BY id", month, finYear);
        }

        /// <summary>
        /// Records the transaction on every challan without a number and gives how many. Without a
        /// transaction number a challan is numbered from its id, without a date it is dated today.
        /// </summary>
        public int UpdateNullChallan(string transactionNo, DateTime transactionDate, bool flag, int bankId)
        {
            return SqlHelper.ExecuteNonQuery(
                "UPDATE challan SET challan_no = CASE WHEN @p0 = '' THEN lpad(id::text, 6, '0') ELSE @p0 END, challan_date = @p1, bank_id = @p2 " +
                "WHERE challan_no = ''", transactionNo, transactionDate == DateTime.MinValue ? DateTime.Today : transactionDate, bankId);
        }

        /// <summary>
        /// Deletes the month's OLTAS status, so that TTUM can be generated again, and gives how many rows.
        /// </summary>
        public int ClearTTUM(int month)
        {
            return SqlHelper.ExecuteNonQuery("DELETE FROM oltas_status WHERE month = @p0", month);
        }

        /// <summary>
        /// Deletes the challans without a number; their deductions are freed. True when any was deleted.
        /// </summary>
        public bool DeleteNullChallan()
        {
            return SqlHelper.ExecuteNonQuery("DELETE FROM challan WHERE challan_no = ''") > 0;
        }

        public int GetBulkDedDetailsMonthwiseCount(int month)
        {
            return Convert.ToInt32(SqlHelper.ExecuteScalar("SELECT count(*) FROM deduction WHERE month = @p0", month));
        }

        /// <summary>
        /// Deletes the challans created on the date (dd/MM/yyyy); their deductions are freed.
        /// </summary>
        public int DeleteChallansBasedOnDate(string date)
        {
            return SqlHelper.ExecuteNonQuery("DELETE FROM challan WHERE created_on = @p0", Common.ConvertToDateTime(date).Date);
        }

        /// <summary>
        /// The OLTAS records of the month's challans not yet sent, of the bank or of none yet.
        /// </summary>
        public List<RT01> GetRT01Data(int month, bool flag1, bool flag2, int bankId, string staffBranchCode, string opBranchCode, string abConcept, string vendorBranchCode)
        {
            return ReadRT01(SqlHelper.ExecuteDataTable(string.Format(ReadForOltas,
                "AND COALESCE(bank_id, @p1) = @p1 AND id IN (SELECT challan_id FROM deduction WHERE month = @p0)"), month, bankId));
        }

        /// <summary>
        /// The OLTAS records of all challans not yet sent.
        /// </summary>
        public List<RT01> GetIBOltasfile(string accountNo, bool flag)
        {
            return ReadRT01(SqlHelper.ExecuteDataTable(string.Format(ReadForOltas, "")));
        }

        public void SaveOltasDetails(string details)
        {
            SqlHelper.ExecuteNonQuery("INSERT INTO oltas_details (details) VALUES (@p0)", details);
        }

        private static List<RT01> ReadRT01(DataTable table)
        {
            List<RT01> list = new List<RT01>();
            foreach (DataRow row in table.Rows)
            {
                RT01 rt01 = new RT01();
                rt01.MajorHeadCode = (string)row["major_head"];
                rt01.NatureofPayment = (string)row["nature_of_payment"];
                rt01.RT1FileNumber = (rt01.MajorHeadCode == "0020" ? "C" : "I") + ((int)row["rt_file_no"]).ToString("00000");
                rt01.TotalAmountpaid = Convert.ToDouble(row["amount"]);
                list.Add(rt01);
            }
            return list;
        }
    }
}
