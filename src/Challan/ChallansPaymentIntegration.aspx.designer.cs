//------------------------------------------------------------------------------
// The controls of ChallansPaymentIntegration.aspx that the page's code uses.
//------------------------------------------------------------------------------

public partial class Challan_ChallansPaymentIntegration
{
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.TextBox txtAccountNo;
    protected global::System.Web.UI.WebControls.TextBox txtTransactionNo;
    protected global::System.Web.UI.WebControls.TextBox txtTransactionDate;
    protected global::System.Web.UI.WebControls.TextBox txtIndividuals;
    protected global::System.Web.UI.WebControls.TextBox txtChalGenDate;
    protected global::System.Web.UI.WebControls.TextBox txtCancelReason;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsUBI;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsUCO;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsSBP;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsCB;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsKB;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsCBI;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsAB;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsUB;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsSynd;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsOBC;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsCorp;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsJK;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsTMB;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsBOM;
    protected global::System.Web.UI.WebControls.HiddenField hdnIsKGSGB;
    protected global::System.Web.UI.WebControls.HyperLink hlinkDownloadTTUM;
    protected global::System.Web.UI.WebControls.HyperLink hlnkDownloadRT02;
    protected global::System.Web.UI.WebControls.HyperLink hlnDownloadRT;
    protected global::System.Web.UI.WebControls.HyperLink hlinkDownloadText;
    protected global::System.Web.UI.WebControls.Button btnGenerateTTUM;
    protected global::System.Web.UI.WebControls.Button btnCreate;
    protected global::System.Web.UI.WebControls.Button btnClearOltas;
    protected global::System.Web.UI.WebControls.Button btnGenerateOltas;
    protected global::System.Web.UI.WebControls.Button btnCancelProcess;
    protected global::System.Web.UI.WebControls.Button btnGenerateFiles;
    protected global::System.Web.UI.WebControls.Button btnCancelPopUp;
    protected global::System.Web.UI.WebControls.Label lblAcc;
    protected global::System.Web.UI.WebControls.Label lblPopUpDummy;
    protected global::System.Web.UI.WebControls.Repeater rptBulkChallan;
    protected global::System.Web.UI.WebControls.CheckBox chkType1;
    protected global::System.Web.UI.WebControls.CheckBox chkType2;
    protected global::System.Web.UI.WebControls.CheckBox chkType3;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trindividuals;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl transactionSection;
    protected global::AjaxControlToolkit.ModalPopupExtender popUpCancel;
}
