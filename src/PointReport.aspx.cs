/*
 * Builds a paged report of member point totals. A search is turned into a query string by a
 * redirect, and the following GET request reads it back, refills the form and runs the query.
 * Page_Load restores the filters, and Detect_Condition turns them into a page query and a matching
 * count query. GenerateReport renders the rows, a print copy of the table and the page links,
 * which GetUrlPaging encodes back into the same query string. The go to page button rebuilds such
 * a URL from the posted form, while the Excel export reruns the filters from the first row and
 * writes the table as a spreadsheet download. One MySQL connection is opened in Page_Load, shared
 * by every query of the request and closed in Page_Unload.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using MySql.Data.MySqlClient;
using POSMySQL;
using POSMySQL.POSControl;

public partial class ReportPoints_PointReport : System.Web.UI.Page
{
    /// <summary>
    /// Replaced in Page_Load by the connection from EstablishConnection. Every query of the request
    /// runs on it, and Page_Unload closes it.
    /// </summary>
    MySqlConnection objCon = new MySqlConnection();
    CDBUtil objDB = new CDBUtil();

    /// <summary>
    /// Rows per report page. It sets each LIMIT size, the index range carried in page URLs and the
    /// divisor for every total page count.
    /// </summary>
    private const int _LIMITPERPAGE = 100;
    /// <summary>
    /// Up to this many pages the pager lists every page; above it, the pager shows a window of
    /// pages around the current one.
    /// </summary>
    private const int _MAXPAGES = 40;

    /// <summary>
    /// These four hold values read from the query string in Page_Load before they are handed to
    /// Detect_Condition.
    /// </summary>
    private int currentPage;
    private int limitFrom;
    private int limitTo;
    private int amount;
    /// <summary>
    /// Thousands separators and no decimals, so 1234.6 prints as "1,235"; used for row numbers,
    /// point totals and page numbers.
    /// </summary>
    private const string qtyFormat = "#,##0";
    /// <summary>
    /// Day without a leading zero, two-digit month and year, and 24-hour time, used for the point
    /// update date in both the report and the export.
    /// </summary>
    private const string shortdatetimeFormat = "d/MM/yy HH:mm";

    private string[] lang_memberGridview_en = { "No.", "Member Code  ", "Member Group  ", "Member Name  ", "Total Points  ", "Update Date  ", "Member Usage Infomation  " };
    private string[] lang_memberGridview_th = { "ลำดับ", "รหัสสมาชิก  ", "กลุ่มสมาชิก  ", "ชื่อสมาชิก  ", "แต้มสะสมทั้งหมด  ", "วันที่ปรับปรุง  ", "ข้อมูลการใช้งานของสมาชิก  " };

    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected new ASP.GlobalParam ApplicationInstance
    {
        get { return (ASP.GlobalParam)Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing language in the session falls back to 1, which InitialWidget and the report
        // headers treat as English.
        if (Convert.ToString(Session["LangID"]) == "")
        {
            Session["LangID"] = 1;
        }

        this.alt_langid.Value = Convert.ToString(Session["LangID"]);

        try
        {
            // On failure the error text is appended to the page and the request goes on with the
            // connection created by the field initializer.
            objCon = objDB.EstablishConnection();
        }
        catch (Exception ex)
        {
            lbErrorMessage.Text += "- Connection Error : " + ex.ToString() + "<br>";
        }

        // Only a first GET sets the defaults and runs the search; on a postback the button
        // handlers read the form as it was posted.
        if (!IsPostBack)
        {
            this.cbPoint_PointZero.Checked = true;
            this.rbData_AmountRow.Checked = true;

            InitialWidget(Convert.ToInt32(Session["LangID"]));

            // The list must be bound before GroupID from the query string is selected below, so
            // that the item to select exists.
            GenerateMemberGroup();

            // A Page parameter means the request came from a URL built by btnGenerateReport_Click,
            // btnGoToPage_Click or a pager link; its values refill the form so that later
            // postbacks see the same filters.
            if (Request.QueryString["Page"] != null)
            {
                limitFrom = 0;
                limitTo = 0;

                string query_memberCode = "";
                int query_groupId = 0;

                int query_totalpage = 0;

                double query_pointFrom = 0.00;
                double query_pointTo = 0.00;

                // Flags arrive as "1" or "0"; a missing flag converts to 0 and so reads as false.
                bool query_onviewAll = Convert.ToInt32(Request.QueryString["ViewAll"]) == 1;
                bool query_onviewRange = Convert.ToInt32(Request.QueryString["ViewRange"]) == 1;
                bool query_onviewZero = Convert.ToInt32(Request.QueryString["ViewZero"]) == 1;
                bool query_onviewNull = Convert.ToInt32(Request.QueryString["ViewNull"]) == 1;

                currentPage = Convert.ToInt32(Request.QueryString["Page"]);
                query_totalpage = Convert.ToInt32(Request.QueryString["TotalPage"]);

                // GroupID is expected whenever Page is present; its value selects the matching
                // item of the list bound above and is parsed separately for the query.
                ddlMemberGroup.SelectedValue = Request.QueryString["GroupID"].ToString();
                query_groupId = Convert.ToInt32(Request.QueryString["GroupID"]);

                if (Request.QueryString["MemberCode"] != null)
                {
                    query_memberCode = Request.QueryString["MemberCode"];
                    tbMemberCode.Text = query_memberCode;
                }

                // Under show all the row amount is not read here. The amount stays 0, and
                // GenerateReport replaces it with the counted total.
                if (!query_onviewAll)
                {
                    amount = Convert.ToInt32(Request.QueryString["RowAmount"]);
                    tbAmountRow.Text = Convert.ToString(amount);
                    rbData_AmountRow.Checked = true;
                    rbData_ShowAll.Checked = false;
                }
                else
                {
                    rbData_AmountRow.Checked = false;
                    rbData_ShowAll.Checked = true;
                }

                // The starting index becomes the LIMIT offset, so page 3 arrives as IndexFrom=200.
                if (Request.QueryString["IndexFrom"] != null)
                {
                    limitFrom = Convert.ToInt32(Request.QueryString["IndexFrom"]);
                }

                if (Request.QueryString["IndexTo"] != null)
                {
                    limitTo = Convert.ToInt32(Request.QueryString["IndexTo"]);
                }

                if (query_onviewRange)
                {
                    cbPoint_PointRange.Checked = true;

                    if (Request.QueryString["PointFrom"] != null)
                    {
                        // Point bounds are parsed with the same culture-dependent conversion that
                        // wrote them into the URL.
                        query_pointFrom = Convert.ToDouble(Request.QueryString["PointFrom"]);
                        tbPointFrom.Text = Convert.ToString(query_pointFrom);
                    }

                    if (Request.QueryString["PointTo"] != null)
                    {
                        query_pointTo = Convert.ToDouble(Request.QueryString["PointTo"]);
                        tbPointTo.Text = Convert.ToString(query_pointTo);
                    }
                }
                else
                {
                    this.cbPoint_PointRange.Checked = false;
                }

                cbPoint_PointZero.Checked = query_onviewZero;
                cbPoint_PointNull.Checked = query_onviewNull;
                // Runs the search with the restored values. TotalPage is compared with Page to
                // decide whether this is the last page, which gets a shortened LIMIT.
                Detect_Condition(query_groupId, query_memberCode, query_onviewAll, amount, query_onviewRange, query_pointFrom, query_pointTo, query_onviewZero, query_onviewNull, Convert.ToInt32(Session["LangID"]), currentPage, query_totalpage, limitFrom, limitTo);
            }
        }
        // Registered on every load, first visit and postback alike, so the client-side pointNull
        // function runs after each render.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "pointNull", "pointNull();", true);
    }
    /// <summary>
    /// Sets the header, labels, button texts and placeholders for language 1 or 2; any other
    /// language id leaves the texts from the markup.
    /// </summary>
    private void InitialWidget(int langId)
    {
        lbLastUpdate.InnerText = "Last Update : 2019/04/29 GMT+7";
        switch (langId)
        {
            default:
                break;
            case 1:
                headerHTML.InnerText = "Member points summary report";

                lbHeader_MemberGroup.InnerText = "Member Group";
                lbHeader_MemberCode.InnerText = "Member Code";
                tbMemberCode.Attributes.Add("placeholder", "Ext. 0123456789, 123,_DUP");
                lbHeader_To.InnerText = " to ";

                rbData_AmountRow.Text = "Data amount. (Row(s))";
                tbAmountRow.Attributes.Add("placeholder", "Default = 100");
                rbData_ShowAll.Text = "Show all";

                cbPoint_PointRange.Text = "Points Range";
                cbPoint_PointZero.Text = "View member who have 0 point";
                cbPoint_PointNull.Text = "View member who not have point ";

                btnGenerateReport.Text = "Search";
                lbHeader_goToPage.InnerText = "Go to page : ";
                btnGoToPage.Text = "Go";
                break;
            case 2:
                headerHTML.InnerText = "รายงานสรุปแต้มสะสมสมาชิก";

                lbHeader_MemberGroup.InnerText = "กลุ่มสมาชิก";
                lbHeader_MemberCode.InnerText = "รหัสสมาชิก";
                tbMemberCode.Attributes.Add("placeholder", "เช่น 0123456789, 123,_DUP");
                lbHeader_To.InnerText = " ถึง ";

                rbData_AmountRow.Text = "จำนวนข้อมูล (แถว)";
                tbAmountRow.Attributes.Add("placeholder", "ค่าเริ่มต้น = 100");
                rbData_ShowAll.Text = "แสดงข้อมูลทั้งหมด";

                cbPoint_PointRange.Text = "ช่วงแต้มสะสม";
                cbPoint_PointZero.Text = "สมาชิกที่แต้มสะสมเท่ากับ 0";
                cbPoint_PointNull.Text = "สมาชิกที่ไม่มีแต้มสะสม";

                btnGenerateReport.Text = "ค้นหา";
                lbHeader_goToPage.InnerText = "ไปยังหน้า : ";
                btnGoToPage.Text = "ไป";
                break;
        }
    }

    /// <summary>
    /// Fills the group list from groups that are not deleted and have an id above 1, and puts an
    /// all groups item with value 0 at the top. Detect_Condition and the export read value 0 as no
    /// group filter. An empty result or a query error leaves only a no item entry, also with value
    /// 0.
    /// </summary>
    private void GenerateMemberGroup()
    {
        DataTable dtMemberGroup = new DataTable();
        ddlMemberGroup.Items.Clear();
        try
        {
            dtMemberGroup = objDB.List("SELECT * FROM membergroup WHERE Deleted = 0 AND MemberGroupID > 1;", objCon);
            if (dtMemberGroup.Rows.Count > 0)
            {
                ddlMemberGroup.DataTextField = "MemberGroupName";
                ddlMemberGroup.DataValueField = "MemberGroupID";
                ddlMemberGroup.DataSource = dtMemberGroup;
                ddlMemberGroup.DataBind();

                ddlMemberGroup.Items.Insert(0, (Convert.ToInt32(Session["LangID"]) == 2 ? "ทุกกลุ่ม" : "All group"));
                ddlMemberGroup.Items[0].Value = "0";
            }
            else
            {
                ddlMemberGroup.Items.Insert(0, "-- No item --");
                ddlMemberGroup.Items[0].Value = "0";
            }
        }
        catch (Exception ex)
        {
            lbErrorMessage.Text += "- Bind Member Group Error : " + ex.ToString() + "<br>";
            ddlMemberGroup.Items.Insert(0, "-- No item --");
            ddlMemberGroup.Items[0].Value = "0";
        }
    }
    /// <summary>
    /// Builds two queries with the same joins and filters: one returns the rows of the requested
    /// page, and the other has no LIMIT and is used only for its number of rows. Deleted members
    /// and members of group 1 are left out of both. The point options then decide which totals
    /// pass, and the page number picks the LIMIT.
    /// </summary>
    private void Detect_Condition(int groupId, string code, bool viewAll, int row, bool viewRange, double pointFrom, double pointTo,
                                  bool viewZero, bool viewNull, int langId, int page, int totalpage, int indexFrom, int indexTo)
    {
        string query_total = "SELECT COUNT(*) AS totalRows";
        // MemberActivated is selected only here, for the not active mark in the on-screen report.
        string query = "SELECT m.MemberID , m.MemberGroupID , mg.MemberGroupName , m.MemberCode , m.MemberFirstName, m.MemberLastName , rs.TotalPoint , rs.UpdateDate, m.Activated as MemberActivated ";
        // The LEFT JOIN keeps members who have no rewardpointsummary row; their TotalPoint comes
        // back as NULL.
        query += " FROM members m LEFT JOIN rewardpointsummary rs ON m.MemberID = rs.MemberID INNER JOIN membergroup mg ON m.MemberGroupID = mg.MemberGroupID WHERE m.Deleted = 0 AND m.MemberGroupID <> 1";
        query_total += " FROM members m LEFT JOIN rewardpointsummary rs ON m.MemberID = rs.MemberID INNER JOIN membergroup mg ON m.MemberGroupID = mg.MemberGroupID WHERE m.Deleted = 0 AND m.MemberGroupID <> 1";

        if (groupId > 0)
        {
            query += " AND m.MemberGroupID = " + groupId;
            query_total += " AND m.MemberGroupID = " + groupId;
        }

        // The code is escaped before it goes into the LIKE pattern and matches anywhere in the
        // member code, so 123 also finds 0123456.
        if (code.Length > 0)
        {
            string safeCode = MySqlHelper.EscapeString(code);
            query += " AND m.MemberCode LIKE '%" + safeCode + "%'";
            query_total += " AND m.MemberCode LIKE '%" + safeCode + "%'";
        }

        // The no points option overrides both the range and the zero option, because NULL fails
        // every comparison.
        if (viewNull)
        {
            query += " AND rs.TotalPoint IS NULL";
            query_total += " AND rs.TotalPoint IS NULL";
        }
        else
        {
            // With the zero box unchecked, TotalPoint > 0 also drops NULL rows. With it checked
            // and no range, no point condition is added, so members with zero, positive or no
            // points all appear. A range of 0 to 50 with zero unchecked keeps only totals above 0
            // up to 50.
            if (viewRange)
            {
                query += " AND rs.TotalPoint >= " + pointFrom + " AND rs.TotalPoint <= " + pointTo;
                query_total += " AND rs.TotalPoint >= " + pointFrom + " AND rs.TotalPoint <= " + pointTo;
            }

            if (!viewZero)
            {
                query += " AND rs.TotalPoint > 0";
                query_total += " AND rs.TotalPoint > 0";
            }
        }

        query += " GROUP BY m.MemberID , m.MemberGroupID , mg.MemberGroupName , m.MemberCode , m.MemberFirstName, m.MemberLastName , rs.TotalPoint , rs.UpdateDate ORDER BY rs.TotalPoint DESC , m.MemberID ASC";
        // The count query keeps the GROUP BY, so it returns one row per report row, and
        // GenerateReport counts those rows instead of reading totalRows.
        query_total += " GROUP BY m.MemberID , m.MemberGroupID , mg.MemberGroupName , m.MemberCode , m.MemberFirstName, m.MemberLastName , rs.TotalPoint , rs.UpdateDate ORDER BY rs.TotalPoint DESC , m.MemberID ASC";

        // On the last page the LIMIT takes only the remainder of the requested amount. For 250
        // rows over 3 pages, page 3 gets LIMIT 200, 50; 300 rows leave no remainder and give LIMIT
        // 200, 100. Every other page takes a full 100.
        if (page == totalpage)
        {
            var mod = row % _LIMITPERPAGE;
            if (mod > 0)
            {
                query += " LIMIT " + indexFrom + ", " + mod.ToString();
            }
            else
            {
                query += " LIMIT " + indexFrom + ", " + _LIMITPERPAGE.ToString();
            }
        }
        else
        {
            query += " LIMIT " + indexFrom + ", " + _LIMITPERPAGE.ToString();
        }

        GenerateReport(query, query_total, groupId, code, viewAll, row, viewRange, pointFrom, pointTo, viewZero, viewNull, page, indexFrom, indexTo, langId);
    }

    /// <summary>
    /// Runs the count query first, because under show all the row total replaces the requested
    /// amount and drives the page count. It then runs the page query and writes two tables: the
    /// on-screen one with a member info link per row, and a print copy without it. Last comes the
    /// pager, when there are more rows than one page holds.
    /// </summary>
    public void GenerateReport(string querycommand, string querycommand_total, 
                               int groupId, string code, bool viewAll, int row, bool viewRange, double pointFrom, double pointTo,
                               bool viewZero, bool viewNull, int page, int indexFrom, int indexTo, int langid)
    {
        DataTable tblResult = new DataTable();
        DataTable tblResult_total = new DataTable();

        System.Text.StringBuilder htmlBuilder = new System.Text.StringBuilder();
        System.Text.StringBuilder printHtmlBuilder = new System.Text.StringBuilder();
        System.Text.StringBuilder pagingBuilder = new System.Text.StringBuilder();

        int rowCount_total = 0;
        int totalpage_result = 0;

        bool isOK = true;

        // Export and print stay disabled unless the page query returns rows.
        btnExportExcel.Enabled = false;
        btnPrint.Enabled = false;
        btnPrint.ForeColor = System.Drawing.Color.Black;

        try
        {
            // A failed count leaves the total at 0 and the row amount unchanged, and the report
            // query below still runs.
            tblResult_total = objDB.List(querycommand_total, objCon);
            if (tblResult_total.Rows.Count > 0)
            {
                rowCount_total = tblResult_total.Rows.Count;
                // Under show all the total also goes into the amount box, which btnGoToPage_Click
                // reads back to size its page count.
                if (viewAll)
                {
                    row = rowCount_total;
                    tbAmountRow.Text = Convert.ToString(row);
                }
            }
        }
        catch (Exception ex)
        {
            lbErrorMessage.Text += "- Bind total Rows error : " + ex.ToString() + "<br>";
        }

        try
        {
            tblResult = objDB.List(querycommand, objCon);

            htmlBuilder.Append("<table style=\"border:1px solid black; width:100%;\" class=\"report\">");
            printHtmlBuilder.Append("<table style=\"border:1px solid black; width:100%;\" class=\"report\">");

            switch (langid)
            {
                case 1:
                    htmlBuilder.Append("<tr><th>No.</th><th>Member Code</th><th>Member Group</th><th>Member Name</th><th>Total Points</th><th>Updated</th><th>Member Infomation</th></tr>");
                    printHtmlBuilder.Append("<tr><th>No.</th><th>Member Code</th><th>Member Group</th><th>Member Name</th><th>Total Points</th><th>Updated</th></tr>");
                    break;
                case 2:
                    htmlBuilder.Append("<tr><th>ลำดับ</th><th>รหัสสมาชิก</th><th>กลุ่มสมาชิก</th><th>ชื่อสมาชิก</th><th>แต้มสะสมทั้งหมด</th><th>ปรับปรุงข้อมูล</th><th>ข้อมูลสมาชิก</th></tr>");
                    printHtmlBuilder.Append("<tr><th>ลำดับ</th><th>รหัสสมาชิก</th><th>กลุ่มสมาชิก</th><th>ชื่อสมาชิก</th><th>แต้มสะสมทั้งหมด</th><th>ปรับปรุงข้อมูล</th></tr>");
                    break;
                default:
                    break;
            }
            if (tblResult.Rows.Count > 0)
            {
                for (int i2 = 0; i2 < tblResult.Rows.Count; i2++)
                {
                    double sum_points = 0.0;
                    string member_info = "", member_firstname = "", member_lastname = "", updated_date = "-";
                    DateTime updatedDt = new DateTime();

                    // A NULL date shows as a dash and NULL points show as 0; the date is parsed
                    // from its string form before it is reformatted.
                    if (tblResult.Rows[i2]["UpdateDate"] != System.DBNull.Value)
                    {
                        updatedDt = DateTime.Parse(tblResult.Rows[i2]["UpdateDate"].ToString());
                        updated_date = updatedDt.ToString(shortdatetimeFormat);
                    }
                    if (tblResult.Rows[i2]["TotalPoint"] != System.DBNull.Value)
                    {
                        sum_points = Convert.ToDouble(tblResult.Rows[i2]["TotalPoint"]);
                    }
                    if (tblResult.Rows[i2]["MemberFirstName"] != System.DBNull.Value)
                    {
                        member_firstname = Convert.ToString(tblResult.Rows[i2]["MemberFirstName"]);
                    }
                    if (tblResult.Rows[i2]["MemberLastName"] != System.DBNull.Value)
                    {
                        member_lastname = Convert.ToString(tblResult.Rows[i2]["MemberLastName"]);
                    }
                    member_info = member_firstname + " " + member_lastname;
                    // Inactive members get a suffix after their name.
                    if (Convert.ToInt32(tblResult.Rows[i2]["MemberActivated"]) == 0)
                    {
                        member_info += " (Not Active)";
                    }
                    // Row numbers continue from the page offset, so on page 3 (offset 200) the
                    // first row is numbered 201. Text fields are HTML-encoded. The link opens
                    // MemberInfo.aspx for the member in a sized new window, and returning false
                    // keeps the same window from following the href as well.
                    htmlBuilder.Append(
                          "<tr><td style=\"border:1px solid black;\" align=\"center\">"
                        + (indexFrom + 1 + i2).ToString(qtyFormat)
                        + "</td><td style=\"border:1px solid black;\">&nbsp;"
                        + HttpUtility.HtmlEncode(Convert.ToString(tblResult.Rows[i2]["MemberCode"]))
                        + "</td><td style=\"border:1px solid black;\">"
                        + HttpUtility.HtmlEncode(Convert.ToString(tblResult.Rows[i2]["MemberGroupName"]))
                        + "</td><td style=\"border:1px solid black;\">"
                        + HttpUtility.HtmlEncode(member_info)
                        + "</td><td style=\"border:1px solid black;\" align=\"center\"><b>"
                        + sum_points.ToString(qtyFormat)
                        + "</b></td><td style=\"border:1px solid black;\" align=\"center\">"
                        + updated_date
                        + "</td><td style=\"border:1px solid black;\" align=\"center\"><a href=\"MemberInfo.aspx?KeyID="
                        + tblResult.Rows[i2]["MemberID"]
                        + "&DisDate=0\" onclick=\"window.open('MemberInfo.aspx?KeyID="
                        + tblResult.Rows[i2]["MemberID"]
                        + "&DisDate=0', 'newwindow', 'width=1000, height=650, directories=no, menubar=no, resizable=yes, scrollbars=yes'); return false;\">Click</a></td></tr>"
                    );

                    // Same cells as the on-screen row without the member info column, for the
                    // print copy.
                    printHtmlBuilder.Append(
                          "<tr><td style=\"border:1px solid black;\" align=\"center\">"
                        + (indexFrom + 1 + i2).ToString(qtyFormat)
                        + "</td><td style=\"border:1px solid black;\">&nbsp;"
                        + HttpUtility.HtmlEncode(Convert.ToString(tblResult.Rows[i2]["MemberCode"]))
                        + "</td><td style=\"border:1px solid black;\">"
                        + HttpUtility.HtmlEncode(Convert.ToString(tblResult.Rows[i2]["MemberGroupName"]))
                        + "</td><td style=\"border:1px solid black;\">"
                        + HttpUtility.HtmlEncode(member_info)
                        + "</td><td style=\"border:1px solid black;\" align=\"center\"><b>"
                        + sum_points.ToString(qtyFormat)
                        + "</b></td><td style=\"border:1px solid black;\" align=\"center\">"
                        + updated_date
                        + "</td></tr>"
                    );

                }
                btnExportExcel.Enabled = true;
                btnPrint.Enabled = true;
                btnPrint.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0B55C4");
            }
            else
            {
                // No rows gives one placeholder row, with as many cells as the matching header.
                htmlBuilder.Append("<tr><td align=\"right\"> - </td><td>&nbsp; - </td><td> - </td><td> - </td><td align=\"center\"> NaN </td><td align=\"center\"> - </td><td align=\"center\"> - </td></tr>");
                printHtmlBuilder.Append("<tr><td align=\"right\"> - </td><td>&nbsp; - </td><td> - </td><td> - </td><td align=\"center\"> NaN </td><td align=\"center\"> - </td></tr>");
            }
            htmlBuilder.Append("</table>");
            printHtmlBuilder.Append("</table>");

            resultHTML.InnerHtml = htmlBuilder.ToString();
            printResultHTML.InnerHtml = printHtmlBuilder.ToString();
        }
        catch (Exception ex)
        {
            // A failed page query clears isOK, so the pager below is not written.
            lbErrorMessage.Text += "- Bind Report error : " + ex.ToString() + "<br>";
            isOK = false;
        }

        if (isOK)
        {
            pagingBuilder.Append("<center><table style=\"width:auto;\"><tr>");
            // The pager appears only when there are more rows than one page holds; otherwise an
            // empty table is written.
            if (row > _LIMITPERPAGE)
            {
                // Rounds up to whole pages by adding 0.49 before rounding. For 250 rows, 2.5 +
                // 0.49 = 2.99, giving 3 pages; for 200 rows, 2.49 gives 2 pages. GetUrlPaging and
                // btnGenerateReport_Click use the same formula, so they agree on TotalPage.
                totalpage_result = (Int32)Math.Round(((Convert.ToDouble(row) / Convert.ToDouble(_LIMITPERPAGE)) + 0.49), MidpointRounding.AwayFromZero);

                int _STARTPAGE = 1;
                int _ENDPAGE = 0;
                int start = 0, end = 0;
                // Pages shown on each side of the current page in the windowed pager.
                int pageRange = 20;
                int p;

                _ENDPAGE = totalpage_result;

                if (totalpage_result <= _MAXPAGES)
                {
                    if (page > 1)
                    {
                        // Page links carry their index range. Page p starts at 100 * p - 100 and
                        // ends 99 later, so page 3 covers 200 to 299, and the first page covers 0
                        // to 99.
                        pagingBuilder.Append("<td style=\"width:40;\"><a href=\"" + GetUrlPaging(groupId, code, viewAll, row, viewRange, pointFrom, pointTo, viewZero, viewNull, 1, 0, _LIMITPERPAGE - 1) + "\">" + (langid == 2 ? "หน้าแรก" : "First") + "</a></td>");
                        pagingBuilder.Append("<td style=\"width:40;\"><a href=\"" + GetUrlPaging(groupId, code, viewAll, row, viewRange, pointFrom, pointTo, viewZero, viewNull, page - 1, (_LIMITPERPAGE * (page - 1)) - _LIMITPERPAGE, ((_LIMITPERPAGE * (page - 1)) - _LIMITPERPAGE) + (_LIMITPERPAGE - 1)) + "\">" + (langid == 2 ? "หน้าก่อนหน้า" : "Prev") + "</a></td>");
                    }

                    for (p = _STARTPAGE; p <= _ENDPAGE; p++)
                    {
                        if (p == page)
                        {
                            pagingBuilder.Append("<td style=\"width:30;\"><u>" + p.ToString(qtyFormat) + "</u></td>");
                        }
                        else
                        {
                            pagingBuilder.Append("<td style=\"width:30;\"><a href=\"" + GetUrlPaging(groupId, code, viewAll, row, viewRange, pointFrom, pointTo, viewZero, viewNull, p, (_LIMITPERPAGE * p) - _LIMITPERPAGE, ((_LIMITPERPAGE * p) - _LIMITPERPAGE) + (_LIMITPERPAGE - 1)) + "\">" + p.ToString(qtyFormat) + "</a></td>");
                        }
                    }

                    // Next and last links are left out on the last page, as first and previous are
                    // on page 1.
                    if (page < totalpage_result)
                    {
                        pagingBuilder.Append("<td style=\"width:40;\"><a href=\"" + GetUrlPaging(groupId, code, viewAll, row, viewRange, pointFrom, pointTo, viewZero, viewNull, page + 1, (_LIMITPERPAGE * (page + 1)) - _LIMITPERPAGE, ((_LIMITPERPAGE * (page + 1)) - _LIMITPERPAGE) + (_LIMITPERPAGE - 1)) + "\">" + (langid == 2 ? "หน้าต่อไป" : "Next") + "</a></td>");
                        pagingBuilder.Append("<td style=\"width:40;\"><a href=\"" + GetUrlPaging(groupId, code, viewAll, row, viewRange, pointFrom, pointTo, viewZero, viewNull, totalpage_result, (_LIMITPERPAGE * totalpage_result) - _LIMITPERPAGE, ((_LIMITPERPAGE * totalpage_result) - _LIMITPERPAGE) + (_LIMITPERPAGE - 1)) + "\">" + (langid == 2 ? "หน้าสุดท้าย" : "Last") + "</a></td>");
                    }
                }
                else
                {

                    // The window spans 20 pages on each side of the current one and is cut at the
                    // last page; on the last page it shows the final 40 instead. With 60 pages,
                    // page 30 shows 10 to 50 and page 60 shows 21 to 60. Page 5 gives a start of
                    // -15, which is moved to 1 below, and ends at 25.
                    start = (page == totalpage_result ? totalpage_result - (_MAXPAGES - 1) : page - (pageRange));
                    end = (page == totalpage_result ? totalpage_result : page + (pageRange));
                    end = (end > totalpage_result ? totalpage_result : end);

                    // A window that starts before page 1 is moved to start at 1.
                    if (start < 1)
                    {
                        if (end > totalpage_result)
                        {
                            end = end + start + 3;
                        }
                        start = 1;
                    }

                    if (page > _STARTPAGE)
                    {
                        pagingBuilder.Append("<td style=\"width:40;\"><a href=\"" + GetUrlPaging(groupId, code, viewAll, row, viewRange, pointFrom, pointTo, viewZero, viewNull, 1, 0, _LIMITPERPAGE - 1) + "\">" + (langid == 2 ? "หน้าแรก" : "First") + "</a></td>");
                        pagingBuilder.Append("<td style=\"width:40;\"><a href=\"" + GetUrlPaging(groupId, code, viewAll, row, viewRange, pointFrom, pointTo, viewZero, viewNull, page - 1, (_LIMITPERPAGE * (page - 1)) - _LIMITPERPAGE, ((_LIMITPERPAGE * (page - 1)) - _LIMITPERPAGE) + (_LIMITPERPAGE - 1)) + "\">" + (langid == 2 ? "หน้าก่อนหน้า" : "Prev") + "</a></td>");
                    }

                    for (int p2 = start; p2 <= end; p2++)
                    {
                        if (p2 > 0)
                        {
                            if (p2 == page)
                            {
                                pagingBuilder.Append("<td style=\"width:30;\"><u>" + p2.ToString(qtyFormat) + "</u></td>");
                            }
                            else
                            {
                                pagingBuilder.Append("<td style=\"width:30;\"><a href=\"" + GetUrlPaging(groupId, code, viewAll, row, viewRange, pointFrom, pointTo, viewZero, viewNull, p2, (_LIMITPERPAGE * p2) - _LIMITPERPAGE, ((_LIMITPERPAGE * p2) - _LIMITPERPAGE) + (_LIMITPERPAGE - 1)) + "\">" + p2.ToString(qtyFormat) + "</a></td>");
                            }
                        }
                    }

                    if (page < totalpage_result)
                    {
                        pagingBuilder.Append("<td style=\"width:40;\"><a href=\"" + GetUrlPaging(groupId, code, viewAll, row, viewRange, pointFrom, pointTo, viewZero, viewNull, page + 1, (_LIMITPERPAGE * (page + 1)) - _LIMITPERPAGE, ((_LIMITPERPAGE * (page + 1)) - _LIMITPERPAGE) + (_LIMITPERPAGE - 1)) + "\">" + (langid == 2 ? "หน้าต่อไป" : "Next") + "</a></td>");
                        pagingBuilder.Append("<td style=\"width:40;\"><a href=\"" + GetUrlPaging(groupId, code, viewAll, row, viewRange, pointFrom, pointTo, viewZero, viewNull, totalpage_result, (_LIMITPERPAGE * totalpage_result) - _LIMITPERPAGE, ((_LIMITPERPAGE * totalpage_result) - _LIMITPERPAGE) + (_LIMITPERPAGE - 1)) + "\">" + (langid == 2 ? "หน้าสุดท้าย" : "Last") + "</a></td>");
                    }
                }
                // The go to page box is shown, and its validator is limited to 1 through the page
                // count so that only existing pages are accepted.
                tbl_goToPage.Attributes.Add("style", "display:normal;");
                lbHeader_goToPage.Visible = true;
                tbGoToPage.Visible = true;
                tbGoToPage.Enabled = true;
                tbGoToPage.Attributes.Add("placeholder", "1 - " + totalpage_result.ToString());
                vldPageRange.MinimumValue = "1";
                vldPageRange.MaximumValue = totalpage_result.ToString();
                btnGoToPage.Visible = true;
                btnGoToPage.Enabled = true;
            }
            pagingBuilder.Append("</tr></table></center>");
            pagingHTML.InnerHtml = pagingBuilder.ToString();
        }
    }
    /// <summary>
    /// Encodes the filters, the target page and its index range into a PointReport.aspx URL in the
    /// form that Page_Load reads back. TotalPage is recomputed from the row amount with the same
    /// rounding as the pager. Point bounds are added only when the range option is on, and
    /// RowAmount is always written, so a show all search carries its counted total.
    /// </summary>
    private string GetUrlPaging(int groupId, string code, bool viewAll, int row, bool viewRange, double pointFrom, double pointTo,
                                bool viewZero, bool viewNull, int page, int indexFrom, int indexTo)
    {
        string result = "PointReport.aspx";

        result += "?Page=" + page + "&TotalPage=" +
                (Int32)Math.Round(((Convert.ToDouble(row) / Convert.ToDouble(_LIMITPERPAGE)) + 0.49), MidpointRounding.AwayFromZero) +
                "&GroupID=" + Convert.ToString(groupId);

        // Whether the member code is added depends on the form's text box, while its value comes
        // from the code argument.
        if (tbMemberCode.Text.Length > 0)
        {
            result += "&MemberCode=" + HttpUtility.UrlEncode(code);
        }
        result += "&ViewAll=" + ((viewAll) ? ("1") : ("0"));

        result += "&RowAmount=" + row.ToString()
               + "&IndexFrom=" + indexFrom
               + "&IndexTo=" + indexTo;

        result += "&ViewRange=" + ((viewRange) ? ("1") : ("0"));
        if (viewRange)
        {
            result += "&PointFrom=" + Convert.ToString(pointFrom);
            result += "&PointTo=" + Convert.ToString(pointTo);
        }
        result += "&ViewZero=" + ((viewZero) ? ("1") : ("0"));
        result += "&ViewNull=" + ((viewNull) ? ("1") : ("0"));

        return result;
    }

    /// <summary>
    /// Closes the connection opened in Page_Load after each request, including postbacks and
    /// redirects.
    /// </summary>
    protected void Page_Unload(object sender, EventArgs e)
    {
        objCon.Close();
    }

    /// <summary>
    /// Turns the form into a query string for page 1 and redirects, so the search runs in the
    /// Page_Load of the next GET request. Show all sends amount 0, which gives TotalPage=0 and
    /// leaves out RowAmount and the index range; an empty amount box means 100 rows.
    /// </summary>
    protected void btnGenerateReport_Click(object sender, EventArgs e)
    {
        int groupId = 0, amount = 0;
        double pointFrom = 0, pointTo = 0;
        string url = "", member_code = "";
        bool onViewAll = false, onViewRange = false, onViewZero = false, onViewNull = false;

        if (this.rbData_ShowAll.Checked) { onViewAll = true; }
        if (this.cbPoint_PointRange.Checked) { onViewRange = true; }
        if (this.cbPoint_PointZero.Checked) { onViewZero = true; }
        if (this.cbPoint_PointNull.Checked) { onViewNull = true; }

        groupId = Convert.ToInt32(ddlMemberGroup.SelectedValue);
        member_code = tbMemberCode.Text;
        amount = (onViewAll) ? 0 :
                 (tbAmountRow.Text.Length > 0) ? Convert.ToInt32(tbAmountRow.Text) : _LIMITPERPAGE;

        pointFrom = (this.tbPointFrom.Text.Length > 0) ? Convert.ToDouble(this.tbPointFrom.Text) : 0.00;
        pointTo = (this.tbPointTo.Text.Length > 0) ? Convert.ToDouble(this.tbPointTo.Text) : 0.00;

        url = "PointReport.aspx";
        url += "?Page=1&TotalPage=" +
               (Int32)Math.Round(((Convert.ToDouble(amount) / Convert.ToDouble(_LIMITPERPAGE)) + 0.49), MidpointRounding.AwayFromZero) +
               "&GroupID=" + Convert.ToString(groupId);

        if (tbMemberCode.Text.Length > 0)
        {
            url += "&MemberCode=" + HttpUtility.UrlEncode(member_code);
        }

        url += "&ViewAll=" + ((onViewAll) ? ("1") : ("0"));

        if (!onViewAll)
        {
            url += "&RowAmount=" + amount.ToString();

            url += "&IndexFrom=0&IndexTo=" + (_LIMITPERPAGE - 1);
        }

        url += "&ViewRange=" + ((onViewRange) ? ("1") : ("0"));

        if (onViewRange)
        {
            // A reversed range is swapped, so 500 to 100 is sent as PointFrom=100 and PointTo=500.
            if (pointFrom > pointTo)
            {
                url += "&PointFrom=" + Convert.ToString(pointTo);
                url += "&PointTo=" + Convert.ToString(pointFrom);
            }
            else
            {
                url += "&PointFrom=" + Convert.ToString(pointFrom);
                url += "&PointTo=" + Convert.ToString(pointTo);
            }
        }
        url += "&ViewZero=" + ((onViewZero) ? ("1") : ("0"));
        url += "&ViewNull=" + ((onViewNull) ? ("1") : ("0"));

        Response.Redirect(url);
    }
    /// <summary>
    /// Rebuilds a paging URL from the posted form and the typed page number. Under show all the
    /// amount box already holds the total written by GenerateReport, so the page count matches the
    /// pager; an empty box means 0 under show all and 100 otherwise. Typing 4 gives the range 300
    /// to 399.
    /// </summary>
    protected void btnGoToPage_Click(object sender, EventArgs e)
    {
        int groupId = 0, amount = 0;
        double pointFrom = 0, pointTo = 0;
        string url = "", member_code = "";
        bool onViewAll = false, onViewRange = false, onViewZero = false, onViewNull = false;

        if (this.rbData_ShowAll.Checked) { onViewAll = true; }
        if (this.cbPoint_PointRange.Checked) { onViewRange = true; }
        if (this.cbPoint_PointZero.Checked) { onViewZero = true; }
        if (this.cbPoint_PointNull.Checked) { onViewNull = true; }

        groupId = Convert.ToInt32(ddlMemberGroup.SelectedValue);
        member_code = tbMemberCode.Text;
        amount = (onViewAll) ? ((tbAmountRow.Text.Length > 0) ? Convert.ToInt32(tbAmountRow.Text) : 0) :
                 (tbAmountRow.Text.Length > 0) ? Convert.ToInt32(tbAmountRow.Text) : _LIMITPERPAGE;

        pointFrom = (this.tbPointFrom.Text.Length > 0) ? Convert.ToDouble(this.tbPointFrom.Text) : 0.00;
        pointTo = (this.tbPointTo.Text.Length > 0) ? Convert.ToDouble(this.tbPointTo.Text) : 0.00;

        url = GetUrlPaging(groupId, member_code, onViewAll, amount, onViewRange, pointFrom, pointTo,
                           onViewZero, onViewNull, Convert.ToInt32(tbGoToPage.Text),
                           _LIMITPERPAGE * Convert.ToInt32(tbGoToPage.Text) - _LIMITPERPAGE,
                           (_LIMITPERPAGE * Convert.ToInt32(tbGoToPage.Text) - _LIMITPERPAGE) + (_LIMITPERPAGE - 1));
        Response.Redirect(url);
    }
    /// <summary>
    /// Reruns the search from the posted form and downloads the rows from the first one onward, not
    /// just the current page, as an HTML table that Excel opens. The filters come from the form
    /// fields, but the row cap and the file name use ViewAll and RowAmount from the query string of
    /// the report being shown. Its first column holds the member id instead of a row number, and it
    /// has no member info link or not active mark.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        System.Text.StringBuilder htmlBuilder = new System.Text.StringBuilder();
        DataTable tblResult = new DataTable();

        int groupId = 0, amount = 0;
        double pointFrom = 0, pointTo = 0;
        string member_code = "";
        bool onViewAll = false, onViewRange = false, onViewZero = false, onViewNull = false, isOK = false;

        if (this.rbData_ShowAll.Checked) { onViewAll = true; }
        if (this.cbPoint_PointRange.Checked) { onViewRange = true; }
        if (this.cbPoint_PointZero.Checked) { onViewZero = true; }
        if (this.cbPoint_PointNull.Checked) { onViewNull = true; }

        groupId = Convert.ToInt32(ddlMemberGroup.SelectedValue);
        member_code = tbMemberCode.Text;
        amount = (onViewAll) ? 0 :
                 (tbAmountRow.Text.Length > 0) ? Convert.ToInt32(tbAmountRow.Text) : 0;

        pointFrom = (tbPointFrom.Text.Length > 0) ? Convert.ToDouble(tbPointFrom.Text) : 0.00;
        pointTo = (this.tbPointTo.Text.Length > 0) ? Convert.ToDouble(this.tbPointTo.Text) : 0.00;

        // Same joins and filters as Detect_Condition, without MemberActivated and without a page
        // offset.
        string query = "SELECT m.MemberID , m.MemberGroupID , mg.MemberGroupName , m.MemberCode , m.MemberFirstName, m.MemberLastName , rs.TotalPoint , rs.UpdateDate";
        query += " FROM members m LEFT JOIN rewardpointsummary rs ON m.MemberID = rs.MemberID INNER JOIN membergroup mg ON m.MemberGroupID = mg.MemberGroupID WHERE m.Deleted = 0 AND m.MemberGroupID <> 1";

        if (groupId > 0)
        {
            query += " AND m.MemberGroupID = " + groupId;
        }

        if (member_code.Length > 0)
        {
            query += " AND m.MemberCode LIKE '%" + MySqlHelper.EscapeString(member_code) + "%'";
        }

        if (onViewNull)
        {
            query += " AND rs.TotalPoint IS NULL";
        }
        else
        {
            if (onViewRange)
            {
                query += " AND rs.TotalPoint >= " + pointFrom + " AND rs.TotalPoint <= " + pointTo;
            }

            if (!onViewZero)
            {
                query += " AND rs.TotalPoint > 0";
            }
        }

        query += " GROUP BY m.MemberID , m.MemberGroupID , mg.MemberGroupName , m.MemberCode , m.MemberFirstName, m.MemberLastName , rs.TotalPoint , rs.UpdateDate ORDER BY rs.TotalPoint DESC , m.MemberID ASC";
        // Outside show all only the first RowAmount rows are exported; under show all there is no
        // limit.
        if (Convert.ToInt32(Request.QueryString["ViewAll"]) == 0)
        {
            query += " LIMIT " + Convert.ToInt32(Request.QueryString["RowAmount"]);
        }
        try
        {
            tblResult = objDB.List(query, objCon);

            htmlBuilder.Append("<table style=\"border:1px solid black; width:100%;\" class=\"report\">");

            switch (Convert.ToInt32(Session["LangID"]))
            {
                case 1:
                    htmlBuilder.Append("<tr><th>Member ID</th><th>Member Code</th><th>Member Group</th><th>Member Name</th><th>Total Points</th><th>Updated</th></tr>");
                    break;
                case 2:
                    htmlBuilder.Append("<tr><th>ID สมาชิก</th><th>รหัสสมาชิก</th><th>กลุ่มสมาชิก</th><th>ชื่อสมาชิก</th><th>แต้มสะสมทั้งหมด</th><th>ปรับปรุงข้อมูล</th></tr>");
                    break;
                default:
                    break;
            }
            if (tblResult.Rows.Count > 0)
            {
                for (int i2 = 0; i2 < tblResult.Rows.Count; i2++)
                {
                    double sum_points = 0.0;
                    string member_info = "", member_firstname = "", member_lastname = "", updated_date = "-";
                    DateTime updatedDt = new DateTime();

                    if (tblResult.Rows[i2]["UpdateDate"] != System.DBNull.Value)
                    {
                        updatedDt = DateTime.Parse(tblResult.Rows[i2]["UpdateDate"].ToString());
                        updated_date = updatedDt.ToString(shortdatetimeFormat);
                    }
                    if (tblResult.Rows[i2]["TotalPoint"] != System.DBNull.Value)
                    {
                        sum_points = Convert.ToDouble(tblResult.Rows[i2]["TotalPoint"]);
                    }
                    if (tblResult.Rows[i2]["MemberFirstName"] != System.DBNull.Value)
                    {
                        member_firstname = Convert.ToString(tblResult.Rows[i2]["MemberFirstName"]);
                    }
                    if (tblResult.Rows[i2]["MemberLastName"] != System.DBNull.Value)
                    {
                        member_lastname = Convert.ToString(tblResult.Rows[i2]["MemberLastName"]);
                    }
                    member_info = member_firstname + " " + member_lastname; 
                    htmlBuilder.Append(
                          "<tr><td style=\"border:1px solid black;\" align=\"center\">"
                        + tblResult.Rows[i2]["MemberID"]
                        + "</td><td style=\"border:1px solid black;\">&nbsp;"
                        + HttpUtility.HtmlEncode(Convert.ToString(tblResult.Rows[i2]["MemberCode"]))
                        + "</td><td style=\"border:1px solid black;\">"
                        + HttpUtility.HtmlEncode(Convert.ToString(tblResult.Rows[i2]["MemberGroupName"]))
                        + "</td><td style=\"border:1px solid black;\">"
                        + HttpUtility.HtmlEncode(member_info)
                        + "</td><td style=\"border:1px solid black;\" align=\"center\"><b>"
                        + sum_points.ToString(qtyFormat)
                        + "</b></td><td style=\"border:1px solid black;\" align=\"center\">"
                        + updated_date
                        + "</td></tr>"
                    );
                }
            }
            else
            {
                // No rows gives one placeholder row with as many cells as the export header.
                htmlBuilder.Append("<tr><td align=\"right\"> - </td><td>&nbsp; - </td><td> - </td><td> - </td><td align=\"center\"> NaN </td><td align=\"center\"> - </td></tr>");
            }

            isOK = true;
        }
        catch (Exception ex)
        {
            lbErrorMessage.Text += "- Bind Report To Excel error : " + ex.ToString() + "<br>";
        }

        if (isOK)
        {
            // The file name holds the group id, the row amount from the query string and the
            // current local time.
            string Filename = "PointReport_Group" + groupId + "_" + Convert.ToInt32(Request.QueryString["RowAmount"]) + "Row(s)_Search-" + DateTime.Now.ToString("dd-MM-yyyy HH-mm") + ".xls";

            // Clears any buffered page output so that the download holds only the workbook markup.
            Response.ClearContent();
            Response.AddHeader("content-disposition", "attachment;filename=\"" + Filename + "\"");
            Response.Charset = "UTF-8";
            Response.ContentType = "application/ms-excel";

            Response.Write("<html xmlns:x=\"urn:schemas-microsoft-com:office:excel\">");
            Response.Write("<head>");
            Response.Write("<META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            Response.Write("<style type=\"text/css\">");
            Response.Write("table.report {border-collapse: collapse}table.report th {border: solid 1px #999;}table.report thead th {background: #507093;color: #fff;}");
            Response.Write("table.report tbody th {background: #507093;color: #fff;}table.report tbody td {background: #fff;}");
            Response.Write("table.report tbody tr:nth-child(even):hover td, table.report tbody tr:nth-child(odd):hover td {background-color: #FFFFDD;}");
            Response.Write("table.report .pagination{display: table;padding: 0;margin: 0 auto;}</style>");
            // This conditional block is read by Excel, which takes the worksheet name PointReport
            // from it; browsers treat it as a comment.
            Response.Write("<!--[if gte mso 9]><xml>");
            Response.Write("<x:ExcelWorkbook>");
            Response.Write("<x:ExcelWorksheets>");
            Response.Write("<x:ExcelWorksheet>");
            Response.Write("<x:Name>PointReport</x:Name>");
            Response.Write("<x:WorksheetOptions>");
            Response.Write("<x:Print>");
            Response.Write("<x:ValidPrinterInfo/>");
            Response.Write("</x:Print>");
            Response.Write("</x:WorksheetOptions>");
            Response.Write("</x:ExcelWorksheet>");
            Response.Write("</x:ExcelWorksheets>");
            Response.Write("</x:ExcelWorkbook>");
            Response.Write("</xml>");
            Response.Write("<![endif]--> ");
            Response.Write("</head>");
            Response.Write("<body>");
            Response.Write(htmlBuilder.ToString());
            Response.Write("</body>");
            Response.Write("</html>");
            // Ends the response here so that the page's own markup is not appended to the
            // download.
            Response.End();
        }
    }
}
