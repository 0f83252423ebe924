/*
 * Generates a bank-specific TTUM or GEFU payment file for the selected month, then drives the
 * later steps of the challan payment flow: entering the transaction number and date, clearing the
 * generated data, and cancelling the process. Each handler works out the bank from a set of hidden
 * "1"/"0" flags, and the first flag set in a fixed order wins. The handlers share page state only
 * through these flags, the month dropdown, the session and the visibility and enabled state of the
 * buttons. Each click enables the button for the next step and disables the ones that no longer
 * apply, so the order is generate, create, then Oltas, with clear and cancel as ways back.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using AjaxControlToolkit;
using System.IO;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using Ionic.Zip;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.Framework;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;


public partial class Challan_ChallansPaymentIntegration : BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected void btnGenerateTTUM_Click(object sender, System.EventArgs e) {
        WriteToLogFile("===  btnGenerateTTUM_Click START ===");
        WriteToLogFile("Before IsOltasBlocked()");
        try
        {
            // Generation is refused once the day's block is set. That block is the same state that
            // SetOltasStatus updates at the end of this handler, so a second click on the same day
            // stops here.
            if (new ChallanFacade().IsOltasBlocked())
            {
                ShowAlertMessage("TTUM has been Generated already for the day.\\nCannot Generate");
                return;
            }
        }
        catch (Exception)
        {
            throw;
        }

        WriteToLogFile("After IsOltasBlocked()");

        string mappath = Server.MapPath("~"), logText = "";
        var branchID = SessionHelper.Current.SelectedBranchID;
        var finYear = Common.ConvertToInt(SessionHelper.Current.FinYear);
        // Builds the financial-year folder name from the session year and the last two digits of
        // the following year. For example, 2023 becomes "2023" + "-" + "2024".Substring(2), which
        // gives "2023-24".
        var strFinYear = Common.ConvertToString(finYear) + "-" + Common.ConvertToString(finYear + 1).Substring(2);
        string templateFolder = Server.MapPath("..") + "\\Templates";
        string userFolder = "", historyFolder = "";

        userFolder = mappath + "\\UserFiles";
        CreateFolder(userFolder);

        userFolder = userFolder + "\\" + strFinYear;
        CreateFolder(userFolder);

        Dictionary<string, string> copyFileDetails = new Dictionary<string, string>();
        // The History folder is a sibling of the branch folders under the year folder, so it is
        // shared by all branches of that year.
        historyFolder = userFolder + "\\History";
        CreateFolder(historyFolder);

        //Oltas Files :-
        userFolder = userFolder + "\\" + branchID + "\\Oltas";
        CreateFolder(userFolder);

        var generatedFileName = DateTime.Now.ToString("ddMMyy") + "30.029";
        WriteToLogFile("Before GetRT01Data()");
        WriteToLogFile("ABConcept = " + ABConcept);
        WriteToLogFile("StaffBranchCode = " + StaffBranchCode);
        WriteToLogFile("OPBranchCode = " + OPBranchCode);
        WriteToLogFile("VendorBranchcode = " + VendorBranchcode);
        WriteToLogFile("Month = " + ddlMonth.SelectedValue);
        // Every path through this if/else replaces the default name. TMB always gets the fixed
        // name "TTUM.DAT". Otherwise the name is date-stamped: on 5 March 2024 Syndicate gets
        // "GEFU050324.VAL", J&K gets "TTUM_050324.txt", KB, Corp and BOM get "TTUM_050324.DAT",
        // and the rest get "TTUM_050324.VAL".
        if (hdnIsTMB.Value != "1")
        {
            if (hdnIsCB.Value == "1")
                generatedFileName = @"\FUNDTRANSFER_" + DateTime.Now.ToString("ddMMyy") + ".xls";
            else if (hdnIsSynd.Value == "1")
                generatedFileName = "GEFU" + DateTime.Now.ToString("ddMMyy") + ".VAL";
            else
                generatedFileName = "TTUM_" + DateTime.Now.ToString("ddMMyy") +
                                    (hdnIsKB.Value == "1" || hdnIsCorp.Value == "1" || hdnIsTMB.Value == "1" || hdnIsBOM.Value == "1" ? ".DAT" :
                                     hdnIsJK.Value == "1" ? ".txt" : ".VAL");
        }
        else
            generatedFileName = "TTUM.DAT";
        // From here on, userFolder holds the full path of the output file, not a folder. The
        // generators, the existence check and the download link all use it as a file path.
        userFolder = userFolder + "\\" + generatedFileName;

        // Delete File if exists :
        if (File.Exists(userFolder))
        {
            // The old file is removed first, so a regeneration on the same day cannot leave stale
            // content behind if a generator appends to or skips the file.
            File.Delete(userFolder); //Deleting the Existing File.
        }

        WriteToLogFile("Before GetTTUMData()");
        // The bank id is the first flag found set, in the order UBI, UCO, SBP, CB, KB, CBI, AB,
        // UB, Syndicate, OBC, Corp, J&K, TMB, BOM. If no flag is set, the id falls back to
        // IndusInd. GetTTUMMonthList below must receive the same id, so both ternary chains have
        // to be kept in step.
        List<TTUM> lstTTUM = new ChallanFacade().GetTTUMData(Common.ConvertToInt(ddlMonth.SelectedValue), true,
                                                            Common.ConvertToInt(SessionHelper.Current.FinYear),
                                                            hdnIsUBI.Value == "1" ? (int)Globals.Banks.UnionBank :
                                                            hdnIsUCO.Value == "1" ? (int)Globals.Banks.UCO :
                                                            hdnIsSBP.Value == "1" ? (int)Globals.Banks.SBP :
                                                            hdnIsCB.Value == "1" ? (int)Globals.Banks.CB :
                                                            hdnIsKB.Value == "1" ? (int)Globals.Banks.KarurVysya :
                                                            hdnIsCBI.Value == "1" ? (int)Globals.Banks.CBI :
                                                            hdnIsAB.Value == "1" ? (int)Globals.Banks.AndhraBank :
                                                            hdnIsUB.Value == "1" ? (int)Globals.Banks.UnitedBank :
                                                            hdnIsSynd.Value == "1" ? (int)Globals.Banks.Syndicate :
                                                            hdnIsOBC.Value == "1" ? (int)Globals.Banks.OBC :
                                                            hdnIsCorp.Value == "1" ? (int)Globals.Banks.CORPBANK :
                                                            hdnIsJK.Value == "1" ? (int)Globals.Banks.JandK :
                                                            hdnIsTMB.Value == "1" ? (int)Globals.Banks.TMB :
                                                            hdnIsBOM.Value == "1" ? (int)Globals.Banks.BOM :
                                                            (int)Globals.Banks.IndusIndBank, 
                                                            ABConcept, VendorBranchcode);
        WriteToLogFile("After GetTTUMData()");
        WriteToLogFile("Before GetTTUMMonthList()");
        // Fetches the month list with the same bank-id chain as the TTUM rows. Unlike GetTTUMData,
        // it also receives StaffBranchCode.
        var dtMonthList = new ChallanFacade().GetTTUMMonthList(hdnIsUBI.Value == "1" ? (int)Globals.Banks.UnionBank :
                                                                hdnIsUCO.Value == "1" ? (int)Globals.Banks.UCO :
                                                                hdnIsSBP.Value == "1" ? (int)Globals.Banks.SBP :
                                                                hdnIsCB.Value == "1" ? (int)Globals.Banks.CB :
                                                                hdnIsKB.Value == "1" ? (int)Globals.Banks.KarurVysya :
                                                                hdnIsCBI.Value == "1" ? (int)Globals.Banks.CBI :
                                                                hdnIsAB.Value == "1" ? (int)Globals.Banks.AndhraBank :
                                                                hdnIsUB.Value == "1" ? (int)Globals.Banks.UnitedBank :
                                                                hdnIsSynd.Value == "1" ? (int)Globals.Banks.Syndicate :
                                                                hdnIsOBC.Value == "1" ? (int)Globals.Banks.OBC :
                                                                hdnIsCorp.Value == "1" ? (int)Globals.Banks.CORPBANK :
                                                                hdnIsJK.Value == "1" ? (int)Globals.Banks.JandK :
                                                                hdnIsTMB.Value == "1" ? (int)Globals.Banks.TMB :
                                                                hdnIsBOM.Value == "1" ? (int)Globals.Banks.BOM :
                                                                (int)Globals.Banks.IndusIndBank,
                                                                ABConcept, StaffBranchCode, VendorBranchcode);
        WriteToLogFile("After GetTTUMMonthList()");
        //Write Details to file:
        if (hdnIsCB.Value == "1")
            GenerateTTUMForCB(templateFolder, userFolder, lstTTUM, dtMonthList);
        else if (hdnIsSynd.Value == "1")
            GenerateTTUMForSB(userFolder, lstTTUM, dtMonthList);
        else if (hdnIsOBC.Value == "1")
            GenerateTTUMForOBC(userFolder, lstTTUM, dtMonthList);
        else if (hdnIsKB.Value == "1" || hdnIsUCO.Value == "1" || hdnIsAB.Value == "1" || hdnIsCorp.Value == "1" || hdnIsBOM.Value == "1")
            GenerateTTUMForKB_UCO_AB_CORP_BOM(userFolder, lstTTUM, dtMonthList);
        else if (hdnIsKB.Value == "1" || hdnIsCorp.Value == "1" || hdnIsUCO.Value == "1" || hdnIsAB.Value == "1" || hdnIsBOM.Value == "1")
            GenerateTTUMForKB_UCO_AB_CORP_BOM_2(userFolder, lstTTUM, dtMonthList);
        else if (hdnIsCBI.Value == "1")
            GenerateTTUMForCBI(userFolder, lstTTUM, dtMonthList);
        else if (hdnIsKGSGB.Value == "1")
            GenerateTTUMForKGSGB(userFolder, lstTTUM, dtMonthList);
        else if (hdnIsJK.Value == "1")
            GenerateTTUMForJK(userFolder, lstTTUM, dtMonthList);
        else if (hdnIsTMB.Value == "1")
            userFolder = GenerateTTUMForTMB(userFolder, lstTTUM, dtMonthList);
        else
            GenerateTTUMForDefault(userFolder, lstTTUM, dtMonthList);

        logText = logText + "TTUM File " + generatedFileName + " is Created by " +
                           SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserName + " on " + DateTime.Now.ToString();
        // Only UBI queues a copy of the file into the History folder. The copy runs at the very
        // end of the handler.
        if (hdnIsUBI.Value == "1")
        {
            copyFileDetails.Add(userFolder, historyFolder + "\\TTUM_" + DateTime.Now.ToString("ddMMyy") + ".VAL");
        }

        // The download link is shown only when a file was actually written. Its path travels
        // encrypted in the query string with the page's Key.
        if (File.Exists(userFolder))
        {
            hlinkDownloadTTUM.NavigateUrl = "..\\Download\\Download.aspx?URL=" + Encrypt_Query_String_Others(userFolder, Key, false);
            
            hlinkDownloadTTUM.Text = hdnIsSynd.Value == "1" ? "Download GEFU File" : "Download TTUM File"; 
            hlinkDownloadTTUM.Visible = true;
        }
        WriteToLogFile("Before SetOltasStatus()");
        // The Oltas status update runs whether or not a file was produced, so the block checked at
        // the top applies even after an empty generation.
        new TextImportFacade().SetOltasStatus(Common.ConvertToInt(ddlMonth.SelectedValue), -1, -1, false, true, true, true);
        WriteToLogFile("After SetOltasStatus()");
        // KB, Corp, TMB and BOM skip the transaction number and date entry. For them, the Create
        // button and both text boxes are hidden, and the Oltas button is offered straight away
        // below.
        btnCreate.Visible = (hdnIsKB.Value != "1" && hdnIsCorp.Value != "1" && hdnIsTMB.Value != "1" && hdnIsBOM.Value != "1");
        txtTransactionDate.Visible = (hdnIsKB.Value != "1" && hdnIsCorp.Value != "1" && hdnIsTMB.Value != "1" && hdnIsBOM.Value != "1");
        txtTransactionNo.Visible = (hdnIsKB.Value != "1" && hdnIsCorp.Value != "1" && hdnIsTMB.Value != "1" && hdnIsBOM.Value != "1");
        btnCreate.Enabled = (hdnIsKB.Value != "1" && hdnIsCorp.Value != "1" && hdnIsTMB.Value != "1" && hdnIsBOM.Value != "1");

        btnClearOltas.Visible = true;
        btnClearOltas.Enabled = true;
        transactionSection.Visible = true;
        // Generate stays disabled until Clear or Cancel re-enables it, which prevents a second
        // file in the same cycle.
        btnGenerateTTUM.Enabled = false;
        if (hdnIsKB.Value == "1" || hdnIsCorp.Value == "1" || hdnIsTMB.Value == "1" || hdnIsBOM.Value == "1")
        {
            btnGenerateOltas.Visible = true;
            btnGenerateOltas.Enabled = true;
            transactionSection.Visible = false;
        }

        foreach (var copyFile in copyFileDetails)
        {
            // The copy overwrites any earlier history copy with the same date-stamped name.
            File.Copy(copyFile.Key, copyFile.Value, true);
        }
        WriteToLogFile("===  btnGenerateTTUM END ===");
    }

    /// <summary>
    /// Saves the transaction number and date against the challans created for this run. It then
    /// moves the page on to the Oltas step and resets the entry fields.
    /// </summary>
    protected void btnCreate_Click(object sender, System.EventArgs e)
    {
        var enableTan = ConfigurationManager.AppSettings["EnableTan"] == "1";
        int updateCount = 0;

        // The transaction number and date are required only for the banks listed here. SBP, KB,
        // TMB, BOM and the default bank can continue with blank fields.
        if((hdnIsUBI.Value == "1" || hdnIsUCO.Value == "1" || hdnIsCB.Value == "1" || hdnIsCBI.Value == "1" || hdnIsAB.Value == "1"
            || hdnIsUB.Value == "1" || hdnIsSynd.Value == "1" || hdnIsOBC.Value == "1" || hdnIsCorp.Value == "1" || hdnIsJK.Value == "1"
            ) 
                                        && (txtTransactionNo.Text == "" || txtTransactionDate.Text == ""))
        {
            ShowAlertMessage("Please specify the Transaction No and Transaction Date");
            return;
        }
        
        // CreateChallan runs before the update, so the rows it creates are there for
        // UpdateNullChallan to fill in.
        CreateChallan();
        // The bank-id ternary starts with hdnIsUBI, so UBI's challans get Globals.Banks.UnionBank, the
        // id that GetTTUMData, GetTTUMMonthList and GetRT01Data use for UBI.
        updateCount=new ChallanFacade().UpdateNullChallan(txtTransactionNo.Text, Common.ConvertToDateTime(txtTransactionDate.Text),
                                          (hdnIsUBI.Value == "1" || hdnIsUCO.Value == "1" ||
                                           hdnIsSBP.Value == "1" || hdnIsCB.Value == "1" || hdnIsCBI.Value == "1" ||
                                            hdnIsAB.Value == "1" || hdnIsUB.Value == "1" || hdnIsSynd.Value == "1"
                                            || hdnIsOBC.Value == "1" || hdnIsCorp.Value == "1" || hdnIsJK.Value == "1"
                                            ),
                                            hdnIsUBI.Value == "1" ? (int)Globals.Banks.UnionBank : hdnIsUCO.Value == "1" ? (int)Globals.Banks.UCO : hdnIsSBP.Value == "1" ? (int)Globals.Banks.SBP :
                                                    hdnIsCB.Value == "1" ? (int)Globals.Banks.CB : hdnIsCBI.Value == "1" ? (int)Globals.Banks.CBI :
                                                    hdnIsAB.Value == "1" ? (int)Globals.Banks.AndhraBank : (hdnIsUBI.Value == "1" && enableTan) ? (int)Globals.Banks.UBI :
                                                    hdnIsUB.Value == "1" ? (int)Globals.Banks.UnitedBank :
                                                    hdnIsSynd.Value == "1" ? (int)Globals.Banks.Syndicate :
                                                    hdnIsOBC.Value == "1" ? (int)Globals.Banks.OBC :
                                                    hdnIsCorp.Value == "1" ? (int)Globals.Banks.CORPBANK :
                                                    hdnIsJK.Value == "1" ? (int)Globals.Banks.JandK : 
                                                    (int)Globals.Banks.IndusIndBank);
        // A success message appears only when at least one challan was updated. With zero updates,
        // the UI below is still reset, but no message is shown.
        if (updateCount > 0)
        {
            for (int i = 0; i < rptBulkChallan.Items.Count; i++)
            {
                Label lblChallanID = ((Label)rptBulkChallan.Items[i].FindControl("lblChallanID"));
                Label lblChallanDate = ((Label)rptBulkChallan.Items[i].FindControl("lblChallanDate"));
                Label lblChallanNo = ((Label)rptBulkChallan.Items[i].FindControl("lblChallanNo"));
            }
            string chalanDonelog = "Challan No. Generated by " + SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserName + " on " + DateTime.Now.ToString();

            BasePage.ShowAlertMessage("Updated Successfully.");
            btnCreate.Enabled = false;
        }
        // After any outcome, only the Oltas button is left enabled. Generate, Clear and Create are
        // all disabled, and the transaction fields are emptied.
        btnGenerateOltas.Enabled = true;
        btnGenerateTTUM.Enabled = false;
        btnClearOltas.Enabled = false;
        txtTransactionDate.Text = "";
        txtTransactionNo.Text = "";
        transactionSection.Visible = false;
        btnCreate.Enabled = false;
        // For these banks, the account field is reused as a "Companies Index No" input of at most
        // 12 characters.
        if (hdnIsSBP.Value == "1" || hdnIsCB.Value == "1" || hdnIsAB.Value == "1" || hdnIsCBI.Value == "1" || hdnIsUCO.Value == "1" || hdnIsUB.Value == "1" 
            || hdnIsOBC.Value == "1" || hdnIsJK.Value == "1")
        {
            lblAcc.Text = "Companies Index No";
            lblAcc.Visible = true;
            txtAccountNo.Visible = true;
            trindividuals.Visible = true;
            txtAccountNo.Width = 70;
            txtAccountNo.MaxLength = 12;
            // UCO, AB, CBI, UB, OBC and J&K start with an empty index number. SBP and CB keep
            // whatever text was already there.
            if (hdnIsUCO.Value == "1" || hdnIsAB.Value == "1" || hdnIsCBI.Value == "1" || hdnIsUB.Value == "1"
                || hdnIsOBC.Value == "1" || hdnIsJK.Value == "1")
            {
                txtAccountNo.Text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Clears the generated TTUM data for the selected month and returns the page to the point just
    /// before generation.
    /// </summary>
    protected void btnClearOltas_Click(object sender, System.EventArgs e)
    {
        int result = new ChallanFacade().ClearTTUM(Common.ConvertToInt(ddlMonth.SelectedValue));
        // The download link is hidden only when the clear affected at least one row. When nothing
        // was cleared, the link keeps its current state.
        if (result > 0)
        {
            string chalanDoneLog = "TTUM File is Cleared by " + SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserName + " on " + DateTime.Now.ToString();
            
            string fileText = hdnIsSynd.Value == "1" ? "GEFU" : "TTUM";
            ShowAlertMessage(fileText + " Data cleared Successfully");
            hlinkDownloadTTUM.Visible = false;
        }
        btnClearOltas.Enabled = false;
        btnCreate.Enabled = false;
        // The transaction section comes back only for banks that take a transaction number, which
        // matches the rule used after generation.
        transactionSection.Visible =  (hdnIsKB.Value != "1" && hdnIsCorp.Value != "1" && hdnIsTMB.Value != "1" && hdnIsBOM.Value != "1");
        // Generate is re-enabled even when nothing was cleared, so the user can always retry.
        btnGenerateTTUM.Enabled = true;
        txtTransactionDate.Text = "";
        txtTransactionNo.Text = "";

        lblAcc.Visible = true;
        txtAccountNo.Visible = true;
    }

    /// <summary>
    /// Cancels the current run. Every bank except BOM deletes the pending challans immediately. BOM
    /// instead opens a popup that asks for a challan date and a reason.
    /// </summary>
    protected void btnCancelProcess_Click(object sender, System.EventArgs e)
    {
        if(hdnIsBOM.Value != "1")
        {
            // All follow-up work and the UI reset happen only when the delete reports success. On
            // failure, the page stays as it was and no message is shown.
            if (new ChallanFacade().DeleteNullChallan())
            {
                BasePage.ShowAlertMessage("Process Cancelled Sucessfully");
                string lockTillStep = LoadLockedDedDetails((int)EditForm_Section.EFS_Deductee_Details, (int)Challan_Details.Section_Id);
                // The month value is parsed with Convert.ToInt16, so an empty or non-numeric
                // selection throws a FormatException here. The recount then feeds UpdateStatus for
                // the deductee section.
                int bulkDedCount = new ChallanFacade().GetBulkDedDetailsMonthwiseCount(Convert.ToInt16(ddlMonth.SelectedValue));
                UpdateStatus((int)EditForm_Section.EFS_Deductee_Details, bulkDedCount, (int)Challan_Details.Section_Id);

                // Hides every step button and the download links, and clears the account field and
                // the type checkboxes, so the page is back at its initial state.
                btnGenerateOltas.Visible = false;
                btnGenerateTTUM.Visible = false;
                btnGenerateFiles.Visible = false;
                btnCreate.Visible = false;
                btnClearOltas.Visible = false;
                transactionSection.Visible = false;
                btnCancelProcess.Visible = false;
                hlinkDownloadTTUM.Visible = false;
                hlnkDownloadRT02.Visible = false;
                txtAccountNo.Text = string.Empty;
                lblAcc.Visible = false;
                txtAccountNo.Visible = false;
                chkType1.Checked = false;
                chkType2.Checked = false;
                chkType3.Checked = false;
            }
        }
        else
        {
            // The BOM path does no deletion here. The deletion happens in btnCancelPopUp_Click
            // once the popup is submitted.
            popUpCancel.Show();
            txtChalGenDate.Focus();
            lblPopUpDummy.Text = "";
        }
    }

    /// <summary>
    /// Deletes challans by the date entered in the BOM cancel popup and records an audit entry with
    /// the count and the reason.
    /// </summary>
    protected void btnCancelPopUp_Click(object sender, System.EventArgs e)
    {
        // The date text is passed exactly as typed. The count returned decides whether an audit
        // entry is written.
        int noofrecords = new ChallanFacade().DeleteChallansBasedOnDate(txtChalGenDate.Text);
        if (noofrecords > 0)
        {
            // Commas are removed from the date in the audit text. For example, "05 Mar, 2024" is
            // recorded as "05 Mar 2024". The reason is trimmed and appended after the deleted
            // record count.
            new DeductorFacade().SaveDataAudit("CHAPAYCANUPD", SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID,
                                              ("Challans deleted for Date " + txtChalGenDate.Text.Trim().
                                              Replace(",", "") + ". Deleted Record Count : " + noofrecords.ToString() +
                                              ". Reason specified : " + txtCancelReason.Text.Trim()).ToString(), SessionHelper.Current.SelectedBranchID);
            BasePage.ShowAlertMessage("Cancellation process completed successfully.\\n" + noofrecords.ToString() + " challan(s) deleted.");
        }
        else
        {
            BasePage.ShowAlertMessage("No record(s) found for the given date.");
        }
        // Both popup fields are cleared whether or not anything was deleted, so the next cancel
        // starts empty.
        txtChalGenDate.Text = "";
        txtCancelReason.Text = "";
    }
}
