/*
 * Checks the TTUM file that Generate TTUM writes for different bank formats. Each test resets,
 * seeds deductions and clicks once with pool account POOL0001. It then reads the output back from
 * the Oltas folder by pattern, unzipping TMB output and opening the CB workbook with NPOI.
 */
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace TdsWeb.Tests
{
    public class TtumTests
    {
        [Fact]
        public void DefaultBankDebitsEachBranchAndFormTypeAndCreditsTheirSum()
        {
            Site.Reset();
            Site.Deduct(1, 12, "26Q", "94A", "0020", 1000.50m);
            Site.Deduct(1, 12, "26Q", "94C", "0021", 200m);
            Site.Deduct(1, 12, "24Q", "92B", "0021", 300.25m);
            Site.Deduct(2, 12, "26Q", "94A", "0020", 400m);
            // A November deduction, which the December run must leave out.
            Site.Deduct(2, 11, "26Q", "94A", "0020", 999m);

            Browser browser = new Browser("").Click("btnGenerateTTUM", "txtAccountNo", "POOL0001");

            // Branch 1 is debited per form type, 24Q first with 300.25, then 26Q with 1000.50 +
            // 200 = 1200.50; branch 2 gets 400. Amounts are in paise over 18 digits, so 300.25
            // becomes 30025 zero-padded. The pool credit is their sum, 1900.75.
            Assert.Equal(new[]
            {
                "004510001       D" + Site.Today + "000000000000030025" + "00451226".PadRight(30) + "24Q".PadRight(20),
                "004510001       D" + Site.Today + "000000000000120050" + "00451226".PadRight(30) + "26Q".PadRight(20),
                "007820002       D" + Site.Today + "000000000000040000" + "00781226".PadRight(30) + "26Q".PadRight(20),
                "POOL0001        C" + Site.Today + "000000000000190075" + "Harbor Street".PadRight(50)
            }, Site.Lines("TTUM_*.VAL"));
            Assert.Equal("Download TTUM File", browser.Text("hlinkDownloadTTUM"));
            // After TTUM the default flow expects Create next and closes TTUM.
            Assert.True(browser.Enabled("btnCreate") && browser.Shows("txtTransactionNo") && !browser.Enabled("btnGenerateTTUM"));
        }

        [Fact]
        public void SecondRunOnTheSameDayIsRefused()
        {
            Site.Reset();
            Site.Deduct(1, 12, "26Q", "94A", "0020", 100m);
            new Browser("").Click("btnGenerateTTUM", "txtAccountNo", "POOL0001");
            // Deleting the written file shows the refusal does not depend on that file being
            // present.
            File.Delete(Site.File("TTUM_*.VAL"));

            Browser again = new Browser("").Click("btnGenerateTTUM", "txtAccountNo", "POOL0001");

            Assert.Equal(new[] { "TTUM has been Generated already for the day.\\nCannot Generate" }, again.Alerts);
            // The refused run writes nothing.
            Assert.Empty(Directory.GetFiles(Site.Oltas));
        }

        [Fact]
        public void MonthsOfJanuaryToMarchJoinOnTheNextCalendarYear()
        {
            Site.Reset();
            // Month 2 of fin year 2026 is February of the next calendar year, as the debit
            // narration shows with 2027.
            Site.Deduct(1, 2, "26Q", "94A", "0020", 100m);

            new Browser("OBC").Click("btnGenerateTTUM", "ddlMonth", "2", "txtAccountNo", "POOL0001");

            Assert.Equal(new[] { "004510001|0045|INR|100.00|D|0045-26Q-Feb2027| ", "POOL0001|9996|INR|100.00|C|9996-Credit| " }, Site.Lines("TTUM_*.VAL"));
        }

        [Theory]
        [InlineData("Synd", "GEFU*.VAL", "3000000001000000000012345000000001000000000012345")]
        [InlineData("CBI", "TTUM_*.VAL", "000000000POOL000101{date}0000000000012345        eTDS Cr             ")]
        [InlineData("KB", "TTUM_*.DAT", "006POOL0001        001     C           123.45{date}eTDS                                    ")]
        [InlineData("UCO", "TTUM_*.VAL", "003POOL0001        7101    C           123.45{date}To TR TDS to HO Fin Pool DEC26          ")]
        [InlineData("KGSGB", "TTUM_*.VAL", "POOL0001,C,123.45,TDS PARKING ACCOUNT HO,DEC26,,")]
        [InlineData("JK", "TTUM_*.txt", "POOL0001        INRPOOL    C           123.45TDS of 12-2026 for 0045       ")]
        public void EachFormatCreditsThePoolAccountInItsAmountRule(string bank, string file, string credit)
        {
            Site.Reset();
            Site.Deduct(1, 12, "26Q", "94A", "0020", 123.45m);

            new Browser(bank).Click("btnGenerateTTUM", "txtAccountNo", "POOL0001");

            string[] lines = Site.Lines(file);
            // Checks only the start of the last line, the pool credit; the date placeholder
            // becomes today's ddMMyyyy.
            Assert.StartsWith(credit.Replace("{date}", Site.Today), lines[lines.Length - 1]);
        }

        [Fact]
        public void CbWritesTheFundTransferSheetFromTheTemplate()
        {
            Site.Reset();
            Site.Deduct(1, 12, "26Q", "94A", "0020", 123.45m);

            new Browser("CB").Click("btnGenerateTTUM", "txtAccountNo", "POOL0001");

            using (FileStream file = File.OpenRead(Site.File("FUNDTRANSFER_*.xls")))
            {
                ISheet sheet = new HSSFWorkbook(file).GetSheet("TTUM");
                // LastRowNum is zero-based, so 1 means the header row plus one data row.
                Assert.Equal(1, sheet.LastRowNum);
                Assert.Equal("FromDP", sheet.GetRow(0).GetCell(0).StringCellValue);
                string[] cells = new string[6];
                for (int i = 0; i < 6; i++)
                {
                    cells[i] = sheet.GetRow(1).GetCell(i).StringCellValue;
                }
                // The branch code 0045 appears without its leading zeros in the first cell.
                Assert.Equal(new[] { "45", "004510001", "123.45", "7101", "2601", "TDS Pool Transfer" }, cells);
            }
        }

        [Fact]
        public void TmbWritesOneFilePerFormTypeEvenWhenOneContainsAnother()
        {
            Site.Reset();
            // 26QI begins with 26Q, yet the 26Q file must still hold only branch 2's row.
            Site.Deduct(1, 12, "26QI", "94A", "0020", 700m);
            Site.Deduct(2, 12, "26Q", "94A", "0020", 400.40m);

            Browser browser = new Browser("TMB").Click("btnGenerateTTUM", "txtAccountNo", "POOL0001");

            var files = Site.Zip("TTUM_*.zip");
            string day = Site.Today.Remove(4, 2);
            Assert.Equal(2, files.Count);
            // This format writes 400.40 as 400, and the credit line leaves the branch field empty.
            Assert.Equal("007820002|D|400|" + Site.Today + "|0078|Tds remittance for DEC -26\nPOOL0001|C|400|" + Site.Today + "||Tds remittance for DEC -26\n",
                         files["TTUM_26Q_" + day + ".DAT"]);
            Assert.StartsWith("004510001|D|700|", files["TTUM_26QI_" + day + ".DAT"]);
            // TMB skips the Create step: OLTAS opens straight after TTUM.
            Assert.True(browser.Enabled("btnGenerateOltas") && !browser.Shows("txtTransactionNo"));
        }
    }
}
