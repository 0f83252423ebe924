<%@ Page Language="C#" AutoEventWireup="true" Inherits="Challan_ChallansPaymentIntegration" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Challans Payment Integration</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>Challans Payment Integration</h2>
        <asp:HiddenField ID="hdnIsUBI" runat="server" />
        <asp:HiddenField ID="hdnIsUCO" runat="server" />
        <asp:HiddenField ID="hdnIsSBP" runat="server" />
        <asp:HiddenField ID="hdnIsCB" runat="server" />
        <asp:HiddenField ID="hdnIsKB" runat="server" />
        <asp:HiddenField ID="hdnIsCBI" runat="server" />
        <asp:HiddenField ID="hdnIsAB" runat="server" />
        <asp:HiddenField ID="hdnIsUB" runat="server" />
        <asp:HiddenField ID="hdnIsSynd" runat="server" />
        <asp:HiddenField ID="hdnIsOBC" runat="server" />
        <asp:HiddenField ID="hdnIsCorp" runat="server" />
        <asp:HiddenField ID="hdnIsJK" runat="server" />
        <asp:HiddenField ID="hdnIsTMB" runat="server" />
        <asp:HiddenField ID="hdnIsBOM" runat="server" />
        <asp:HiddenField ID="hdnIsKGSGB" runat="server" />
        <table>
            <tr>
                <td>Month</td>
                <td><asp:DropDownList ID="ddlMonth" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblAcc" runat="server" Text="Pool Account No" /></td>
                <td><asp:TextBox ID="txtAccountNo" runat="server" /></td>
            </tr>
            <tr id="trindividuals" runat="server" visible="false">
                <td>Individuals No</td>
                <td><asp:TextBox ID="txtIndividuals" runat="server" /></td>
            </tr>
            <tr>
                <td></td>
                <td>
                    <asp:CheckBox ID="chkType1" runat="server" />
                    <asp:CheckBox ID="chkType2" runat="server" />
                    <asp:CheckBox ID="chkType3" runat="server" />
                </td>
            </tr>
        </table>
        <div id="transactionSection" runat="server" visible="false">
            Transaction No <asp:TextBox ID="txtTransactionNo" runat="server" />
            Transaction Date (dd/MM/yyyy) <asp:TextBox ID="txtTransactionDate" runat="server" />
            <asp:Button ID="btnCreate" runat="server" Text="Create" Visible="false" OnClick="btnCreate_Click" />
        </div>
        <p>
            <asp:Button ID="btnGenerateTTUM" runat="server" Text="Generate TTUM" OnClick="btnGenerateTTUM_Click" />
            <asp:Button ID="btnClearOltas" runat="server" Text="Clear" Visible="false" OnClick="btnClearOltas_Click" />
            <asp:Button ID="btnGenerateOltas" runat="server" Text="Generate OLTAS" Enabled="false" OnClick="btnGenerateOltas_Click" />
            <asp:Button ID="btnGenerateFiles" runat="server" Text="Generate Files" Visible="false" />
            <asp:Button ID="btnCancelProcess" runat="server" Text="Cancel Process" OnClick="btnCancelProcess_Click" />
        </p>
        <p>
            <asp:HyperLink ID="hlinkDownloadTTUM" runat="server" Visible="false" />
            <asp:HyperLink ID="hlnkDownloadRT02" runat="server" Visible="false" />
            <asp:HyperLink ID="hlnDownloadRT" runat="server" Visible="false" />
            <asp:HyperLink ID="hlinkDownloadText" runat="server" Visible="false" />
        </p>
        <asp:Repeater ID="rptBulkChallan" runat="server">
            <HeaderTemplate><table><tr><th>Challan ID</th><th>Challan Date</th><th>Challan No</th></tr></HeaderTemplate>
            <ItemTemplate>
                <tr>
                    <td><asp:Label ID="lblChallanID" runat="server" Text='<%# Eval("ChallanID") %>' /></td>
                    <td><asp:Label ID="lblChallanDate" runat="server" Text='<%# Eval("ChallanDate", "{0:dd/MM/yyyy}") %>' /></td>
                    <td><asp:Label ID="lblChallanNo" runat="server" Text='<%# Eval("ChallanNo") %>' /></td>
                </tr>
            </ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
        <asp:Panel ID="pnlCancel" runat="server">
            <h3>Cancel challans</h3>
            Challan generation date (dd/MM/yyyy) <asp:TextBox ID="txtChalGenDate" runat="server" />
            Reason <asp:TextBox ID="txtCancelReason" runat="server" />
            <asp:Button ID="btnCancelPopUp" runat="server" Text="Cancel Challans" OnClick="btnCancelPopUp_Click" />
            <asp:Label ID="lblPopUpDummy" runat="server" />
        </asp:Panel>
        <ajaxToolkit:ModalPopupExtender ID="popUpCancel" runat="server" PopupControlID="pnlCancel" />
    </form>
</body>
</html>
