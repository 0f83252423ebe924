/*
 * Builds the bank-specific OLTAS challan output files for the selected month and branch, and fills
 * Excel templates from data sets. Each GenerateFilesFor method lays out the same folder tree under
 * the site root, gets RT01 records from ChallanFacade, writes them as text with that bank's
 * formatter, and records the run through SaveOltasDetails, SaveRTFileNo and SetOltasStatus. It
 * then shows download links only for files that exist on disk and copies chosen files into the
 * year's History folder. The Excel methods share the hssfworkbook field: InitializeWorkbook must
 * load the template before WriteExcel fills sheets and WriteToFile saves it, and DisposeObjects
 * drops the workbook afterwards.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using Jalsano.Framework;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using System.Collections.Generic;
using Ionic.Zip;

public partial class Challan_ChallansPaymentIntegration : BasePage
{
    /// <summary>
    /// Writes the J and K outputs: a date-named .632 file holding each RT01 line plus two RT04
    /// trailer lines, a separate text file of ToStringJK lines, and a zipped deduction-link text
    /// file. It then logs the run, sets the download links and copies the zip into History.
    /// </summary>
    private void GenerateFilesForJK()
    {
        WriteToLogFile("=== GenerateFilesForJK() -- START ===");

        Dictionary<string, string> ListOfFilesToBeCopied = new Dictionary<string, string>();
        StreamWriter Sw = null;
        StreamWriter SwRT02 = null;
        string FilesPath = Server.MapPath("~");

        // The session branch and financial year pick the folders; for example FinYear 2023 gives
        // strFinYear "2023-24", because "2024".Substring(2) is "24".
        int branchId = SessionHelper.Current.SelectedBranchID;
        WriteToLogFile("Step 1 BranchID : " + branchId);
        int finYear = Common.ConvertToInt(SessionHelper.Current.FinYear);
        string strFinYear = Common.ConvertToString(finYear) + "-" +
                            Common.ConvertToString(finYear + 1).Substring(2);

        // Resulting layout: <site root>\UserFiles\2023-24\History for history copies and <site
        // root>\UserFiles\2023-24\<branchId>\Oltas for the generated files; each folder is created
        // before it is used.
        FilesPath = FilesPath + @"\UserFiles";
        CreateFolder(FilesPath);
        FilesPath = FilesPath + @"\" + strFinYear;
        CreateFolder(FilesPath);

        string HistoryPath = FilesPath + @"\History";
        CreateFolder(HistoryPath);

        FilesPath = FilesPath + @"\" + branchId + @"\Oltas";
        CreateFolder(FilesPath);

        // Names carry only the day (ddMMyy), so a second run on the same day writes to the same
        // paths.
        string ChallanDeductionLinkFilePath = FilesPath + @"\" + "DedCha_" + DateTime.Now.ToString("ddMMyy") + ".txt";
        string ChallanDeductionLinkZipFilePath = FilesPath + @"\" + "DedCha_" + DateTime.Now.ToString("ddMMyy") + ".zip";

        List<string> DummyFilesList = new List<string>();

        // The writer is closed before the text file is added to the zip so its content is on disk
        // when the archive is saved.
        Sw = new StreamWriter(ChallanDeductionLinkFilePath);
        foreach (string strLine in DummyFilesList)
        {
            Sw.WriteLine(strLine);
        }
        Sw.Close();
        Sw.Dispose();

        //============================ CREATING ZIP FILE ==============================
        using (ZipFile zip = new ZipFile())
        {
            // add the file into the root of the archive (.zip)
            zip.AddFile(ChallanDeductionLinkFilePath, "");
            zip.Save(ChallanDeductionLinkZipFilePath);
            zip.Dispose();

            WriteToLogFile("Step 2");

            // The OLTAS name is the date followed by "30.632", so 15 March 2024 gives
            // "15032430.632"; the RT02 name adds hour and minute with hh, a 12-hour clock.
            string OltasFilePath = FilesPath + @"\" + DateTime.Now.ToString("ddMMyy") + "30.632";
            string FileName = DateTime.Now.ToString("ddMMyy") + "30.632";
            string RT02FilePath = FilesPath + @"\" + DateTime.Now.ToString("ddMMyyhhmm") + ".txt";

            if (File.Exists(FilesPath))
            {
                File.Delete(FilesPath);
            }
            // The text file is removed once it is inside the zip, leaving only the zip in the
            // Oltas folder.
            if (File.Exists(ChallanDeductionLinkFilePath))
            {
                File.Delete(ChallanDeductionLinkFilePath);
            }

            OltasFilePath = FilesPath + @"\" + FileName;
            Sw = new StreamWriter(OltasFilePath);
            SwRT02 = new StreamWriter(RT02FilePath);

            WriteToLogFile("Step 3 Before GetRT01Data()");
            // Records for the month chosen in ddlMonth for the JandK bank; the two codes that the
            // BOM path fills from StaffBranchCode and OPBranchCode are passed here as empty
            // strings.
            List<RT01> RT01List = new ChallanFacade().GetRT01Data(Common.ConvertToInt(ddlMonth.SelectedValue), false, false, (int)Globals.Banks.JandK, string.Empty, string.Empty, ABConcept, VendorBranchcode);
            WriteToLogFile("Step 3 After GetRT01Data()");

            string TDSITNo = null;
            int SBPCount = 0;
            int GOVTCount = 0;
            double SBPAmount = 0;
            double GOVTAmount = 0;

            WriteToLogFile("Step 4 Before RT01 foreach loop");
            foreach (RT01 objRT01 in RT01List)
            {
                // TDSITNo is RT1FileNumber without its first character, so "X123" gives "123";
                // RT1FileNumber must be at least one character long.
                TDSITNo = objRT01.RT1FileNumber.Substring(1, objRT01.RT1FileNumber.Length - 1);
                objRT01.IsJK = true;
                // Records with major head "0020" are counted and summed as SBP, every other head
                // as GOVT; the totals feed the two trailer lines below.
                if (objRT01.MajorHeadCode == "0020")
                {
                    SBPCount = SBPCount + 1;
                    SBPAmount = SBPAmount + objRT01.TotalAmountpaid;
                }
                else
                {
                    GOVTCount = GOVTCount + 1;
                    GOVTAmount = GOVTAmount + objRT01.TotalAmountpaid;
                }

                // Each record is written twice, with ToString to the OLTAS file and with
                // ToStringJK to the RT02 file; in both, the tokens "^I123^" and "^C123^" are
                // replaced with the text-box values, for example "^I123^" becomes "^I" +
                // txtIndividuals.Text + "^".
                Sw.WriteLine(objRT01.ToString().Replace("^I" + TDSITNo + "^", "^I" + txtIndividuals.Text + "^").Replace("^C" + TDSITNo + "^", "^C" + txtAccountNo.Text + "^"));
                SwRT02.WriteLine(objRT01.ToStringJK().Replace("^I" + TDSITNo + "^", "^I" + txtIndividuals.Text + "^").Replace("^C" + TDSITNo + "^", "^C" + txtAccountNo.Text + "^"));
            }
            WriteToLogFile("Step 4 After RT01 foreach loop... RT01List.Count = " + RT01List.Count);
            // Only the RT02 writer is closed here; Sw stays open so the trailer lines can be
            // appended to the OLTAS file.
            SwRT02.Close();
            SwRT02.Dispose();

            // RT04 File has to be created only if there is (RT01List.Count > 0)
            if (RT01List.Count > 0)
            {
                // Two RT04 trailers share their fixed fields through chained assignments and
                // differ in major head, count and amount. For example, three "0020" records of
                // 100, 200 and 50 and one "0021" record of 75 give SBP count "3" with 350 and GOVT
                // count "1" with 75.
                RT04 objRT04SBP = new RT04();
                RT04 objRT04GOVT = new RT04();
                objRT04GOVT.RecordType = objRT04SBP.RecordType = "04";
                objRT04GOVT.BankCode = objRT04SBP.BankCode = "632";
                objRT04GOVT.BranchCode = objRT04SBP.BranchCode = "0298";
                objRT04SBP.MajorHeadCode = "0020";
                objRT04GOVT.MajorHeadCode = "0021";
                objRT04GOVT.ErrorRefundCount = objRT04SBP.ErrorRefundCount = "0";
                objRT04GOVT.ErrorChallanCount = objRT04SBP.ErrorChallanCount = "0";
                objRT04GOVT.TotalRefundAmount = objRT04SBP.TotalRefundAmount = 0;
                objRT04GOVT.BranchCount = objRT04SBP.BranchCount = "0001";
                objRT04GOVT.Trans_Date = objRT04SBP.Trans_Date = DateTime.Now.ToString("ddMMyy");
                objRT04GOVT.Refund_Date = objRT04SBP.Refund_Date = "";
                objRT04SBP.ChallanCount = Convert.ToString(SBPCount);
                objRT04SBP.TotalChallanAmount = SBPAmount;
                objRT04GOVT.ChallanCount = Convert.ToString(GOVTCount);
                objRT04GOVT.TotalChallanAmount = GOVTAmount;

                // The SBP trailer is written before the GOVT trailer.
                Sw.WriteLine(objRT04SBP.ToString());
                Sw.WriteLine(objRT04GOVT.ToString());

                Sw.Close();
                Sw.Dispose();

                objRT04GOVT.BranchCode = objRT04SBP.BranchCode = "0396";
                objRT04GOVT.RecordType = objRT04SBP.RecordType = "02";
                objRT04SBP.ChallanCount = Convert.ToString(SBPCount);
                objRT04SBP.TotalChallanAmount = SBPAmount;
                objRT04SBP.ZAOCode = "722044";
                objRT04SBP.BranchScroll = "C" + txtAccountNo.Text;
                objRT04GOVT.ChallanCount = Convert.ToString(GOVTCount);
                objRT04GOVT.TotalChallanAmount = GOVTAmount;
                objRT04GOVT.ZAOCode = "722044";
                objRT04GOVT.BranchScroll = "I" + txtIndividuals.Text;
            }
            else
            {
                // With no records there are no trailers, but the writer is still closed so the
                // file exists, empty, before the existence checks below.
                Sw.Close();
                Sw.Dispose();
            }

            string details = string.Empty;

            // The log text names the OLTAS file, the signed-in user and the current time.
            details += "OLTAS File " + FileName + " is Created by " + SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserName + " on " + DateTime.Now.ToString();
            WriteToLogFile("Step 5 details = " + details);
            WriteToLogFile("Step 6 Before SaveOltasDetails()");
            // Run order: save the log text, save the RT file number, build the links, set the
            // OLTAS status, then copy files to History.
            new ChallanFacade().SaveOltasDetails(details);
            WriteToLogFile("Step 6 After SaveOltasDetails()");
            WriteToLogFile("Step 7 Before SaveRTFileNo()");
            new TextImportFacade().SaveRTFileNo();
            WriteToLogFile("Step 7 After SaveRTFileNo()");

            // From here FilesPath names the TTUM file itself; this method does not write it, so
            // its link is shown only when such a file is already present.
            FileName = "TTUM_" + DateTime.Now.ToString("ddMMyy") + ".txt";
            FilesPath = FilesPath + @"\" + FileName;

            WriteToLogFile("Step 8");
            // The History copy uses a full HHmmss time stamp, so each run keeps its own zip there
            // even when the Oltas copy is overwritten the same day.
            ListOfFilesToBeCopied.Add(ChallanDeductionLinkZipFilePath, HistoryPath + "\\" + "DedCha_" + DateTime.Now.ToString("ddMMyyHHmmss") + ".zip");

            if (File.Exists(FilesPath))
            {
                // Each link sends the file path, encrypted with Key, to the Download page; a link
                // stays as it was unless its file exists.
                hlinkDownloadTTUM.NavigateUrl = @"..\Download\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(FilesPath, Key, false);
                hlinkDownloadTTUM.Text = "Download TTUM";
                hlinkDownloadTTUM.Visible = true;
            }
            if (File.Exists(RT02FilePath))
            {
                hlnkDownloadRT02.NavigateUrl = @"..\Download\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(RT02FilePath, Key, false);
                hlnkDownloadRT02.Text = "Download RT01 File";
                hlnkDownloadRT02.Visible = true;
            }
            if (File.Exists(OltasFilePath))
            {
                hlnDownloadRT.NavigateUrl = @"..\Download\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(OltasFilePath, Key, false);
                hlnDownloadRT.Text = "Download RT01&RT04 File";
                hlnDownloadRT.Visible = true;
            }
            if (File.Exists(ChallanDeductionLinkZipFilePath))
            {
                hlinkDownloadText.NavigateUrl = @"..\Download\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(ChallanDeductionLinkZipFilePath, Key, false);
                hlinkDownloadText.Text = "Download Challan Deduction Link Text file";
                hlinkDownloadText.Visible = true;
            }
            WriteToLogFile("Step 9 Before SetOltasStatus()");
            // Status is set for the selected month with fixed arguments after all files and links
            // are in place.
            new TextImportFacade().SetOltasStatus(Common.ConvertToInt(ddlMonth.SelectedValue), -1, -1, true, true, true, false);
            WriteToLogFile("Step 9 After SetOltasStatus()");

            // Sources that no longer exist are skipped, and an existing History file of the same
            // name is overwritten.
            foreach (KeyValuePair<string, string> kvp in ListOfFilesToBeCopied)
            {
                if (File.Exists(kvp.Key))
                {
                    File.Copy(kvp.Key, kvp.Value, true);
                }
            }
            WriteToLogFile("==== GenerateFilesForJK() -- END ====");
        }

    }

    /// <summary>
    /// Writes the BOM outputs: a single direct-tax text file of ToStringBOM lines with no trailer
    /// records, plus the zipped deduction-link text file. The OLTAS name built from "30.029"
    /// appears only in the log text.
    /// </summary>
    private void GenerateFilesForBOM()
    {
        WriteToLogFile("==== GenerateFilesForBOM() -- START ====");
        Dictionary<string, string> ListOfFilesToBeCopied = new Dictionary<string, string>();
        StreamWriter Sw = null;
        string FilesPath = Server.MapPath("~");

        int branchId = SessionHelper.Current.SelectedBranchID;
        WriteToLogFile("Step 1 BranchID : " + branchId);
        int finYear = Common.ConvertToInt(SessionHelper.Current.FinYear);
        string strFinYear = Common.ConvertToString(finYear) + "-" +
                            Common.ConvertToString(finYear + 1).Substring(2);
        FilesPath = FilesPath + @"\UserFiles";
        CreateFolder(FilesPath);
        FilesPath = FilesPath + @"\" + strFinYear;
        CreateFolder(FilesPath);

        string HistoryPath = FilesPath + @"\History";
        CreateFolder(HistoryPath);

        FilesPath = FilesPath + @"\" + branchId + @"\Oltas";
        CreateFolder(FilesPath);

        // Same-day names, as in the J and K path, so reruns on one day reuse these paths.
        string ChallanDeductionLinkFilePath = FilesPath + @"\" + "DedCha_" + DateTime.Now.ToString("ddMMyy") + ".txt";
        string ChallanDeductionLinkZipFilePath = FilesPath + @"\" + "DedCha_" + DateTime.Now.ToString("ddMMyy") + ".zip";

        List<string> DummyFilesList = new List<string>();

        Sw = new StreamWriter(ChallanDeductionLinkFilePath);
        foreach (string strLine in DummyFilesList)
        {
            Sw.WriteLine(strLine);
        }
        Sw.Close();
        Sw.Dispose();

        //============================ CREATING ZIP FILE ==============================
        using (ZipFile zip = new ZipFile())
        {
            // add the file into the root of the archive (.zip)
            zip.AddFile(ChallanDeductionLinkFilePath, "");
            zip.Save(ChallanDeductionLinkZipFilePath);
            zip.Dispose();

            WriteToLogFile("Step 2");
            string OltasFilePath = FilesPath + @"\" + "Dtax_" + DateTime.Now.ToString("ddMMyy") + ".txt";
            string FileName = DateTime.Now.ToString("ddMMyy") + "30.029";

            if (File.Exists(FilesPath))
            {
                File.Delete(FilesPath);
            }
            if (File.Exists(OltasFilePath))
            {
                File.Delete(OltasFilePath);
            }
            if (File.Exists(ChallanDeductionLinkFilePath))
            {
                File.Delete(ChallanDeductionLinkFilePath);
            }

            // The direct-tax file is opened before the data is fetched and is closed only after
            // every record is written.
            Sw = new StreamWriter(OltasFilePath);

            WriteToLogFile("Step 3 Before GetRT01Data()");

            // Unlike the J and K path, the staff and operative branch codes are passed to the
            // query.
            List<RT01> RT01List = new ChallanFacade().GetRT01Data(Common.ConvertToInt(ddlMonth.SelectedValue), false, false, (int)Globals.Banks.BOM, StaffBranchCode, OPBranchCode, ABConcept, VendorBranchcode);

            WriteToLogFile("Step 3 After GetRT01Data()");

            WriteToLogFile("Step 4 Before RT01 foreach loop");
            foreach (RT01 objRT01 in RT01List)
            {
                // UserID, FinancialYear and IsSBP are set on each record before ToStringBOM
                // formats it, so these values reach the output line.
                objRT01.UserID = SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID.ToString();
                objRT01.FinancialYear = SessionHelper.Current.FinYear;
                string TDSITNo = objRT01.RT1FileNumber.Substring(1, objRT01.RT1FileNumber.Length - 1);
                objRT01.IsSBP = true;
                Sw.WriteLine(objRT01.ToStringBOM());
            }
            WriteToLogFile("Step 4 After RT01 foreach loop");
            Sw.Close();
            Sw.Dispose();

            string details = string.Empty;

            details += "OLTAS File " + FileName + " is Created by " + SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserName + " on " + DateTime.Now.ToString();
            WriteToLogFile("Step 5 details = " + details);
            WriteToLogFile("Step 6 Before SaveOltasDetails()");
            new ChallanFacade().SaveOltasDetails(details);
            WriteToLogFile("Step 6 After SaveOltasDetails()");
            WriteToLogFile("Step 7 Before SaveRTFileNo()");
            new TextImportFacade().SaveRTFileNo();
            WriteToLogFile("Step 7 After SaveRTFileNo()");

            // From here FilesPath names the TTUM .VAL file; this method does not write it, so its
            // link appears only if it is already present.
            FileName = "TTUM_" + DateTime.Now.ToString("ddMMyy") + ".VAL";
            FilesPath = FilesPath + @"\" + FileName;


            // Both the direct-tax file and the zip are copied into History under time-stamped
            // names.
            ListOfFilesToBeCopied.Add(OltasFilePath, HistoryPath + "\\" + DateTime.Now.ToString("ddMMyyHHmmss") + "32.txt");
            ListOfFilesToBeCopied.Add(ChallanDeductionLinkZipFilePath, HistoryPath + "\\" + "DedCha_" + DateTime.Now.ToString("ddMMyyHHmmss") + ".zip");

            WriteToLogFile("Step 8");

            if (File.Exists(FilesPath))
            {
                hlinkDownloadTTUM.NavigateUrl = @"..\Download\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(FilesPath, Key, false);
                hlinkDownloadTTUM.Text = "Download TTUM";
                hlinkDownloadTTUM.Visible = true;
            }
            if (File.Exists(OltasFilePath))
            {
                // The direct-tax file is offered through the hlnkDownloadRT02 link.
                hlnkDownloadRT02.NavigateUrl = @"..\Download\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(OltasFilePath, Key, false);
                hlnkDownloadRT02.Text = "Download Direct Tax";
                hlnkDownloadRT02.Visible = true;
            }
            if (File.Exists(ChallanDeductionLinkZipFilePath))
            {
                hlinkDownloadText.NavigateUrl = @"..\Download\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(ChallanDeductionLinkZipFilePath, Key, false);
                hlinkDownloadText.Text = "Download Challan Deduction Link Text file";
                hlinkDownloadText.Visible = true;
            }

            WriteToLogFile("Step 9 Before SetOltasStatus()");
            new TextImportFacade().SetOltasStatus(Common.ConvertToInt(ddlMonth.SelectedValue), -1, -1, true, true, true, false);
            WriteToLogFile("Step 9 After SetOltasStatus()");

            foreach (KeyValuePair<string, string> kvp in ListOfFilesToBeCopied)
            {
                if (File.Exists(kvp.Key))
                {
                    File.Copy(kvp.Key, kvp.Value, true);
                }
            }
            WriteToLogFile("==== GenerateFilesForBOM() -- END ====");
        }

    }

    /// <summary>
    /// Splits the records returned for the account number into groups by nature of payment, writes
    /// each group in part files of at most 500 lines with the TMB or KB formatter, zips every part
    /// into one day-named archive, logs the run and then deletes the part files.
    /// </summary>
    private void GenerateFilesForTMB(bool isCorp)
    {
        // No deduction-link file is made here, so its link is hidden.
        hlinkDownloadText.Visible = false;

        WriteToLogFile("==== GenerateFilesForKB :  START===");

        Dictionary<string, string> ListOfFilesToBeCopied = new Dictionary<string, string>();
        string FilesPath = Server.MapPath("~");
        int branchId = SessionHelper.Current.SelectedBranchID;
        WriteToLogFile("Step 1 BranchID : " + branchId);

        int finYear = Common.ConvertToInt(SessionHelper.Current.FinYear);
        string strFinYear = Common.ConvertToString(finYear) + "-" + Common.ConvertToString(finYear + 1).Substring(2);
        FilesPath = FilesPath + @"\UserFiles";
        CreateFolder(FilesPath);
        FilesPath = FilesPath + @"\" + strFinYear;
        CreateFolder(FilesPath);

        string HistoryPath = FilesPath + @"\History";
        CreateFolder(HistoryPath);

        FilesPath = FilesPath + @"\" + branchId + @"\Oltas";
        CreateFolder(FilesPath);
        WriteToLogFile("Step 2");
        string DumpFilePath = string.Empty;

        string FileName = DateTime.Now.ToString("ddMMyy") + "30.029";

        if (File.Exists(FilesPath))
        {
            File.Delete(FilesPath);
        }

        WriteToLogFile("Step 3 Before GetIBOltasfile()");

        // The second argument is true when any of the KB, Corp or TMB hidden fields holds "1".
        List<RT01> RT01List = new ChallanFacade().GetIBOltasfile(txtAccountNo.Text, hdnIsKB.Value == "1" || hdnIsCorp.Value == "1" || hdnIsTMB.Value == "1");
        string NaturesOfPayment = "";
        foreach (RT01 obj in RT01List)
        {
            string natureOfPayment = obj.NatureofPayment;
            // Builds a comma-separated list of distinct NatureofPayment values, comparing whole
            // items, so a value that is part of a longer listed value is still listed.
            if (!NaturesOfPayment.Split(',').Contains(natureOfPayment))
            {
                // For example, values "A1", "B2", "A1" give "A1,B2".
                NaturesOfPayment = NaturesOfPayment != "" ? NaturesOfPayment + "," + natureOfPayment : natureOfPayment;
            }
        }
        WriteToLogFile("Step 3 After GetIBOltasfile()");
        var zip = new ZipFile();
        var ZipFilePath = FilesPath + @"\" + DateTime.Now.ToString("ddMMyyyy") + ".zip";
        // One pass per listed nature; the part counter i starts again at 01 for each one.
        foreach (var natureOfPayment in NaturesOfPayment.Split(','))
        {
            int i = 1;
            int skip = 0;
            int take = 500;
            WriteToLogFile("Step 4 Before RT01 While Loop");
            var items = RT01List.Where(item => item.NatureofPayment == natureOfPayment).ToList();
            // Batches of take records: 1,200 items give part 01 with items 0 to 499, part 02 with
            // 500 to 999 and part 03 with 1000 to 1199.
            while (skip < items.Count())
            {
                // For example, nature "A1" on 15 March 2024, part 2, gives "Dtax_A1_15032402.txt";
                // the nature and part number in the name keep archive entries distinct.
                DumpFilePath = FilesPath + @"\" + "Dtax_" + natureOfPayment + "_" + DateTime.Now.ToString("ddMMyy") + i.ToString("00") + ".txt";
                if (File.Exists(DumpFilePath))
                {
                    File.Delete(DumpFilePath);
                }
                var Sw = new StreamWriter(DumpFilePath);
                // The TMB hidden field chooses ToStringTMB; any other value uses ToStringKB.
                if (hdnIsTMB.Value == "1")
                {
                    foreach (RT01 objRT01 in items.Skip(skip).Take(take))
                    {
                        Sw.WriteLine(objRT01.ToStringTMB());
                    }
                }
                else
                {
                    foreach (RT01 objRT01 in items.Skip(skip).Take(take))
                    {
                        Sw.WriteLine(objRT01.ToStringKB());
                    }
                }
                // Each part is closed before it is added so its full content is on disk when the
                // archive is saved.
                Sw.Close();
                Sw.Dispose();
                // add the file into the root of the archive (.zip)
                zip.AddFile(DumpFilePath, "");
                // Moving skip by take makes the next batch start where this one stopped.
                skip += take;
                i++;
            }
            WriteToLogFile("Step 5 After RT01 While Loop()");
        }
        //============================ CREATING ZIP FILE ==============================
        zip.Save(ZipFilePath);
        zip.Dispose();

        // The part files are listed here and removed at the end, after the last one is copied to
        // History, so the zip is the only copy left in the Oltas folder.
        string[] Files = Directory.GetFiles(FilesPath, "Dtax_*.txt");

        string details = string.Empty;
        // The log text uses the date plus "30.029" name, not the name of the zip.
        details += "OLTAS File " + FileName + " is Created by " + SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserName + " on " + DateTime.Now.ToString();
        WriteToLogFile("Step 6 details : " + details);
        WriteToLogFile("Step 7 Before SaveOltasDetails()");
        new ChallanFacade().SaveOltasDetails(details);
        WriteToLogFile("Step 8 After SaveOltasDetails()" + "Before SaveRTFileNo()");
        new TextImportFacade().SaveRTFileNo();
        WriteToLogFile("Step 9 After SaveRTFileNo()");

        // The TTUM name ends in .ZIP for TMB and .VAL otherwise; this method does not write it, so
        // its link appears only if the file is present.
        if (hdnIsTMB.Value == "1")
        {
            FileName = "TTUM_" + DateTime.Now.ToString("ddMMyy") + ".ZIP";
        }
        else
        {
            FileName = "TTUM_" + DateTime.Now.ToString("ddMMyy") + ".VAL";
        }
        FilesPath = FilesPath + @"\" + FileName;
        // DumpFilePath holds the last part file; the part files are deleted only after this copy.
        ListOfFilesToBeCopied.Add(DumpFilePath, HistoryPath + "\\" + DateTime.Now.ToString("ddMMyyHHmmss") + "32.txt");

        WriteToLogFile("Step 10 . Setting downloading path.");
        if (File.Exists(FilesPath))
        {
            hlinkDownloadTTUM.NavigateUrl = @"..\Download\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(FilesPath, Key, false);
            hlinkDownloadTTUM.Text = "Download TTUM";
            hlinkDownloadTTUM.Visible = true;
        }
        // The direct-tax download is the zip of all parts, not a single text file.
        if (File.Exists(ZipFilePath))
        {
            hlnkDownloadRT02.NavigateUrl = @"..\Download\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(ZipFilePath, Key, false);
            hlnkDownloadRT02.Text = "Download Direct Tax";
            hlnkDownloadRT02.Visible = true;
        }
        WriteToLogFile("Step 11 . Before SetOltasStatus(). ddlMonth.SelectedValue : " + ddlMonth.SelectedValue);

        // Status is set for the selected month with fixed arguments, as in the other two paths.
        new TextImportFacade().SetOltasStatus(Common.ConvertToInt(ddlMonth.SelectedValue), -1, -1, true, true, true, false);
        WriteToLogFile("Step 11 . After SetOltasStatus()");

        // Copies the last part into History before the part files are deleted.
        foreach (KeyValuePair<string, string> kvp in ListOfFilesToBeCopied)
        {
            if (File.Exists(kvp.Key))
            {
                File.Copy(kvp.Key, kvp.Value, true);
            }
        }
        // The zip was saved earlier, so deleting the parts leaves its contents as they are.
        foreach (string f in Files)
            File.Delete(f);
        WriteToLogFile("Step 12 . End GenerateFilesforKB()");
    }

    /// <summary>
    /// Builds a DataTable named after T with one column per public instance property of T and one
    /// row per item, reading values by reflection.
    /// </summary>
    private static DataTable ToNullDataTable<T>(IEnumerable<T> items)
    {
        // Create the result table, and gather all properties of a T        
        DataTable table = new DataTable(typeof(T).Name);

        // Get all the properties
        System.Reflection.PropertyInfo[] info = typeof(T).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        foreach (System.Reflection.PropertyInfo pi in info)
        {
            Type t = pi.PropertyType;
            // Nullable<T> property types become their underlying type, because a DataColumn cannot
            // hold a Nullable type; for example, int? becomes an int column.
            if (t.IsGenericType && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                t = (new System.ComponentModel.NullableConverter(t)).UnderlyingType;
            table.Columns.Add(pi.Name, t);
        }
        foreach (T item in items)
        {
            // Add the property values per T as rows to the datatable
            var values = new object[info.Length];
            // Values are read through the same info array that made the columns, so each value
            // lands in its own column.
            for (int i = 0; i < info.Length; i++)
            {
                values[i] = info[i].GetValue(item, null);
            }
            table.Rows.Add(values);
        }
        return table;
    }

    /// <summary>
    /// Fills each table of ds into an existing sheet of the template at outputFilePath.
    /// allSheetInfo has one "name,startRow,startColumn" segment per table, separated by ';', in
    /// table order, with a 1-based row and a 0-based column.
    /// </summary>
    public void WriteExcel(DataSet ds, string outputFilePath, string allSheetInfo)
    {
        InitializeWorkbook(outputFilePath);
        for (int k = 0; k < ds.Tables.Count; k++)
        {
            // Segment k goes with table k, so allSheetInfo needs at least as many segments as ds
            // has tables.
            string[] sheetNoAndRownum = allSheetInfo.Split(';');
            string[] sheetNoRowNumAndStartingCol = sheetNoAndRownum[k].Split(',');
            string sheetName = sheetNoRowNumAndStartingCol[0];
            // For example, "Summary,5,2" starts at row index 4, the fifth row, and column index 2,
            // column C.
            int rownum = Convert.ToInt32(sheetNoRowNumAndStartingCol[1]) - 1;
            // Each row's cells begin at the starting column read here.
            int col = Convert.ToInt32(sheetNoRowNumAndStartingCol[2]);
            DataTable dt = ds.Tables[k];
            // The sheet must already exist in the template; GetSheet finds it by name.
            ISheet sheet1 = hssfworkbook.GetSheet(sheetName);
            foreach (DataRow row in dt.Rows)
            {
                object[] RowValues = row.ItemArray;
                IRow row1 = sheet1.CreateRow(rownum);
                for (int i = 0; i < RowValues.Length; i++)
                {
                    // Every value is written as text through Convert.ToString, so numbers and
                    // dates become strings in the cells.
                    row1.CreateCell(col + i).SetCellValue(Convert.ToString(RowValues[i]));
                }
                rownum++;
            }
            // Makes Excel recalculate the template's formulas when the file is opened, so they
            // reflect the new cells.
            sheet1.ForceFormulaRecalculation = true;
            // The whole workbook is saved after each table, so the file on disk gains one filled
            // sheet at a time.
            WriteToFile(outputFilePath);
        }

    }

    private void InitializeWorkbook(string outputFilePath)
    {
        //Read the spreadsheet template from server local path
        // The template file is also the output file; the read stream is not closed here and can
        // hold the file while WriteToFile opens it.
        FileStream fileStream = new FileStream(outputFilePath, FileMode.Open, FileAccess.Read);
        hssfworkbook = new HSSFWorkbook(fileStream);
    }

    /// Write Output File Into Disk
    private void WriteToFile(string outputFilePath)
    {
        // A read-only output file would make the open below fail, so the flag is cleared first.
        FileInfo outputFileInfo = new FileInfo(outputFilePath);

        if (outputFileInfo.IsReadOnly)
        {
            outputFileInfo.IsReadOnly = false;
        }

        //Write the stream data of workbook to the root directory
        FileStream file = new FileStream(outputFilePath, FileMode.Create);
        hssfworkbook.Write(file);
        file.Close();
        file.Dispose();
    }

    public void DisposeObjects()
    {
        // Clears the shared workbook, so a later WriteExcel call has to load the template again
        // through InitializeWorkbook.
        hssfworkbook = null;
    }
}
