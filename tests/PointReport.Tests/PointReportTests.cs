/*
 * Drives the point report page over HTTP the way a browser does and checks what it shows for the
 * rows that Site puts into the database. Each test builds its own Site, so each one runs in a new
 * session. Search opens the page and posts the form once. Codes and PagerLinks then read the
 * result table and the pager from the parsed reply. Most tests follow a search with more presses
 * or opened links on that same Site, so each step depends on the page the step before it left.
 */
using Xunit;

/// <summary>
/// Each job of the point report page, driven over HTTP as a browser drives it, then the rules that
/// the jobs rest on.
/// </summary>
public class PointReportTests
{
    /// <summary>
    /// Passing null for this box drops it from the post, so it goes unticked. Searches that leave
    /// it alone still list the 0-point member T-AAC.
    /// </summary>
    private const string ZeroPointBox = "cbPoint_PointZero";

    /// <summary>
    /// Opens the page in a new session and presses Search with the group, code and row amount.
    /// </summary>
    private static async Task<Site> Search(string group, string code = "", string rows = "", params (string Name, string Value)[] changes)
    {
        var site = new Site();
        await site.Open("PointReport.aspx");
        // The changes come after the three search fields, and Press applies them in order, so a
        // change to one of those fields wins.
        await site.Press("btnGenerateReport", new[] { ("ddlMemberGroup", group), ("tbMemberCode", code), ("tbAmountRow", rows) }.Concat(changes).ToArray());
        return site;
    }

    /// <summary>
    /// The first cell is the row number and the second is the member code, as in "1|T-AAB|…".
    /// </summary>
    private static string[] Codes(Site site) => site.Rows("#resultHTML").Select(r => r.Split('|')[1]).ToArray();

    /// <summary>
    /// Only anchors are read, so the page being shown, such as 1, is not in the list.
    /// </summary>
    private static string[] PagerLinks(Site site) => site.Page.QuerySelectorAll("#pagingHTML a").Select(a => a.TextContent).ToArray();

    [Fact]
    public async Task OpeningThePageListsTheGroupsInEnglishWithoutAReport()
    {
        var site = new Site();
        await site.Open("PointReport.aspx");

        var groups = site.Page.QuerySelectorAll("#ddlMemberGroup option").Select(o => o.GetAttribute("value") + "=" + o.TextContent).ToList();
        Assert.Equal("0=All group", groups[0]);
        Assert.Contains("9001=Test group", groups);
        Assert.DoesNotContain("9002=Test deleted group", groups);
        Assert.DoesNotContain(groups, g => g.StartsWith("1="));
        Assert.Equal("Member points summary report", site.Text("headerHTML"));
        Assert.Equal("Member Group", site.Text("lbHeader_MemberGroup"));
        Assert.Empty(site.Rows("#resultHTML"));
    }

    [Fact]
    public async Task SearchListsTheMatchingMembersByPoints()
    {
        var site = await Search("9001", "T-AA");

        // Url is the address of the last request, so this checks where the search redirected to.
        Assert.StartsWith(Site.Address + "PointReport.aspx?Page=1&", site.Url);
        // Rows are ordered by points: 80, 50, then 0 for T-AAC, which has no summary row. T-AAD is
        // seeded with 1 in the last members column and is left out.
        Assert.Equal(new[]
        {
            "1|T-AAB|Test group|Bob Ma (Not Active)|80|2/12/26 11:00|Click",
            "2|T-AAA|Test group|Ann Lee|50|1/12/26 10:00|Click",
            "3|T-AAC|Test group|Cat|0|-|Click",
        }, site.Rows("#resultHTML"));
        Assert.True(site.Enabled("btnExportExcel"));
        Assert.True(site.Enabled("btnPrint"));

        await site.Press("btnGenerateReport", (ZeroPointBox, null));
        Assert.Equal(new[] { "T-AAB", "T-AAA" }, Codes(site));
    }

    [Fact]
    public async Task PagerLinksEachPageAndNumbersRowsOn()
    {
        // There are 250 bulk members at 100 rows a page, so page 1 links pages 2 and 3.
        var site = await Search("9003", rows: "250");
        Assert.Equal(new[] { "2", "3", "Next", "Last" }, PagerLinks(site));

        await site.Open(site.Page.QuerySelectorAll("#pagingHTML a").First(a => a.TextContent == "3").GetAttribute("href"));

        var rows = site.Rows("#resultHTML");
        Assert.Equal(50, rows.Length);
        // Row numbers go on across pages, so page 3 starts at 201.
        Assert.StartsWith("201|B-201|", rows[0]);
        Assert.StartsWith("250|B-250|", rows[49]);
    }

    [Fact]
    public async Task GoToPageOpensTheTypedPage()
    {
        var site = await Search("9003", rows: "250");
        await site.Press("btnGoToPage", ("tbGoToPage", "2"));

        Assert.Contains("?Page=2&", site.Url);
        var rows = site.Rows("#resultHTML");
        Assert.Equal(100, rows.Length);
        Assert.StartsWith("101|B-101|", rows[0]);
    }

    [Fact]
    public async Task ExportSendsTheRowsAsAnExcelAttachment()
    {
        var site = await Search("9001", "T-AA");
        await site.Press("btnExportExcel");

        Assert.Equal("application/ms-excel", site.Response.Content.Headers.ContentType.MediaType);
        Assert.Matches(@"^attachment;filename=""PointReport_Group9001_100Row\(s\)_Search-.+\.xls""$",
                       site.Response.Content.Headers.NonValidated["Content-Disposition"].ToString());
        // In the export, the first column holds the member ID rather than the row number.
        Assert.Equal(new[] { "900002|T-AAB", "900001|T-AAA", "900003|T-AAC" },
                     site.Rows("table").Select(r => string.Join("|", r.Split('|').Take(2))));
    }

    [Fact]
    public async Task PrintTableHoldsTheReportWithoutTheDetailsColumn()
    {
        var site = await Search("9001", "T-AA");

        // The print table is the result table without its last cell, "Click".
        Assert.Equal(site.Rows("#resultHTML").Select(r => r.Substring(0, r.LastIndexOf('|'))), site.Rows("#printResultHTML"));
    }

    [Fact]
    public async Task SessionStartedWithLangId2IsThai()
    {
        var site = new Site();
        // LangID is only in the first request. Session_Start stores it, and the later post without
        // LangID stays Thai.
        await site.Open("PointReport.aspx?LangID=2");
        Assert.Equal("รายงานสรุปแต้มสะสมสมาชิก", site.Text("headerHTML"));
        Assert.Equal("ทุกกลุ่ม", site.Page.QuerySelector("#ddlMemberGroup option").TextContent);

        await site.Press("btnGenerateReport", ("ddlMemberGroup", "9003"), ("tbAmountRow", "250"));
        Assert.Equal("ลำดับ", site.Page.QuerySelector("#resultHTML th").TextContent);
        Assert.Equal(new[] { "2", "3", "หน้าต่อไป", "หน้าสุดท้าย" }, PagerLinks(site));
    }

    [Fact]
    public async Task NoPointFilterOverridesRangeAndZeroFilters()
    {
        // With the no-point box ticked, only the member without a summary row comes back, even
        // though the range 1 to 100 would match others.
        var site = await Search("9001", changes: new[] { ("cbPoint_PointNull", "on"), ("cbPoint_PointRange", "on"), ("tbPointFrom", "1"), ("tbPointTo", "100") });

        Assert.Equal(new[] { "T-AAC" }, Codes(site));
    }

    [Fact]
    public async Task ReversedPointsRangeIsSwapped()
    {
        // From 100 and To 60 become 60 to 100. This leaves T-AAB at 80, while T-AAA at 50 falls
        // outside.
        var site = await Search("9001", changes: new[] { (ZeroPointBox, null), ("cbPoint_PointRange", "on"), ("tbPointFrom", "100"), ("tbPointTo", "60") });

        Assert.Contains("&PointFrom=60&PointTo=100&", site.Url);
        Assert.Equal(new[] { "T-AAB" }, Codes(site));
    }

    [Fact]
    public async Task EmptyRowAmountMeansOnePageOf100Rows()
    {
        var site = await Search("9003");

        // The empty amount becomes 100. That caps the whole result, so one page of 100 rows shows
        // and there are no links.
        Assert.Contains("&RowAmount=100&", site.Url);
        Assert.Equal(100, site.Rows("#resultHTML").Length);
        Assert.Empty(PagerLinks(site));
    }

    [Fact]
    public async Task SearchThatMatchesNothingShowsThePlaceholderRow()
    {
        var site = await Search("9001", "no such code");

        // When nothing matches, one placeholder row is shown, with "NaN" for points.
        Assert.Equal(new[] { "-|-|-|-|NaN|-|-" }, site.Rows("#resultHTML"));
        Assert.False(site.Enabled("btnExportExcel"));
        Assert.False(site.Enabled("btnPrint"));
    }

    [Fact]
    public async Task AboveFortyPagesOnlyTheWindowAroundThePageIsLinked()
    {
        // The pager follows the amount asked for: 5000 / 100 = 50 pages, which the Last link
        // targets. From page 1, only pages 2 to 21 are numbered.
        var site = await Search("9003", rows: "5000");

        var links = PagerLinks(site);
        Assert.Equal(Enumerable.Range(2, 20).Select(p => p.ToString()).Concat(new[] { "Next", "Last" }), links);
        Assert.Contains("Page=50&", site.Page.QuerySelectorAll("#pagingHTML a").Last().GetAttribute("href"));
    }

    [Theory]
    [InlineData("O'B", "T-O'B")]
    [InlineData("&Y", "T-&Y")]
    public async Task MemberCodeIsSearchedForAsTyped(string code, string member)
    {
        // The apostrophe and ampersand must match literally. The box shows the code again after
        // the redirect.
        var site = await Search("9001", code);

        Assert.Equal(new[] { member }, Codes(site));
        Assert.Equal(code, site.Page.GetElementById("tbMemberCode").GetAttribute("value"));
    }
}
