using System.Xml.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using MySql.Data.MySqlClient;

/// <summary>
/// One browser session on the site that start.sh serves, over the test rows that it puts into the
/// database once: groups 9001 to 9003 and members from 900001.
/// </summary>
public sealed class Site
{
    public const string Address = "http://127.0.0.1:8080/";

    private const string SeedSql = @"
        DELETE FROM rewardpointsummary WHERE MemberID BETWEEN 900000 AND 909999;
        DELETE FROM members WHERE MemberID BETWEEN 900000 AND 909999;
        DELETE FROM membergroup WHERE MemberGroupID BETWEEN 9001 AND 9003;
        INSERT IGNORE INTO membergroup VALUES (1, 'Group one', 0);
        INSERT INTO membergroup VALUES (9001, 'Test group', 0), (9002, 'Test deleted group', 1), (9003, 'Test bulk group', 0);
        INSERT INTO members VALUES
            (900001, 9001, 'T-AAA', 'Ann', 'Lee', 1, 0), (900002, 9001, 'T-AAB', 'Bob', 'Ma', 0, 0),
            (900003, 9001, 'T-AAC', 'Cat', NULL, 1, 0), (900004, 9001, 'T-AAD', 'Dan', 'Gone', 1, 1),
            (900005, 9001, 'T-O''B', 'Eve', 'Ob', 1, 0), (900006, 9001, 'T-&Y', 'Fay', 'And', 1, 0),
            (900007, 9001, 'T-Y', 'Gus', 'Why', 1, 0);
        INSERT INTO rewardpointsummary VALUES
            (900001, 50, '2026-12-01 10:00:00'), (900002, 80, '2026-12-02 11:00:00'), (900004, 90, NULL),
            (900005, 10, NULL), (900006, 20, NULL), (900007, 0, NULL);
        INSERT INTO members SELECT 901000 + seq, 9003, CONCAT('B-', seq), 'Bulk', seq, 1, 0 FROM seq_1_to_250;
        INSERT INTO rewardpointsummary SELECT 901000 + seq, 1000 - seq, '2026-12-01 00:00:00' FROM seq_1_to_250;";

    private static readonly Lazy<bool> seeded = new Lazy<bool>(Seed);

    private readonly HttpClient client = new HttpClient { BaseAddress = new Uri(Address), Timeout = TimeSpan.FromMinutes(3) };

    public HttpResponseMessage Response { get; private set; }
    public IDocument Page { get; private set; }
    public string Url => Response.RequestMessage.RequestUri.ToString();

    public Site()
    {
        _ = seeded.Value;
    }

    public async Task Open(string url)
    {
        await Load(await client.GetAsync(url));
    }

    /// <summary>
    /// Posts the form as a browser does when the button is pressed: every field as shown, with the
    /// changes made first (a null value unticks a box).
    /// </summary>
    public async Task Press(string button, params (string Name, string Value)[] changes)
    {
        var fields = new Dictionary<string, string>();
        foreach (var input in Page.QuerySelectorAll<IHtmlInputElement>("input[name]"))
        {
            if (input.Type is "hidden" or "text" || input.IsChecked)
            {
                // A ticked box without a value attribute is sent as "on", as a browser sends it.
                fields[input.Name] = input.IsChecked && input.Value == "" ? "on" : input.Value;
            }
        }
        foreach (var select in Page.QuerySelectorAll<IHtmlSelectElement>("select"))
        {
            fields[select.Name] = select.Value;
        }
        foreach (var (name, value) in changes)
        {
            if (value == null) { fields.Remove(name); } else { fields[name] = value; }
        }
        fields[button] = Page.GetElementById(button).GetAttribute("value");
        string action = Page.QuerySelector("form").GetAttribute("action");
        await Load(await client.PostAsync(action, new FormUrlEncodedContent(fields)));
    }

    /// <summary>
    /// The cells of each row below the header of the table that the selector finds, joined by |.
    /// </summary>
    public string[] Rows(string table)
    {
        return Page.QuerySelectorAll(table + " tr").Skip(1)
                   .Select(tr => string.Join("|", tr.QuerySelectorAll("td").Select(td => td.TextContent.Trim())))
                   .ToArray();
    }

    public string Text(string id) => Page.GetElementById(id).TextContent.Trim();

    public bool Enabled(string id) => !Page.GetElementById(id).HasAttribute("disabled");

    private async Task Load(HttpResponseMessage response)
    {
        Response = response;
        Page = new HtmlParser().ParseDocument(await response.Content.ReadAsStringAsync());
    }

    private static bool Seed()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "src", "web.config")))
        {
            dir = dir.Parent;
        }
        string connection = XDocument.Load(Path.Combine(dir.FullName, "src", "web.config"))
            .Descendants("add").First(a => (string)a.Attribute("name") == "POSMySQL")
            .Attribute("connectionString").Value;
        using var con = new MySqlConnection(connection);
        con.Open();
        new MySqlCommand(SeedSql, con).ExecuteNonQuery();
        return true;
    }
}
