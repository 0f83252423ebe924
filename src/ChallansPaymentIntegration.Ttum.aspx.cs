/*
 * Turns a list of TTUM debit records into bank-specific posting files for TDS remittance. Every
 * generator inner-joins TTUMList to the rows of tbl on branch ID, form type (carried in the
 * record's Particular2) and a month key. It writes one debit line per match, plus credit lines for
 * the same money to the account typed in txtAccountNo: one total line per file, or one per debit
 * in the JK layout. The month key and some narratives depend on SessionHelper.Current.FinYear, and
 * the bank-specific wording and codes come from the page's hidden flag fields. Each method opens,
 * writes and closes its own StreamWriter, and the TMB variant also splits output by form type and
 * zips it.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using Jalsano.Framework;
using System.Net.Mail;
using Jalsano.TDS.BusinessObjects;
using NPOI.HSSF.UserModel;
using NPOI.SS.Util;
using System.Web.Security;


public partial class Challan_ChallansPaymentIntegration : BasePage
{
    #region public Methods
    /// <summary>
    /// Builds one posting file per distinct FORMTYPE in tbl and zips them; the zip path is the
    /// returned value. The directory, name and extension of filePath seed every
    /// file name here.
    /// </summary>
    private string GenerateTTUMForTMB(string filePath, List<TTUM> TTUMList, DataTable tbl)
    {
        string dir = Path.GetDirectoryName(filePath);      
        string fname = Path.GetFileNameWithoutExtension(filePath);
        string ext=Path.GetExtension(filePath);
        // The archive sits beside filePath, named from its base name and today's date, so ttum.txt
        // gives ttum_ddMMyy.zip. An archive already there with that name is deleted first.
        string fzip = dir + "\\" + fname + '_' + DateTime.Now.ToString("ddMMyy")+".zip";
        if (File.Exists(fzip)) File.Delete(fzip);
        double amount=0;
        string formTypes="";
        foreach (System.Data.DataRow dr in tbl.AsEnumerable())
        {
            string formType = dr.Field<string>("FORMTYPE");
            // Each form type is listed once; the test compares whole items of the comma list.
            if (!formTypes.Split(',').Contains(formType))
                formTypes=formTypes==""?formType:formTypes+","+ formType;
        }
        using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
        {
            string formTypeFilePath;
            foreach (string ttumformtype in formTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each form type gets its own file in the same folder, named base_formtype_ddMMyy
                // with the original extension.
                formTypeFilePath= dir + "\\" + fname + '_' + ttumformtype +'_' + DateTime.Now.ToString("ddMMyy")+ext; 
                StreamWriter writer = new StreamWriter(formTypeFilePath);
                // Inner join, so a record with no matching row is dropped and a record matching
                // two rows is written twice. The month key pads the record's month to two digits
                // and appends the last two digits of FinYear, or of FinYear + 1 when the month
                // text is exactly "1", "2" or "3". With FinYear "2023", month "4" gives "0423" and
                // month "1" gives "0124". A month already written as "01" fails the exact test and
                // takes the current year.
                List<TTUM> ttumlist = (from tt in TTUMList
                                       join t in tbl.AsEnumerable() on
                                           new { BranchID = tt.BranchID, FormType = tt.Particular2, MonthYear = tt.MonthYear.PadLeft(2, '0') + (tt.MonthYear != "1" && tt.MonthYear != "2" & tt.MonthYear != "3" ? SessionHelper.Current.FinYear.Substring(2, 2) : (Common.ConvertToInt(SessionHelper.Current.FinYear) + 1).ToString().Substring(2, 2)).ToString() }
                                           equals new { BranchID = t.Field<int>("BRANCHID"), FormType = t.Field<string>("FORMTYPE"), MonthYear = t.Field<string>("MONTHYEAR") }
                                       where t.Field<string>("FORMTYPE") == ttumformtype
                                       select new TTUM
                                       {
                                           // The narrative reads the first two characters of
                                           // MONTHYEAR as a month number and the rest as the year.
                                           // "0423" gives "Tds remittance for APR -23", with the
                                           // month name taken from the current culture. Amount is
                                           // rounded to a whole number.
                                           AccountNo = tt.AccountNo,
                                           TranType = "D",
                                           Date = DateTime.Now.ToString("ddMMyyyy"),
                                           MonthYear = t.Field<string>("MONTHYEAR").Length > 24 ? t.Field<string>("MONTHYEAR").PadRight(30) : t.Field<string>("MONTHYEAR"),
                                           Particular1 = tt.Particular1,
                                           Particular2 = "Tds remittance for " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(Common.ConvertToInt(t.Field<string>("MONTHYEAR").Substring(0, 2))).ToUpper() +" -"+ t.Field<string>("MONTHYEAR").Substring(2),
                                           Amount = Convert.ToDouble(tt.Amount).ToString("0")
                                       }).ToList();
                // Reset for each form type, so every file's credit totals only its own debits.
                amount = 0;
                string remark = string.Empty;
                foreach (TTUM t in ttumlist)
                {
                    // Sums the rounded amount text, so the credit equals the sum of the printed
                    // debit amounts.
                    amount += Common.ConvertToDouble(t.Amount);
                    // The credit line reuses the narrative of the last debit written.
                    remark = t.Particular2;
     
                    writer.WriteLine(t.ToStringTMB());                    
                }

                                    
                    // Written even when no record matched this form type, and then it carries
                    // amount 0 and an empty narrative.
                    TTUM ttum = new TTUM();
                    ttum.AccountNo = txtAccountNo.Text.Trim();
                    ttum.TranType = "C";
                    ttum.Date = DateTime.Now.ToString("ddMMyyyy");
                    ttum.Particular1 =  "";
                    ttum.Particular2 =   remark;
                    ttum.Amount = amount.ToString("0");
                    writer.WriteLine(ttum.ToStringTMB());

                    writer.Close();
                    writer.Dispose();
                    // The empty directory argument puts the file at the root of the archive.
                    zip.AddFile(formTypeFilePath,"");
            }
            zip.Save(fzip);
            zip.Dispose();
           
            // Deletes every file in the folder whose name starts with the base name and ends with
            // the original extension. This covers the per-form-type files now held in the archive
            // and any other file matching that pattern.
            string[] files = Directory.GetFiles(dir, fname+"*" + ext);
            foreach (string file in files)
            {
                File.Delete(file);
            }
        }
        return fzip;
    }
    /// <summary>
    /// Writes a single file in which every matched record becomes a debit line followed at once by
    /// its own credit line, with no closing total.
    /// </summary>
    private void GenerateTTUMForJK(string filePath, List<TTUM> TTUMList, DataTable tbl)
    {
        StreamWriter file = new StreamWriter(filePath);
        // Same join key as the TMB generator. MonthYear here becomes "MM-YYYY" with the full year,
        // so with FinYear "2023" month "4" gives "04-2023" and month "1" gives "01-2024".
        var ttumList = TTUMList.Join(tbl.AsEnumerable(), tt => new { BranchID = tt.BranchID, FormType = tt.Particular2, MonthYear = tt.MonthYear.PadLeft(2,'0') + (tt.MonthYear != "1" && tt.MonthYear!="2" & tt.MonthYear !="3" ? SessionHelper.Current.FinYear.Substring(2,2) : (Common.ConvertToInt(SessionHelper.Current.FinYear) + 1).ToString().Substring(2, 2)).ToString() }, t => new { BranchID = t.Field<int>("BRANCHID"), FormType = t.Field<string>("FORMTYPE"), MonthYear = t.Field<string>("MONTHYEAR") }, (tt, t) => new TTUM
        {
            AccountNo = tt.AccountNo,
            TranType = "D",
            Date = DateTime.Now.ToString("ddMMyyyy"),
            MonthYear = tt.MonthYear.PadLeft(2,'0') + "-" + (tt.MonthYear != "1" && tt.MonthYear != "2" & tt.MonthYear != "3" ? SessionHelper.Current.FinYear.ToString() : (Common.ConvertToInt(SessionHelper.Current.FinYear) + 1).ToString()),
            Particular2 = tt.Particular2.PadRight(20),
            Amount = tt.Amount
        }).ToList();
        // An empty string used only as blank filler in the fixed-width lines.
        string particular1 = "";
        foreach (TTUM t in ttumList)
        {
            // Fixed-width debit line: account padded to 16, "INR", the account's first four
            // characters padded to 8, "D", the amount to two places right-aligned in 17, the
            // narrative padded to 30, 55 blanks, the amount again in 17, then 348 blanks. That is
            // 495 characters when no field overflows its width. An account shorter than four
            // characters makes Substring throw.
            file.WriteLine(t.AccountNo.ToString().PadRight(16, ' ') + "INR" + t.AccountNo.ToString().Substring(0, 4).PadRight(8, ' ') + "D" + Math.Round(Convert.ToDecimal(t.Amount), 2).ToString().PadLeft(17, ' ') + ("TDS of " + t.MonthYear + " for " + t.AccountNo.ToString().Substring(0, 4)).PadRight(30, ' ') + particular1.PadRight(55,' ') + Math.Round(Convert.ToDecimal(t.Amount), 2).ToString().PadLeft(17,' ')+particular1.PadRight(348,' '));
            // The credit mirrors the debit for the typed account with "C". Its narrative still
            // names the debit account's first four characters. PadLeft on the empty filler yields
            // the same 55 blanks.
            file.WriteLine(txtAccountNo.Text.Trim().ToString().PadRight(16, ' ') + "INR" + txtAccountNo.Text.Trim().ToString().Substring(0, 4).PadRight(8, ' ') + "C" + Math.Round(Convert.ToDecimal(t.Amount), 2).ToString().PadLeft(17, ' ') + ("TDS of " + t.MonthYear + " for " + t.AccountNo.ToString().Substring(0, 4)).PadRight(30, ' ') + particular1.PadLeft(55, ' ') +  Math.Round(Convert.ToDecimal(t.Amount), 2).ToString().PadLeft(17, ' ') + particular1.PadRight(348, ' '));
        }
        file.Close();
        file.Dispose();
    }
    /// <summary>
    /// Writes one file of debit lines followed by a single credit for their total.
    /// </summary>
    private void GenerateTTUMForKGSGB(string filePath, List<TTUM> TTUMList, DataTable tbl)
    {
        double amount = 0;        
        StreamWriter file = new StreamWriter(filePath);
        // MonthYear becomes the uppercased month abbreviation plus the rest of MONTHYEAR, so
        // "0423" gives "APR23". Particular1 appends MONTHYEAR to the record's Particular1 and pads
        // the result to at least 30 characters.
        var ttumList = TTUMList.Join(tbl.AsEnumerable(), tt => new { BranchID = tt.BranchID, FormType = tt.Particular2, MonthYear = tt.MonthYear.PadLeft(2,'0') + (tt.MonthYear != "1" && tt.MonthYear != "2" & tt.MonthYear != "3" ? SessionHelper.Current.FinYear.Substring(2,2) : (Common.ConvertToInt(SessionHelper.Current.FinYear) + 1).ToString().Substring(2, 2)).ToString() }, t => new { BranchID = t.Field<int>("BRANCHID"), FormType = t.Field<string>("FORMTYPE"), MonthYear = t.Field<string>("MONTHYEAR") }, (tt, t) => new TTUM
        {
            AccountNo = tt.AccountNo,
            TranType = "D",
            Date = DateTime.Now.ToString("ddMMyyyy"),
            MonthYear = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName((Common.ConvertToInt(t.Field<string>("MONTHYEAR").Substring(0, 2)))).ToUpper() + t.Field<string>("MONTHYEAR").Substring(2),
            Particular1 = (tt.Particular1 + (t.Field<string>("MONTHYEAR").Length > 24 ? t.Field<string>("MONTHYEAR").PadRight(30) : t.Field<string>("MONTHYEAR"))).PadRight(30),
            Particular2 = tt.Particular2.Trim(),
            Amount = tt.Amount
        }).ToList();
   
        amount = 0;
        string remark = string.Empty;
        foreach (TTUM t in ttumList)
        {
            amount += Common.ConvertToDouble(t.Amount);
            // Only the first debit's month text is kept for the credit line.
            if (remark == string.Empty)
                remark = t.MonthYear;
            file.WriteLine(t.ToStringKGSGB());
        }


            // On the credit line the Date slot carries fixed text instead of a date, and the total
            // is written with two decimals.
            TTUM ttum = new TTUM();
            ttum.AccountNo = txtAccountNo.Text.Trim();
            ttum.TranType = "C";
            ttum.Date = "TDS PARKING ACCOUNT HO";
            ttum.MonthYear = remark;
            ttum.Amount = amount.ToString("0.00");
            file.WriteLine(ttum.ToStringKGSGB());
            file.Close();
            file.Dispose();
    }
    /// <summary>
    /// Writes one file of debit lines with transaction code "54" and one credit with code "01",
    /// every amount written as a zero-padded count of paise.
    /// </summary>
    private void GenerateTTUMForCBI(string filePath, List<TTUM> TTUMList, DataTable tbl)
    {
        double amount = 0;
        StreamWriter file = new StreamWriter(filePath);
        var ttumList = TTUMList.Join(tbl.AsEnumerable(), tt => new { BranchID = tt.BranchID, FormType = tt.Particular2, MonthYear = tt.MonthYear.PadLeft(2,'0') + (tt.MonthYear != "1" && tt.MonthYear != "2" & tt.MonthYear != "3" ? SessionHelper.Current.FinYear.Substring(2, 2) : (Common.ConvertToInt(SessionHelper.Current.FinYear) + 1).ToString().Substring(2, 2)).ToString() }, t => new { BranchID = t.Field<int>("BRANCHID"), FormType = t.Field<string>("FORMTYPE"), MonthYear = t.Field<string>("MONTHYEAR") }, (tt, t) => new TTUM
        {
            AccountNo = tt.AccountNo,
            TranType = "54",
            Date = DateTime.Now.ToString("ddMMyyyy"),
            MonthYear = t.Field<string>("MONTHYEAR").Length > 24 ? t.Field<string>("MONTHYEAR").PadRight(30) : t.Field<string>("MONTHYEAR"),
            Particular1 = tt.Particular1,
            Particular2 = "eTDS Dr",
            Amount = tt.Amount
        }).ToList();

        amount = 0;
        foreach (TTUM t in ttumList)
        {
            // Summed before the next line rewrites the text, so the total uses the decimal amount.
            amount += Common.ConvertToDouble(t.Amount);
            // Drops the decimal point and zero-pads to 16, so "1500.50" becomes
            // "0000000000150050".
            t.Amount = t.Amount.Replace(".", "").PadLeft(16, '0');
            file.WriteLine(t.ToStringCBI());
        }

        TTUM ttum = new TTUM();
        // The credit account is zero-padded on the left to 17 characters.
        ttum.AccountNo = txtAccountNo.Text.Trim().PadLeft(17, '0');
        ttum.TranType = "01";
        ttum.Date = DateTime.Now.ToString("ddMMyyyy");
        ttum.Particular1 = "";
        ttum.Particular2 = "eTDS Cr";
        // Converts the double total to paise text by splitting on the decimal point. 1500.5 gives
        // "150050", 1500.25 gives "150025", and 1500 gives "150000".
        string[] amountParts = amount.ToString().Split('.');
        string paise = "";
        if (amountParts.Length > 1)
        {
            if (amountParts[1].Length < 2)
                paise = amountParts[0] + amountParts[1] + "0";
            else
                paise = amountParts[0] + amountParts[1];
        }
        else
        {
            paise = amountParts[0] + "00";
        }
        ttum.Amount = paise.PadLeft(16, '0');
        file.WriteLine(ttum.ToStringCBI());

        file.Close();
        file.Dispose();
    }
    /// <summary>
    /// Writes one file of debit lines and one credit for their total, with narratives and codes
    /// chosen by the hidden bank flags.
    /// </summary>
    private void GenerateTTUMForKB_UCO_AB_CORP_BOM_2(string filePath,List<TTUM> TTUMList,DataTable tbl)
    {
        double amount = 0;
        StreamWriter file = new StreamWriter(filePath);
        // Debit narrative: "eTDS" when the KB or Corp flag is "1", "eTds 281" when the AB flag is
        // "1", otherwise "To TR TDS to HO Fin Pool " plus month and year, so "0423" gives "...Pool
        // APR23".
        var ttumList = TTUMList.Join(tbl.AsEnumerable(), tt => new { BranchID = tt.BranchID, FormType = tt.Particular2, MonthYear = tt.MonthYear.PadLeft(2,'0') + (tt.MonthYear != "1" && tt.MonthYear != "2" & tt.MonthYear != "3" ? SessionHelper.Current.FinYear.Substring(2, 2) : (Common.ConvertToInt(SessionHelper.Current.FinYear) + 1).ToString().Substring(2, 2)).ToString() }, t => new { BranchID = t.Field<int>("BRANCHID"), FormType = t.Field<string>("FORMTYPE"), MonthYear = t.Field<string>("MONTHYEAR") }, (tt, t) => new TTUM
        {
            AccountNo = tt.AccountNo,
            TranType = "D",
            Date = DateTime.Now.ToString("ddMMyyyy"),
            MonthYear = t.Field<string>("MONTHYEAR").Length > 24 ? t.Field<string>("MONTHYEAR").PadRight(30) : t.Field<string>("MONTHYEAR"),
            Particular1 = tt.Particular1,
            Particular2 = hdnIsKB.Value == "1" || hdnIsCorp.Value == "1" ? "eTDS" : hdnIsAB.Value == "1" ? "eTds 281" : "To TR TDS to HO Fin Pool " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName((Common.ConvertToInt(t.Field<string>("MONTHYEAR").Substring(0,2)))).ToUpper() + t.Field<string>("MONTHYEAR").Substring(2),
            Amount = tt.Amount
        }).ToList();

        amount = 0;
        string particular2 = string.Empty;
        foreach (TTUM t in ttumList)
        {
            // particular2 ends up holding the last debit's narrative, which the credit reuses in
            // the fallback case.
            amount += Common.ConvertToDouble(t.Amount);
            particular2 = t.Particular2; ;
            // The first flag equal to "1" picks the bank number, checked in the order KB, CBI,
            // UCO, Synd, Corp, and AndhraBank when none is set.
            file.WriteLine(t.ToStringKB(hdnIsKB.Value=="1" ? (int)Globals.Banks.KarurVysya : hdnIsCBI.Value=="1" ? (int)Globals.Banks.CBI : hdnIsUCO.Value=="1" ? (int)Globals.Banks.UCO : hdnIsSynd.Value=="1" ? (int)Globals.Banks.Syndicate : hdnIsCorp.Value=="1" ? (int)Globals.Banks.CORPBANK : (int)Globals.Banks.AndhraBank));
        }

            TTUM ttum = new TTUM();
            ttum.AccountNo = txtAccountNo.Text.Trim();
            ttum.TranType = "C";
            ttum.Date = DateTime.Now.ToString("ddMMyyyy");
            // Credit Particular1: "001" for KB or Corp, otherwise the TODP app setting when
            // present, else "7101", each padded to 8.
            ttum.Particular1 = hdnIsKB.Value == "1" || hdnIsCorp.Value == "1" ? "001".PadRight(8, ' ') : System.Configuration.ConfigurationManager.AppSettings["TODP"] != null ? System.Configuration.ConfigurationManager.AppSettings["TODP"].PadRight(8, ' ') : "7101".PadRight(8, ' ');
            ttum.Particular2 = hdnIsKB.Value == "1" || hdnIsCorp.Value == "1" ? "eTDS" : hdnIsAB.Value=="1"?"eTds 281" :particular2;
            ttum.Amount = amount.ToString("0.00");
            // The credit line's ToStringKB argument is chosen without the CBI and Synd branches
            // used for the debits, so those banks get AndhraBank's number here.
            file.WriteLine(ttum.ToStringKB(hdnIsKB.Value == "1" ? (int)Globals.Banks.KarurVysya : hdnIsUCO.Value == "1" ? (int)Globals.Banks.UCO : hdnIsCorp.Value == "1" ? (int)Globals.Banks.CORPBANK : (int)Globals.Banks.AndhraBank));

            file.Close();
            file.Dispose();
    }
     /// <summary>
     /// Runs the same steps as GenerateTTUMForKB_UCO_AB_CORP_BOM_2 with identical code.
     /// </summary>
     private void GenerateTTUMForKB_UCO_AB_CORP_BOM(string filePath,List<TTUM> TTUMList,DataTable tbl)
    {
        double amount=0;        
        StreamWriter file = new StreamWriter(filePath);
        var ttumList = TTUMList.Join(tbl.AsEnumerable(), tt => new { BranchID = tt.BranchID, FormType = tt.Particular2, MonthYear = tt.MonthYear.PadLeft(2,'0') + (tt.MonthYear != "1" && tt.MonthYear != "2" & tt.MonthYear != "3" ? SessionHelper.Current.FinYear.Substring(2, 2) : (Common.ConvertToInt(SessionHelper.Current.FinYear) + 1).ToString().Substring(2, 2)).ToString() }, t => new { BranchID = t.Field<int>("BRANCHID"), FormType = t.Field<string>("FORMTYPE"), MonthYear = t.Field<string>("MONTHYEAR") }, (tt, t) => new TTUM
        {
            AccountNo = tt.AccountNo,
            TranType = "D",
            Date = DateTime.Now.ToString("ddMMyyyy"),
            MonthYear = t.Field<string>("MONTHYEAR").Length > 24 ? t.Field<string>("MONTHYEAR").PadRight(30) : t.Field<string>("MONTHYEAR"),
            Particular1 = tt.Particular1,
            Particular2 = hdnIsKB.Value == "1" || hdnIsCorp.Value == "1" ? "eTDS" : hdnIsAB.Value == "1" ? "eTds 281" : "To TR TDS to HO Fin Pool " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName((Common.ConvertToInt(t.Field<string>("MONTHYEAR").Substring(0,2)))).ToUpper() + t.Field<string>("MONTHYEAR").Substring(2),
            Amount = tt.Amount
        }).ToList();

        amount = 0;
        string particular2 = string.Empty;
        foreach (TTUM t in ttumList)
        {
            amount += Common.ConvertToDouble(t.Amount);
            particular2 = t.Particular2; ;
            file.WriteLine(t.ToStringKB(hdnIsKB.Value=="1" ? (int)Globals.Banks.KarurVysya : hdnIsCBI.Value=="1" ? (int)Globals.Banks.CBI : hdnIsUCO.Value=="1" ? (int)Globals.Banks.UCO : hdnIsSynd.Value=="1" ? (int)Globals.Banks.Syndicate : hdnIsCorp.Value=="1" ? (int)Globals.Banks.CORPBANK : (int)Globals.Banks.AndhraBank));
        }

            TTUM ttum = new TTUM();
            ttum.AccountNo = txtAccountNo.Text.Trim();
            ttum.TranType = "C";
            ttum.Date = DateTime.Now.ToString("ddMMyyyy");
            ttum.Particular1 = hdnIsKB.Value == "1" || hdnIsCorp.Value == "1" ? "001".PadRight(8, ' ') : System.Configuration.ConfigurationManager.AppSettings["TODP"] != null ? System.Configuration.ConfigurationManager.AppSettings["TODP"].PadRight(8, ' ') : "7101".PadRight(8, ' ');
            ttum.Particular2 = hdnIsKB.Value == "1" || hdnIsCorp.Value == "1" ? "eTDS" : hdnIsAB.Value=="1"?"eTds 281" :particular2;
            ttum.Amount = amount.ToString("0.00");
            // As in the other variant, the credit's bank number skips the CBI and Synd checks that
            // the debits use.
            file.WriteLine(ttum.ToStringKB(hdnIsKB.Value == "1" ? (int)Globals.Banks.KarurVysya : hdnIsUCO.Value == "1" ? (int)Globals.Banks.UCO : hdnIsCorp.Value == "1" ? (int)Globals.Banks.CORPBANK : (int)Globals.Banks.AndhraBank));

            file.Close();
            file.Dispose();
    }
    #endregion public Methods
}
