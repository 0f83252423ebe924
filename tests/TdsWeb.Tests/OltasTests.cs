/*
 * Checks the OLTAS files each bank format writes once challans exist: their lines, names and zip
 * entries, and the marks that keep challans from being sent twice. Most tests seed four December
 * deductions over major heads 0020 and 0021 and run TTUM, adding Create for UBI and JK, before
 * clicking Generate Oltas. Site then reads the files back by pattern from the Oltas folder.
 */
using System.Linq;
using Xunit;

namespace TdsWeb.Tests
{
    public class OltasTests
    {
        /// <summary>
        /// Today is ddMMyyyy; removing two characters at index 4 drops the century digits, leaving
        /// ddMMyy for the file names.
        /// </summary>
        private static readonly string Day = Site.Today.Remove(4, 2);

        /// <summary>
        /// Branches 1 and 2 both deduct 94A on 0020, so they meet in one challan of 1000.50 + 400 =
        /// 1400.50. Major head 0021 has two natures, 92B with 300.25 and 195 with 50, summing to
        /// 350.25.
        /// </summary>
        private static void SeedBothMajorHeads()
        {
            Site.Reset();
            Site.Deduct(1, 12, "26Q", "94A", "0020", 1000.50m);
            Site.Deduct(2, 12, "26Q", "94A", "0020", 400m);
            Site.Deduct(1, 12, "24Q", "92B", "0021", 300.25m);
            Site.Deduct(2, 12, "27Q", "195", "0021", 50m);
        }

        private static Browser ThroughCreate(string bank)
        {
            SeedBothMajorHeads();
            return new Browser(bank).Click("btnGenerateTTUM", "txtAccountNo", "POOL0001")
                                    .Click("btnCreate", "txtTransactionNo", "TXN991", "txtTransactionDate", "10/12/2026");
        }

        [Fact]
        public void UbiWritesRt01AndSummaryLinesFromTheMonthsChallans()
        {
            Browser browser = ThroughCreate("UBI").Click("btnGenerateOltas");

            // One RT01 line per challan, with serial 00001 for each major head behind prefix C or
            // I. The summary lines then give per major head the challan count and total: 1 and
            // 1400.50 for 0020, 2 and 350.25 for 0021.
            string[] rt01 = { "01^029^C00001^0020^94A^1400.50", "01^029^I00001^0021^195^50.00", "01^029^I00001^0021^92B^300.25" };
            Assert.Equal(rt01.Concat(new[] { "04^029^0660^0020^" + Day + "^1^1400.50^0^0^0.00^^0001", "04^029^0660^0021^" + Day + "^2^350.25^0^0^0.00^^0001" }),
                         Site.Lines(Day + "30.029"));
            Assert.Equal(rt01.Concat(new[] { "02^029^0179^722008^0020^C00001^" + Day + "^1^1400.50", "02^029^0179^722008^0021^I00001^" + Day + "^2^350.25" }),
                         Site.Lines("C7220080290179" + Day + "32.txt"));
            Assert.Equal(new[] { "DedCha_" + Day + ".txt" }, Site.Zip("DedCha_*.zip").Keys);
            // All three challans are marked sent, the flag a later run filters on.
            Assert.Equal(3L, Site.Scalar("SELECT count(*) FROM challan WHERE oltas_sent"));
            Assert.True(browser.Shows("hlnkDownloadRT02") && browser.Shows("hlnDownloadRT") && browser.Shows("hlinkDownloadText"));
        }

        [Fact]
        public void UbiRunOnAMonthWithoutChallansLeavesItsFilesFreeForTheNextRun()
        {
            // November has no deductions, so the run creates the file but leaves it empty; Lines
            // would throw if the file were missing.
            Browser browser = ThroughCreate("UBI").Click("btnGenerateOltas", "ddlMonth", "11");
            Assert.Empty(Site.Lines(Day + "30.029"));

            // The December run must write its five lines under the same name; File uses Single, so
            // a second matching file would fail the test.
            browser.Click("btnGenerateOltas");

            Assert.Equal(5, Site.Lines(Day + "30.029").Length);
            Assert.Equal(5, Site.Lines("C7220080290179" + Day + "32.txt").Length);
        }

        [Fact]
        public void JkReplacesTheScrollNumbersWithTheTypedNumbers()
        {
            Browser browser = ThroughCreate("JK");
            Assert.Equal("Companies Index No", browser.Text("lblAcc"));

            browser.Click("btnGenerateOltas", "txtAccountNo", "12", "txtIndividuals", "34");

            Assert.Equal(new[] { "01^632^C12^0020^94A^1400.50", "01^632^I34^0021^195^50.00", "01^632^I34^0021^92B^300.25",
                                 "04^632^0298^0020^" + Day + "^1^1400.50^0^0^0.00^^0001", "04^632^0298^0021^" + Day + "^2^350.25^0^0^0.00^^0001" },
                         Site.Lines(Day + "30.632"));
            // Day followed by any four characters picks the second JK file, which keeps only
            // prefix, number, major head and amount.
            Assert.Equal(new[] { "01^C12^0020^1400.50", "01^I34^0021^50.00", "01^I34^0021^300.25" }, Site.Lines(Day + "????.txt"));
        }

        [Fact]
        public void TmbSplitsDtaxFilesAt500RowsPerNatureOfPayment()
        {
            Site.Reset();
            // Seeds 501 challans of 194A on 0021 and one of 94A on 0020, each with a deduction of
            // 10 linked by id, so no Create step is needed before OLTAS.
            Site.Execute("INSERT INTO challan (major_head, nature_of_payment) SELECT '0021', '194A' FROM generate_series(1, 501); " +
                         "INSERT INTO challan (major_head, nature_of_payment) VALUES ('0020', '94A'); " +
                         "INSERT INTO deduction (branch_id, fin_year, month, form_type, nature_of_payment, major_head, amount, challan_id) " +
                         "SELECT 1, 2026, 12, '26Q', nature_of_payment, major_head, 10, id FROM challan");

            new Browser("TMB").Click("btnGenerateTTUM", "txtAccountNo", "POOL0001").Click("btnGenerateOltas", "txtAccountNo", "POOL0001");

            var files = Site.Zip(Site.Today + ".zip");
            // 194A overflows 500 rows into a second file numbered 02, while 94A fits in file 01.
            Assert.Equal(new[] { "Dtax_194A_" + Day + "01.txt", "Dtax_194A_" + Day + "02.txt", "Dtax_94A_" + Day + "01.txt" }, files.Keys.OrderBy(k => k));
            // Every row carries the same serial I00001, so counting matching lines counts rows:
            // 500 of the 501 land in file 01 and the last one in file 02.
            Assert.Equal(500, files["Dtax_194A_" + Day + "01.txt"].Split('\n').Count(line => line == "I00001^194A^0021^10.00"));
            Assert.Equal("I00001^194A^0021^10.00\n", files["Dtax_194A_" + Day + "02.txt"]);
            Assert.Equal("C00001^94A^0020^10.00\n", files["Dtax_94A_" + Day + "01.txt"]);
        }

        [Fact]
        public void EachRunTakesTheNextRtFileNumberAndOnlyTheUnsentChallans()
        {
            SeedBothMajorHeads();
            Browser browser = new Browser("KB").Click("btnGenerateTTUM", "txtAccountNo", "POOL0001").Click("btnGenerateOltas");
            Assert.Equal(3, Site.Zip(Site.Today + ".zip").Count);
            // Added after the first run, this 94C deduction is the only unsent one. The second
            // run's zip replaces the first under today's name and holds just it, with serial
            // I00002.
            Site.Deduct(1, 12, "26Q", "94C", "0021", 75m);

            browser.Click("btnGenerateOltas");

            var files = Site.Zip(Site.Today + ".zip");
            Assert.Equal(new[] { "Dtax_94C_" + Day + "01.txt" }, files.Keys);
            Assert.Equal("I00002^0021^94C^75.00\n", files["Dtax_94C_" + Day + "01.txt"]);
            // Each run takes the next RT file number, counting up from the 0 that Reset sets.
            Assert.Equal(2, Site.Scalar("SELECT number FROM rt_file"));
        }
    }
}
