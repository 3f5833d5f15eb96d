<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PointReport.aspx.cs" Inherits="ReportPoints_PointReport" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Point Report</title>
    <script type="text/javascript">
        // While "no point" is ticked, the range and 0-point filters are ignored, so they are disabled.
        function pointNull() {
            var off = document.getElementById('cbPoint_PointNull').checked;
            var ids = ['cbPoint_PointRange', 'tbPointFrom', 'tbPointTo', 'cbPoint_PointZero'];
            for (var i = 0; i < ids.length; i++) {
                document.getElementById(ids[i]).disabled = off;
            }
        }

        // Prints the report without its details column.
        function printReport() {
            var w = window.open('', 'print');
            w.document.write('<html><head><meta charset="utf-8" /></head><body>' + document.getElementById('printResultHTML').innerHTML + '</body></html>');
            w.document.close();
            w.print();
            return false;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <input type="hidden" id="alt_langid" runat="server" />
        <h2 id="headerHTML" runat="server"></h2>
        <small id="lbLastUpdate" runat="server"></small>
        <table>
            <tr>
                <td><span id="lbHeader_MemberGroup" runat="server"></span></td>
                <td><asp:DropDownList ID="ddlMemberGroup" runat="server" /></td>
            </tr>
            <tr>
                <td><span id="lbHeader_MemberCode" runat="server"></span></td>
                <td><asp:TextBox ID="tbMemberCode" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:RadioButton ID="rbData_AmountRow" runat="server" GroupName="Data" /></td>
                <td><asp:TextBox ID="tbAmountRow" runat="server" /></td>
            </tr>
            <tr>
                <td colspan="2"><asp:RadioButton ID="rbData_ShowAll" runat="server" GroupName="Data" /></td>
            </tr>
            <tr>
                <td><asp:CheckBox ID="cbPoint_PointRange" runat="server" /></td>
                <td><asp:TextBox ID="tbPointFrom" runat="server" /><span id="lbHeader_To" runat="server"></span><asp:TextBox ID="tbPointTo" runat="server" /></td>
            </tr>
            <tr>
                <td colspan="2"><asp:CheckBox ID="cbPoint_PointZero" runat="server" /></td>
            </tr>
            <tr>
                <td colspan="2"><asp:CheckBox ID="cbPoint_PointNull" runat="server" onclick="pointNull();" /></td>
            </tr>
        </table>
        <asp:Button ID="btnGenerateReport" runat="server" OnClick="btnGenerateReport_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnPrint" runat="server" Text="Print" Enabled="false" UseSubmitBehavior="false" OnClientClick="return printReport();" />
        <br />
        <asp:Label ID="lbErrorMessage" runat="server" ForeColor="Red" />
        <div id="resultHTML" runat="server"></div>
        <div id="printResultHTML" runat="server" style="display:none;"></div>
        <div id="pagingHTML" runat="server"></div>
        <table id="tbl_goToPage" runat="server" style="display:none;">
            <tr>
                <td>
                    <span id="lbHeader_goToPage" runat="server"></span>
                    <asp:TextBox ID="tbGoToPage" runat="server" ValidationGroup="GoToPage" />
                    <asp:RangeValidator ID="vldPageRange" runat="server" ControlToValidate="tbGoToPage" Type="Integer" MinimumValue="1" MaximumValue="1" ValidationGroup="GoToPage" Text="*" />
                    <asp:Button ID="btnGoToPage" runat="server" ValidationGroup="GoToPage" OnClick="btnGoToPage_Click" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
