/*
 * Drives the challan step of the page, which follows a TTUM run: creating challans from a
 * transaction number and date, clearing TTUM data, and the two cancel paths. Each test resets the
 * database and files and seeds deductions for branches 1 and 2. It then clicks through a Browser
 * and checks the alerts, the rows Site reads back, and which controls the page shows or enables.
 */
using System;
using Xunit;

namespace TdsWeb.Tests
{
    public class ChallanTests
    {
        /// <summary>
        /// Leaves the page where Create, Clear and Cancel can be clicked: one December deduction on
        /// major head 0020 and one on 0021, then a TTUM run for the given bank. An empty bank means
        /// no hdnIs flag is sent as 1.
        /// </summary>
        private static Browser AfterTtum(string bank)
        {
            Site.Reset();
            Site.Deduct(1, 12, "26Q", "94A", "0020", 1000.50m);
            Site.Deduct(2, 12, "27Q", "195", "0021", 50m);
            return new Browser(bank).Click("btnGenerateTTUM", "txtAccountNo", "POOL0001");
        }

        [Fact]
        public void CreateRecordsTheTransactionOnTheMonthsChallans()
        {
            Browser browser = AfterTtum("UBI");

            // The date is typed as dd/MM/yyyy, and the next assertion expects it stored in ISO
            // form. It lands on two challan rows because the two deductions differ in major head
            // and nature.
            browser.Click("btnCreate", "txtTransactionNo", "TXN991", "txtTransactionDate", "10/12/2026");

            Assert.Equal(new[] { "Updated Successfully." }, browser.Alerts);
            Assert.Equal(2L, Site.Scalar("SELECT count(*) FROM challan WHERE challan_no = 'TXN991' AND challan_date = '2026-12-10' AND bank_id = 1"));
            Assert.Equal(0L, Site.Scalar("SELECT count(*) FROM deduction WHERE challan_id IS NULL"));
            // After Create the flow moves on: OLTAS opens, the transaction inputs are gone and
            // TTUM stays closed.
            Assert.True(browser.Enabled("btnGenerateOltas") && !browser.Shows("txtTransactionNo") && !browser.Enabled("btnGenerateTTUM"));
        }

        [Fact]
        public void CreateRefusesAnEmptyTransactionForTheBanksThatNeedOne()
        {
            Browser browser = AfterTtum("UBI");

            // An empty date alone is enough to refuse; nothing is written and Create stays
            // clickable for a retry.
            browser.Click("btnCreate", "txtTransactionNo", "TXN991", "txtTransactionDate", "");

            Assert.Equal(new[] { "Please specify the Transaction No and Transaction Date" }, browser.Alerts);
            Assert.Equal(0L, Site.Scalar("SELECT count(*) FROM challan"));
            Assert.True(browser.Enabled("btnCreate"));
        }

        [Fact]
        public void ClearLetsTtumRunAgainTheSameDay()
        {
            Browser browser = AfterTtum("");

            browser.Click("btnClearOltas");

            Assert.Equal(new[] { "TTUM Data cleared Successfully" }, browser.Alerts);
            Assert.False(browser.Shows("hlinkDownloadTTUM"));
            // The default format refuses a second TTUM on the same day (see
            // SecondRunOnTheSameDayIsRefused), so this run passing with no alert shows that Clear
            // lifted that block.
            browser.Click("btnGenerateTTUM", "txtAccountNo", "POOL0001");
            Assert.Empty(browser.Alerts);
            Assert.Equal("Download TTUM File", browser.Text("hlinkDownloadTTUM"));
        }

        [Fact]
        public void CancelProcessDeletesTheChallansWithoutANumber()
        {
            Browser browser = AfterTtum("UBI");
            // RESTART IDENTITY in Reset makes these challans ids 1 and 2. Setting challan_id to
            // the deduction's own id therefore links deduction 1 to the challan with an empty
            // number and deduction 2 to TXN7.
            Site.Execute("INSERT INTO challan (major_head, nature_of_payment, challan_no) VALUES ('0020', '94A', ''), ('0021', '195', 'TXN7'); " +
                         "UPDATE deduction SET challan_id = id");

            browser.Click("btnCancelProcess");

            Assert.Equal(new[] { "Process Cancelled Sucessfully" }, browser.Alerts);
            // Only the numbered challan survives, and only deduction 1 loses its link, which the
            // next line counts.
            Assert.Equal("TXN7", Site.Scalar("SELECT string_agg(challan_no, ',') FROM challan"));
            Assert.Equal(1L, Site.Scalar("SELECT count(*) FROM deduction WHERE challan_id IS NULL"));
            Assert.Equal(2, Site.Scalar("SELECT status FROM section_status"));
            Assert.False(browser.Shows("btnGenerateTTUM") || browser.Shows("hlinkDownloadTTUM") || browser.Shows("txtAccountNo"));
        }

        [Fact]
        public void BomCancelsTheChallansGeneratedOnTheTypedDate()
        {
            Browser browser = AfterTtum("BOM").Click("btnGenerateOltas");
            Assert.Equal(new[] { "2026^C00001^0020^94A^1000.50^1", "2026^I00001^0021^195^50.00^1" }, Site.Lines("Dtax_*.txt"));

            // A date on which nothing was generated gives the no-record alert and closes the
            // cancel popup.
            browser.Click("btnCancelProcess").Click("btnCancelPopUp", "txtChalGenDate", "01/01/2026", "txtCancelReason", "test");
            Assert.Equal(new[] { "No record(s) found for the given date." }, browser.Alerts);
            Assert.False(browser.Shows("txtChalGenDate"));

            // Today's date matches the challans just generated; the padded reason is expected back
            // trimmed in the audit text.
            browser.Click("btnCancelProcess").Click("btnCancelPopUp", "txtChalGenDate", DateTime.Now.ToString("dd/MM/yyyy"), "txtCancelReason", " wrong month ");

            // The alert text is read from the script source, so the newline shows as backslash-n.
            Assert.Equal(new[] { "Cancellation process completed successfully.\\n2 challan(s) deleted." }, browser.Alerts);
            Assert.Equal(0L, Site.Scalar("SELECT count(*) FROM challan"));
            Assert.Equal("CHAPAYCANUPD 1 Challans deleted for Date " + DateTime.Now.ToString("dd/MM/yyyy") + ". Deleted Record Count : 2. Reason specified : wrong month",
                         Site.Scalar("SELECT code || ' ' || user_id || ' ' || text FROM data_audit"));
        }
    }
}
