// The controls declared in PointReport.aspx, the other half of ReportPoints_PointReport.

public partial class ReportPoints_PointReport
{
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden alt_langid;
    protected global::System.Web.UI.WebControls.Label lbErrorMessage;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl headerHTML;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lbLastUpdate;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lbHeader_MemberGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lbHeader_MemberCode;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lbHeader_To;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lbHeader_goToPage;

    protected global::System.Web.UI.WebControls.DropDownList ddlMemberGroup;
    protected global::System.Web.UI.WebControls.TextBox tbMemberCode;
    protected global::System.Web.UI.WebControls.RadioButton rbData_AmountRow;
    protected global::System.Web.UI.WebControls.TextBox tbAmountRow;
    protected global::System.Web.UI.WebControls.RadioButton rbData_ShowAll;
    protected global::System.Web.UI.WebControls.CheckBox cbPoint_PointRange;
    protected global::System.Web.UI.WebControls.TextBox tbPointFrom;
    protected global::System.Web.UI.WebControls.TextBox tbPointTo;
    protected global::System.Web.UI.WebControls.CheckBox cbPoint_PointZero;
    protected global::System.Web.UI.WebControls.CheckBox cbPoint_PointNull;
    protected global::System.Web.UI.WebControls.Button btnGenerateReport;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Button btnPrint;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl resultHTML;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl printResultHTML;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl pagingHTML;

    protected global::System.Web.UI.HtmlControls.HtmlTable tbl_goToPage;
    protected global::System.Web.UI.WebControls.TextBox tbGoToPage;
    protected global::System.Web.UI.WebControls.RangeValidator vldPageRange;
    protected global::System.Web.UI.WebControls.Button btnGoToPage;
}
