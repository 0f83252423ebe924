/*
 * Checks the page as first opened and the TTUM download link. The month list must run through the
 * financial year from April to March. A fresh page shows only the TTUM controls, with OLTAS
 * visible but disabled.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TdsWeb.Tests
{
    public class PageTests
    {
        [Fact]
        public void PageOpensWithTheFinancialYearsMonthsAndTheConfiguredBank()
        {
            Site.Reset();
            Browser browser = new Browser("UBI");

            // Reads value and label from each option tag, so the order checked is the page's own
            // order.
            string[] months = Regex.Matches(browser.Page, "<option[^>]*value=\"(\\d+)\">(\\w+)<").Cast<Match>()
                                   .Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
            Assert.Equal(new[] { "4 April", "5 May", "6 June", "7 July", "8 August", "9 September", "10 October", "11 November",
                                 "12 December", "1 January", "2 February", "3 March" }, months);
            // The constructor's GET sends no bank flags, so this value comes from the page itself.
            // hdnIsJK is present without a value attribute, which Value returns as null.
            Assert.Equal("1", browser.Value("hdnIsUBI"));
            Assert.Null(browser.Value("hdnIsJK"));
            Assert.True(browser.Shows("txtAccountNo") && browser.Enabled("btnGenerateTTUM") && browser.Enabled("btnCancelProcess"));
            Assert.True(browser.Shows("btnGenerateOltas") && !browser.Enabled("btnGenerateOltas"));
            Assert.False(browser.Shows("txtTransactionNo") || browser.Shows("btnCreate") || browser.Shows("btnClearOltas")
                         || browser.Shows("hlinkDownloadTTUM") || browser.Shows("txtChalGenDate"));
        }

        [Fact]
        public void TheTtumLinkSendsTheWrittenFile()
        {
            Site.Reset();
            Site.Deduct(1, 12, "26Q", "94A", "0020", 1000.50m);
            Browser browser = new Browser("").Click("btnGenerateTTUM", "txtAccountNo", "POOL0001");

            // The link's href is followed as a browser would, and the bytes must equal the file on
            // disk, sent as an attachment under its own name.
            byte[] sent = browser.Download("hlinkDownloadTTUM");

            string written = Site.File("TTUM_*.VAL");
            Assert.Equal(File.ReadAllBytes(written), sent);
            Assert.Equal("attachment; filename=" + Path.GetFileName(written), browser.Disposition);
        }
    }
}
