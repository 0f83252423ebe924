using System;
using System.Configuration;
using System.Globalization;
using System.Web.UI.WebControls;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer.Facade;
using NPOI.HSSF.UserModel;

public partial class Challan_ChallansPaymentIntegration : BasePage
{
    private HSSFWorkbook hssfworkbook;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // The months of the financial year, April ("4") to March ("3").
            for (int i = 0; i < 12; i++)
            {
                int month = (i + 3) % 12 + 1;
                ddlMonth.Items.Add(new ListItem(CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month), month.ToString()));
            }
            // The bank of the Bank setting: "UBI" sets hdnIsUBI. IndusInd has no field of its own.
            HiddenField bankField = FindControl("hdnIs" + ConfigurationManager.AppSettings["Bank"]) as HiddenField;
            if (bankField != null)
            {
                bankField.Value = "1";
            }
        }
    }

    protected void btnGenerateOltas_Click(object sender, EventArgs e)
    {
        WriteToLogFile("===  btnGenerateOltas_Click START ===");
        // KB, Corp, TMB and BOM skip the transaction step, so their challans are created here.
        if (hdnIsKB.Value == "1" || hdnIsCorp.Value == "1" || hdnIsTMB.Value == "1" || hdnIsBOM.Value == "1")
        {
            CreateChallan();
        }
        if (hdnIsUBI.Value == "1")
            GenerateFilesForUBI();
        else if (hdnIsJK.Value == "1")
            GenerateFilesForJK();
        else if (hdnIsBOM.Value == "1")
            GenerateFilesForBOM();
        else if (hdnIsKB.Value == "1" || hdnIsCorp.Value == "1" || hdnIsTMB.Value == "1")
            GenerateFilesForTMB(hdnIsCorp.Value == "1");
        WriteToLogFile("===  btnGenerateOltas_Click END ===");
    }

    /// <summary>
    /// Creates the challans of the selected month from its deductions that have none yet, and lists them.
    /// </summary>
    private void CreateChallan()
    {
        rptBulkChallan.DataSource = new ChallanFacade().CreateChallan(Common.ConvertToInt(ddlMonth.SelectedValue), Common.ConvertToInt(SessionHelper.Current.FinYear));
        rptBulkChallan.DataBind();
    }
}
