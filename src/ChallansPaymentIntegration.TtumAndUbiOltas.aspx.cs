/*
 * Builds bank-specific TTUM transfer files and the OLTAS challan files for this page. The four
 * TTUM generators first inner-join the caller's TTUM list to a branch-mapping table on branch,
 * form type and a month-plus-year key, then each writes its own layout: pipe-delimited lines,
 * fixed-width records with a header and trailer, an Excel sheet copied from a template, or the
 * TTUM record's own ToString with a closing credit line. GenerateFilesForUBI creates the
 * financial-year and branch folders, writes the challan deduction file and its zip, and writes
 * RT01 records to two files with RT04 and RT02 summaries. It then records the run, shows links for
 * the files that exist and copies the RT02 file and the zip into History. These methods read the
 * session's financial year and branch, txtAccountNo, the hidden bank flags and AppSettings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using System.Text;
using AjaxControlToolkit;
using Ionic.Zip;

public partial class Challan_ChallansPaymentIntegration : BasePage
{
    #region Implementation

    /// <summary>
    /// Method to generate pipe-delimited TTUM file
    /// </summary>
    /// <param name="filePath">Physical path of TTUM file to be saved</param>
    /// <param name="TTUMList">List collection to be saved as TTUM</param>
    /// <param name="tbl">Datatable for branch mapping</param>
    private void GenerateTTUMForOBC(string filePath, List<TTUM> TTUMList, DataTable tbl)
    {
        // Running total of the debit amounts. It becomes the amount of the single credit line
        // written after the loop.
        double Amount = 0d;
        // The writer is only closed at the end of the method, so an exception while writing leaves
        // the file handle open until finalization.
        StreamWriter w = new StreamWriter(filePath);

        // This is an inner join, so a TTUM entry with no mapping row for its branch, form type and
        // month is dropped, and an entry that matches several rows is written once per row. In the
        // key, the month is padded to two digits and followed by the last two digits of the year.
        // Months 1 to 3 take FinYear plus one and other months take FinYear. With FinYear 2050,
        // month "4" gives "0450" and month "1" gives "0151".
        List<TTUM> ttumList = (from tt in TTUMList
                               join t in tbl.AsEnumerable()
                               on new { tt.BranchID, tt.Particular2, MonthYear = tt.MonthYear.PadLeft(2, '0') + (tt.MonthYear != "1" && tt.MonthYear != "2" && tt.MonthYear != "3" ? SessionHelper.Current.FinYear.Substring(2, 2) : (Common.ConvertToInt(SessionHelper.Current.FinYear) + 1).ToString().Substring(2, 2)).ToString() }
                               equals new { BranchID = t.Field<int>("BRANCHID"), Particular2 = t.Field<string>("FORMTYPE"), MonthYear = t.Field<string>("MONTHYEAR") }
                               select new TTUM
                               {
                                   // The projection keeps the account, form type and amount, and
                                   // replaces MonthYear with the mapping table's MONTHYEAR value.
                                   // A value longer than 24 characters is right-padded to 30.
                                   AccountNo = tt.AccountNo,
                                   TranType = "D",
                                   Date = DateTime.Now.ToString("ddMMyyyy"),
                                   MonthYear = t.Field<string>("MONTHYEAR").Length > 24 ? t.Field<string>("MONTHYEAR").PadRight(30) : t.Field<string>("MONTHYEAR"),
                                   Particular1 = tt.Particular1,
                                   Particular2 = tt.Particular2,
                                   Amount = tt.Amount
                               }).ToList<TTUM>();

        Amount = 0d;
        foreach (TTUM ttum in ttumList)
        {
            Amount += Common.ConvertToDouble(ttum.Amount);
            DateTime dt;

            // The month is rebuilt from the four-character MonthYear as the first day of that
            // month in the year 20YY. It is only used to print the month abbreviation and
            // four-digit year in the narration. A MonthYear shorter than four characters makes
            // Substring throw.
            dt = Common.ConvertToDateTime("01/" + ttum.MonthYear.Substring(0, 2) + "/20" + ttum.MonthYear.Substring(2, 2));

            // Each debit line has these pipe-separated fields: account, Particular1, INR, the
            // amount string as stored, D, and a narration of the form
            // Particular1-FormType-MonYYYY. The line ends with a pipe followed by a space.
            w.WriteLine(ttum.AccountNo.ToString() + "|" + ttum.Particular1.ToString() + "|INR|" + ttum.Amount.ToString()
                + "|D|" + ttum.Particular1.ToString() + "-" + ttum.Particular2.ToString() + "-" + dt.ToString("MMMyyyy").ToString()
                + "|" + ' ');
        }

        // A single balancing credit to the account typed on the page, for the sum of all debits
        // formatted with two decimals.
        w.WriteLine(txtAccountNo.Text.ToString() + "|9996|INR|" + Amount.ToString("0.00") + "|C|9996-Credit|" + ' ');
        w.Close();
        w.Dispose();
    }

    /// <summary>
    /// Method to generate fixed-width TTUM file
    /// </summary>
    /// <param name="filePath">Physical path of TTUM file to be saved</param>
    /// <param name="TTUMList">List collection to be saved as TTUM</param>
    /// <param name="tbl">Datatable for branch mapping</param>
    private void GenerateTTUMForSB(string filePath, List<TTUM> TTUMList, DataTable tbl)
    {
        double Amount = 0d;
        // The yyyyMMdd date is used both in the header and as both date fields of every record
        // line.
        string dt = DateTime.Now.ToString("yyyyMMdd");
        string mon = DateTime.Now.ToString("MMM").ToUpper();
        string yr = DateTime.Now.ToString("yyyy");
        string Empty = "";
        StreamWriter w = new StreamWriter(filePath);

        // The header record is "1" followed by today's date. The trailer written after the loop
        // starts with "3".
        w.WriteLine("1" + dt.ToString());
        List<TTUM> ttumList = (from tt in TTUMList
                               join t in tbl.AsEnumerable()
                               on new { tt.BranchID, tt.Particular2, MonthYear = tt.MonthYear.PadLeft(2, '0') + (tt.MonthYear != "1" && tt.MonthYear != "2" && tt.MonthYear != "3" ? SessionHelper.Current.FinYear.Substring(2, 2) : (Common.ConvertToInt(SessionHelper.Current.FinYear) + 1).ToString().Substring(2, 2)).ToString() }
                               equals new { BranchID = t.Field<int>("BRANCHID"), Particular2 = t.Field<string>("FORMTYPE"), MonthYear = t.Field<string>("MONTHYEAR") }
                               select new TTUM
                               {
                                   AccountNo = tt.AccountNo,
                                   TranType = "D",
                                   Date = DateTime.Now.ToString("ddMMyyyy"),
                                   MonthYear = t.Field<string>("MONTHYEAR").Length > 24 ? t.Field<string>("MONTHYEAR").PadRight(30) : t.Field<string>("MONTHYEAR"),
                                   Particular1 = tt.Particular1,
                                   Particular2 = tt.Particular2,
                                   Amount = tt.Amount
                               }).ToList<TTUM>();

        Amount = 0d;
        foreach (TTUM ttum in ttumList)
        {
            Amount += Common.ConvertToDouble(ttum.Amount);
            // Fixed-width debit record for the entry's account. The account is right-padded to 16
            // characters and Particular1 is left-padded with zeros to 4 digits. The amount loses
            // its decimal point and is zero-padded to 14 digits, so "1500.00" becomes
            // "00000000150000". This works only if the stored string always carries two decimals.
            // The narration is padded to 40 characters.
            w.WriteLine("203" + ttum.AccountNo.ToString().PadRight(16, ' ') + "0" + ttum.Particular1.ToString().PadLeft(4, '0') + "01005" + dt.ToString() + "D" + dt.ToString()
                + "00001" + ttum.Amount.ToString().Replace(".", "").PadLeft(14, '0') + ttum.Amount.ToString().Replace(".", "").PadLeft(14, '0') + "000000010000000000011           "
                + (ttum.Particular1.ToString() + " " + ttum.Particular2.ToString() + " " + mon + " " + yr).ToString().PadRight(40, ' ')
                + Empty.ToString().PadRight(381, ' ') + "300000000000N" + Empty.ToString().PadRight(16, ' '));

            // The matching credit record uses a fixed account chosen by form type: 27Q, 26QI and
            // 26QV each have their own, and every other form type uses the last one. The remaining
            // layout repeats the debit record, with C in place of D.
            w.WriteLine("203" + (ttum.Particular2.ToString() == "27Q" ? "170831270".PadRight(16, ' ') : (ttum.Particular2.ToString() == "26QI" ? "170831261".PadRight(16, ' ') : (ttum.Particular2.ToString() == "26QV" ? "170831262".PadRight(16, ' ') : "170831240".PadRight(16, ' '))))
                + "0292601005" + dt.ToString() + "C" + dt.ToString()
                + "00001" + ttum.Amount.ToString().Replace(".", "").PadLeft(14, '0') + ttum.Amount.ToString().Replace(".", "").PadLeft(14, '0') + "000000010000000000011           "
                + (ttum.Particular1.ToString() + " " + ttum.Particular2.ToString() + " " + mon + " " + yr).ToString().PadRight(40, ' ')
                + Empty.ToString().PadRight(381, ' ') + "300000000000N" + Empty.ToString().PadRight(16, ' '));
        }
        // The trailer holds the entry count padded to 9 digits and the total in paise padded to 15
        // digits, each written twice. The count is the number of joined entries, not the number of
        // lines, since each entry writes two record lines.
        w.WriteLine("3" + ttumList.Count.ToString().PadLeft(9, '0') + Amount.ToString("0.00").Replace(".", "").PadLeft(15, '0') + ttumList.Count.ToString().PadLeft(9, '0') + Amount.ToString("0.00").Replace(".", "").PadLeft(15, '0'));
        w.Close();
        w.Dispose();
    }

    /// <summary>
    /// Method to generate TTUM excel file from template
    /// </summary>
    /// <param name="templatesPath">Physical path of the templates folder</param>
    /// <param name="filePath">Physical path of TTUM file to be saved</param>
    /// <param name="TTUMList">List collection to be saved as TTUM</param>
    /// <param name="tbl">Datatable for branch mapping</param>
    private void GenerateTTUMForCB(string templatesPath, string filePath, List<TTUM> TTUMList, DataTable tbl)
    {
        // The Excel rows use the same inner join as the text formats. The destination account,
        // destination GL and description come from AppSettings, so every row shares them.
        List<TTUMEXCEL> ttumList = (from tt in TTUMList
                                    join t in tbl.AsEnumerable()
                                    on new { tt.BranchID, tt.Particular2, MonthYear = tt.MonthYear.PadLeft(2, '0') + (tt.MonthYear != "1" && tt.MonthYear != "2" && tt.MonthYear != "3" ? SessionHelper.Current.FinYear.Substring(2, 2) : (Common.ConvertToInt(SessionHelper.Current.FinYear) + 1).ToString().Substring(2, 2)).ToString() }
                                    equals new { BranchID = t.Field<int>("BRANCHID"), Particular2 = t.Field<string>("FORMTYPE"), MonthYear = t.Field<string>("MONTHYEAR") }
                                    select new TTUMEXCEL
                                    {
                                        // Particular1 goes through ConvertToInt and back to text,
                                        // so leading zeros such as those in "0123" are removed
                                        // when the value parses as an integer.
                                        FromDP = Common.ConvertToInt(tt.Particular1).ToString(),
                                        FromGL = tt.AccountNo,
                                        Amount = tt.Amount,
                                        TODP = System.Configuration.ConfigurationManager.AppSettings["TODP"],
                                        TOGL = System.Configuration.ConfigurationManager.AppSettings["TOGL"],
                                        TxnDescription = System.Configuration.ConfigurationManager.AppSettings["TxnDescription"]
                                    }).ToList<TTUMEXCEL>();

        StringBuilder strColumns = new StringBuilder();
        strColumns.Append("TTUM,2,0;"); //Sheet Name
        string excelHeaders = strColumns.ToString();


        DataSet tblResult = new DataSet();

        // The list is turned into a DataTable through ToNullDataTable, and WriteExcel is given a
        // DataSet holding that one table.
        tblResult.Tables.Add(ToNullDataTable<TTUMEXCEL>(ttumList));

        string TemplateFilePath = templatesPath + "\\TTUM.xls";
        // The template is copied over any existing file at the target path, and WriteExcel then
        // fills that copy. The template must exist in templatesPath, or File.Copy throws.
        File.Copy(TemplateFilePath, filePath, true);

        WriteExcel(tblResult, filePath, excelHeaders);
    }

    /// <summary>
    /// Method to generate TTUM file for other banks
    /// </summary>
    /// <param name="filePath">Physical path of TTUM file to be saved</param>
    /// <param name="TTUMList">List collection to be saved as TTUM</param>
    /// <param name="tbl">Datatable for branch mapping</param>
    private void GenerateTTUMForDefault(string filePath, List<TTUM> TTUMList, DataTable tbl)
    {
        // Unlike the other layouts, the record text here comes from TTUM.ToString(), so changing
        // the padding below changes the column positions in the file.
        double Amount = 0d;
        StreamWriter w = new StreamWriter(filePath);

        List<TTUM> ttumList = (from tt in TTUMList
                               join t in tbl.AsEnumerable()
                               on new { tt.BranchID, tt.Particular2, MonthYear = tt.MonthYear.PadLeft(2, '0') + (tt.MonthYear != "1" && tt.MonthYear != "2" && tt.MonthYear != "3" ? SessionHelper.Current.FinYear.Substring(2, 2) : (Common.ConvertToInt(SessionHelper.Current.FinYear) + 1).ToString().Substring(2, 2)).ToString() }
                               equals new { BranchID = t.Field<int>("BRANCHID"), Particular2 = t.Field<string>("FORMTYPE"), MonthYear = t.Field<string>("MONTHYEAR") }
                               select new TTUM
                               {
                                   AccountNo = tt.AccountNo,
                                   TranType = "D",
                                   Date = DateTime.Now.ToString("ddMMyyyy"),
                                   MonthYear = t.Field<string>("MONTHYEAR").Length > 24 ? t.Field<string>("MONTHYEAR").PadRight(30) : t.Field<string>("MONTHYEAR"),
                                   Particular1 = (tt.Particular1 + (t.Field<string>("MONTHYEAR").Length > 24 ? t.Field<string>("MONTHYEAR").PadRight(30) : t.Field<string>("MONTHYEAR"))).PadRight(30),
                                   Particular2 = tt.Particular2.PadRight(20),
                                   Amount = tt.Amount
                               }).ToList<TTUM>();

        Amount = 0d;
        foreach (TTUM ttum in ttumList)
        {
            // The total is added up before the next line removes the decimal point. Summing after
            // the change would count "1500.00" as 150000.
            Amount += Common.ConvertToDouble(ttum.Amount);
            // The amount is written as a zero-padded 18-character field with no decimal point.
            ttum.Amount = ttum.Amount.Replace(".", "").PadLeft(18, '0');

            w.WriteLine(ttum.ToString());
        }
        TTUM ttumFinal = new TTUM();
        ttumFinal.AccountNo = txtAccountNo.Text.Trim();
        ttumFinal.TranType = "C";
        ttumFinal.Date = DateTime.Now.ToString("ddMMyyyy");
        // The narration on the credit line depends on the hidden flags. CB uses a fixed text. UB
        // uses the TxnDescription setting, or a fixed default when that setting is absent. All
        // other banks use a second fixed text.
        ttumFinal.Particular1 = hdnIsCB.Value == "1" ? "Central Park Lane" : hdnIsUB.Value == "1" ? (System.Configuration.ConfigurationManager.AppSettings["TxnDescription"] != null ? System.Configuration.ConfigurationManager.AppSettings["TxnDescription"] : "Pooling Text") : "Harbor Street";
        ttumFinal.Particular2 = "";
        ttumFinal.Particular1 = ttumFinal.Particular1.PadRight(30);
        ttumFinal.Particular2 = ttumFinal.Particular2.PadRight(20);
        // The total is converted to paise by splitting the default double text on '.'. For 1234.5
        // this gives "1234"+"5"+"0" = "123450", for 1234 it gives "123400", and for 1234.56 it
        // gives "123456".
        string[] sArray = Amount.ToString().Split('.');
        string TempTotalAmount = "";
        if (sArray.Length > 1)
        {
            if (sArray[1].Length < 2)
            {
                TempTotalAmount = sArray[0] + sArray[1] + "0";
            }
            else
            {
                TempTotalAmount = sArray[0] + sArray[1];
            }
        }
        else
        {
            TempTotalAmount = sArray[0] + "00";
        }
        // The credit line reuses the same 18-character zero-padded amount field as the debit
        // lines.
        ttumFinal.Amount = TempTotalAmount.PadLeft(18, '0');
        w.WriteLine(ttumFinal.ToString());
        w.Close();
        w.Dispose();
    }

    #endregion Implementation
    #region Methods
    /// <summary>
    /// Method to generate oltas files
    /// </summary>
    private void GenerateFilesForUBI()
    {
        WriteToLogFile("==== GenerateFilesForUBI :  START===");
        // The EnableTan setting picks the suffix of the RT02 file name ("42" or "32") and of the
        // RT04 file name ("40" or "30").
        bool enableTan = System.Configuration.ConfigurationManager.AppSettings["EnableTan"] == "1";
        Dictionary<string, string> lstFiles = new Dictionary<string, string>();
        StreamWriter sw = null;
        WriteToLogFile("Step 1");
        string basePath = Server.MapPath("~");
        int branchId = SessionHelper.Current.SelectedBranchID;
        int year = Common.ConvertToInt(SessionHelper.Current.FinYear);
        // The financial year label is the start year, a hyphen and the last two digits of the next
        // year, so 2050 gives "2050-51".
        string finyear = year + "-" + Common.ConvertToString(year + 1).Substring(2);
        WriteToLogFile("Step 2 BranchID : " + branchId);
        string path = basePath + "\\UserFiles";
        // The folders are created level by level: UserFiles, then the year label, then its History
        // folder, then the branch's Oltas folder.
        CreateFolder(path);
        path += "\\" + finyear;
        CreateFolder(path);

        string historyPath = path + "\\History";
        CreateFolder(historyPath);
        path += "\\" + branchId + "\\Oltas";
        CreateFolder(path);
        string onlyPath = path;
        // Both the text file and the zip file are named by today's ddMMyy date, so a second run on
        // the same day overwrites that day's files.
        string downloadTextlink = path + @"\DedCha_" + DateTime.Now.ToString("ddMMyy") + @".txt";
        string downloadZiplink = path + @"\DedCha_" + DateTime.Now.ToString("ddMMyy") + @".zip";
        
        // The challan transaction list is empty when it is written, so the text file and the zip
        // built from it contain no lines.
        List<string> challanTransactions = new List<string>();
        sw = new StreamWriter(downloadTextlink);
        foreach (string st in challanTransactions)
        {
            sw.WriteLine(st);
        }
        sw.Close();
        sw.Dispose();
        using (ZipFile zip = new ZipFile())
        {
            // An empty directory name places the text file at the root of the zip.
            zip.AddFile(downloadTextlink, "");
            zip.Save(downloadZiplink);
            zip.Dispose();
        }
         
        string Rt02FilePath = path + @"\C7220080290179" + DateTime.Now.ToString("ddMMyy") + (enableTan ? "42.txt" : "32.txt");
        string fileName = DateTime.Now.ToString("ddMMyy") + (enableTan ? "40.029" : "30.029");
        WriteToLogFile("Step 3 Rt02FilePath : " + Rt02FilePath);
        WriteToLogFile("Step 4 fileName : " + fileName);
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        if (File.Exists(Rt02FilePath))
        {
            File.Delete(Rt02FilePath);
        }
        // The plain text file is deleted once it has been zipped, so only the zip is offered for
        // download and copied into History.
        if (File.Exists(downloadTextlink))
        {
            File.Delete(downloadTextlink);
        }

        string Rt04FilePath = path + "\\" + fileName;
        WriteToLogFile("Step 5 Rt04FilePath : " + Rt04FilePath);
        // Each RT01 record is written to both files. The RT04 file gets its summary lines first
        // and is closed before the same two summary objects are reused for the RT02 lines.
        StreamWriter rt04Writer = new StreamWriter(Rt04FilePath);
        StreamWriter RT02 = new StreamWriter(Rt02FilePath);
        WriteToLogFile("Before GetRT01Data(). ddlMonth.SelectedValue : =" + ddlMonth.SelectedValue);
        // The RT01 records for the selected month are fetched for Union Bank, passing the page's
        // branch-code and concept values.
        List<RT01> rt01 = new ChallanFacade().GetRT01Data(Common.ConvertToInt(ddlMonth.SelectedValue), false, false, (int)Globals.Banks.UnionBank, StaffBranchCode,OPBranchCode,ABConcept,VendorBranchcode);
        WriteToLogFile("After GetRT01Data()");
        string rtFileNumber = null;
        int individualCount = 0;
        int companyCount = 0;
        double companyAmount = 0;
        double individualAmount = 0;
        WriteToLogFile("Step 6");
        foreach (RT01 rt in rt01)
        {
            // rtFileNumber drops the first character of the file number, for example "C00012"
            // becomes "00012". It is overwritten on every pass, so the last record's number is the
            // one used for the branch scroll below.
            rtFileNumber = rt.RT1FileNumber.Substring(1, rt.RT1FileNumber.Length - 1);
            // Records with major head 0020 are counted and totalled as company challans, and all
            // other records as individual challans. The two totals feed the 0020 and 0021 summary
            // lines below.
            if (rt.MajorHeadCode == "0020")
            {
                companyCount += 1;
                companyAmount += rt.TotalAmountpaid;
            }
            else
            {
                individualCount += 1;
                individualAmount += rt.TotalAmountpaid;
            }

            rt04Writer.WriteLine(rt.ToString());
            RT02.WriteLine(rt.ToString());

        }
        WriteToLogFile("Step 7");
        // The summary records are written only when at least one RT01 record came back. The else
        // branch still closes both writers, so the files exist either way, empty when there is no
        // data.
        if (rt01.Count > 0)
        {
            WriteToLogFile("Step 8");
            RT04 RT4 = new RT04();
            RT04 RT4New = new RT04();
            // RT4 carries the company totals under head 0020 and RT4New the individual totals
            // under head 0021. The fields they share are assigned to both at once.
            RT4New.RecordType = RT4.RecordType = "04";
            RT4New.BankCode = RT4.BankCode = "029";
            RT4New.BranchCode = RT4.BranchCode = "0660";
            RT4.MajorHeadCode = "0020";
            RT4New.MajorHeadCode = "0021";
            RT4New.ErrorRefundCount = RT4.ErrorRefundCount = "0";
            RT4New.ErrorChallanCount = RT4.ErrorChallanCount = "0";
            RT4New.TotalRefundAmount = RT4.TotalRefundAmount = 0;
            RT4New.BranchCount = RT4.BranchCount = "0001";
            RT4New.Trans_Date = RT4.Trans_Date = DateTime.Now.ToString("ddMMyy");
            RT4New.Refund_Date = RT4.Refund_Date = "";
            WriteToLogFile("Step 9");
            RT4.ChallanCount = companyCount.ToString();
            RT4.TotalChallanAmount = companyAmount;
            RT4New.ChallanCount = individualCount.ToString();
            RT4New.TotalChallanAmount = individualAmount;
            WriteToLogFile("Step 10");
            rt04Writer.WriteLine(RT4.ToString());
            rt04Writer.WriteLine(RT4New.ToString());
            rt04Writer.Close();
            rt04Writer.Dispose();

            

            WriteToLogFile("Step 11");
            RT4New.BranchCode = RT4.BranchCode = "0179";
            RT4New.RecordType = RT4.RecordType = "02";
            RT4.ChallanCount = companyCount.ToString();
            RT4.TotalChallanAmount = companyAmount;
            RT4.ZAOCode = "722008";
            RT4.BranchScroll = "C" + rtFileNumber;
            WriteToLogFile("Step 12");

            RT4New.ChallanCount = individualCount.ToString();
            RT4New.TotalChallanAmount = individualAmount;
            RT4New.ZAOCode = "722008";
            RT4New.BranchScroll = "I" + rtFileNumber;
            RT02.WriteLine(RT4.ToRT02String());
            RT02.WriteLine(RT4New.ToRT02String());
            RT02.Close();
            RT02.Dispose();
            WriteToLogFile("Step 13");
        }
        else
        {
            rt04Writer.Close();
            rt04Writer.Dispose();
            RT02.Close();
            RT02.Dispose();
        }
      WriteToLogFile("Step 14"); 
        string details;
        details = "";
        // This audit text, with the RT04 file name, the logged-in user name and the current time,
        // is stored through SaveOltasDetails before the RT file number is saved.
        details += "OLTAS File " +fileName+ " is Created by " + SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserName + " on " + System.DateTime.Now.ToString();
        WriteToLogFile("Step 15 details : " + details);
        WriteToLogFile("Before SaveOltasDetails");
        new ChallanFacade().SaveOltasDetails(details);
        WriteToLogFile("After SaveOltasDetails");
        WriteToLogFile("Before SaveRTFileNo");
        new TextImportFacade().SaveRTFileNo();
        WriteToLogFile("After SaveRTFileNo");
        fileName = "TTUM_" + DateTime.Now.ToString("ddMMyy") + ".VAL";
        WriteToLogFile("fileName " + fileName);
        // The TTUM download link points to today's .VAL file in the Oltas folder, and it is shown
        // only if that file already exists.
        path = path+ "\\"+ fileName;
        // History copies carry a timestamp down to the second on the 24-hour clock, and the RT02
        // copy keeps the file's own suffix. The dictionary keys are the source paths, so each
        // source is copied once.
        lstFiles.Add(Rt02FilePath, historyPath + @"\C7220080290179" + DateTime.Now.ToString("ddMMyyHHmmss") + (enableTan ? "42.txt" : "32.txt"));
        lstFiles.Add(downloadZiplink, historyPath + @"\DedCha_" + DateTime.Now.ToString("ddMMyyHHmmss") + ".zip");
        WriteToLogFile("Step 16");
        if (File.Exists(path))
        {
            WriteToLogFile("Step 17");
            // Every download link sends its path through Encrypt_Query_String_Others with the page
            // Key, so the physical path is not exposed as plain text in the URL.
            hlinkDownloadTTUM.NavigateUrl = "..\\Download\\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(path, Key,false);
            hlinkDownloadTTUM.Text = "Download TTUM";
            hlinkDownloadTTUM.Visible = true;
        }
        if (File.Exists(Rt02FilePath))
        {
            WriteToLogFile("Step 18");
            hlnkDownloadRT02.NavigateUrl = "..\\Download\\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(Rt02FilePath, Key, false);
            hlnkDownloadRT02.Text = "Download RT01&RT02 File";
            hlnkDownloadRT02.Visible = true;
        }
        if (File.Exists(Rt04FilePath))
        {
            WriteToLogFile("Step 19");
            hlnDownloadRT.NavigateUrl = "..\\Download\\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(Rt04FilePath, Key, false);
            hlnDownloadRT.Text = "Download RT01&RT04 File";
            hlnDownloadRT.Visible = true;
        }
        if (File.Exists(downloadZiplink))
        {
            WriteToLogFile("Step 20");
            hlinkDownloadText.NavigateUrl = "..\\Download\\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(downloadZiplink, Key, false);
            hlinkDownloadText.Text = "Download Challan Deduction Link Text file";
            hlinkDownloadText.Visible = true;
        }
        WriteToLogFile("Before SetOltasStatus");
        // The OLTAS status for the selected month is set after the links are prepared and before
        // the history copies are made.
        new TextImportFacade().SetOltasStatus(Common.ConvertToInt(ddlMonth.SelectedValue), -1, -1, true, true, true, false);
        WriteToLogFile("After SetOltasStatus");



        // Only sources that still exist are copied, and existing history files are overwritten.
        // Because the names include the time down to the second, separate runs normally keep
        // separate copies.
        foreach (KeyValuePair<string, string> entry in lstFiles)
        {
            if (File.Exists(entry.Key))
            {
                File.Copy(entry.Key, entry.Value, true);
            }
        }
        WriteToLogFile("=== GenerateFilesForUBI : END ===");

    }
    #endregion Methods
}
