/*
 * Test helper that drives the site through one HttpClient per instance, with a shared cookie jar
 * and redirects left unfollowed, and seeds or reads its MySQL databases and message folder.
 * LoggedIn registers a fresh user through a GET and keeps the returned uid and password on the
 * instance, so later requests act as that user. Static helpers open a new connection for each
 * statement and bind values positionally as @p0, @p1 and so on. Unique emails, phones and picture
 * ids all draw on one shared counter.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using MySqlConnector;

namespace XF.Tests;

/// <summary>The running site on 127.0.0.1:8080 as a browser sees it, and the rows and outbox around it.</summary>
public class Site
{
    public const string Base = "http://127.0.0.1:8080/";
    public const string Stubs = "http://127.0.0.1:8081/";
    public const string RespondKey = "VERIFY_KEY_PLACEHOLDER";
    /// <summary>
    /// The counter starts from the process id, so separate test processes use separate ranges: pid
    /// 12345 gives 345 * 10000 = 3450000, and the first Next() then returns 3450001.
    /// </summary>
    static int counter = Environment.ProcessId % 1000 * 10000;
    public readonly CookieContainer Cookies = new();
    public readonly HttpClient Http;
    public string Uid = "";
    public string Email = "";
    public string Password = "";

    public Site()
    {
        // Redirect responses come back to the caller as they are, and any cookies they set are
        // sent on later requests.
        Http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false }) { BaseAddress = new Uri(Base) };
    }

    /// <summary>A session logged in as a new user, made through BackGroundWork EMAILREGIST.</summary>
    public static async Task<Site> LoggedIn()
    {
        var site = new Site { Email = "u" + Next() + "@test.cn" };
        // The response is read as two leading characters, then "uid#password"; Substring(2) skips
        // those characters before splitting on '#'.
        string[] a = (await site.Get("BackGroundWork.aspx", "type", "EMAILREGIST", "email", site.Email)).Substring(2).Split('#');
        site.Uid = a[0];
        site.Password = a[1];
        return site;
    }

    public static int Next() => Interlocked.Increment(ref counter);
    /// <summary>
    /// Next() is zero-padded to eight digits, so 3450001 gives "13903450001".
    /// </summary>
    public static string Phone() => "139" + Next().ToString("00000000");
    public static string Today => DateTime.Now.ToString("yyyy/M/d");   // the site's ToShortDateString (zh-CN)

    /// <summary>A new picture id for a photo taken daysAgo days ago: a letter, yyMMdd and eight digits (valid 365 days).</summary>
    public static string Pid(int daysAgo = 0, string prefix = "A") =>
        prefix + DateTime.Today.AddDays(-daysAgo).ToString("yyMMdd") + Next().ToString("00000000").Substring(0, 15 - prefix.Length - 6);

    public async Task<string> Get(string page, params string[] query) => await (await Response(page, query)).Content.ReadAsStringAsync();

    public async Task<HttpResponseMessage> Response(string page, params string[] query)
    {
        var q = new StringBuilder(page);
        // The query is read as alternating names and values, so its length must be even. Only
        // values are escaped: ("type", "A B") becomes "?type=A%20B".
        for (int i = 0; i < query.Length; i += 2)
            q.Append(i == 0 ? '?' : '&').Append(query[i]).Append('=').Append(Uri.EscapeDataString(query[i + 1]));
        return await Http.GetAsync(q.ToString());
    }

    /// <summary>
    /// The value is URL-escaped before it is stored, matching how query values are sent.
    /// </summary>
    public void Cookie(string name, string value) => Cookies.Add(new Uri(Base), new Cookie(name, Uri.EscapeDataString(value)));

    /// <summary>
    /// ToHexString yields uppercase hex.
    /// </summary>
    public static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));

    public static MySqlConnection Db(string database = "xfdb")
    {
        // The connection is returned already open, and the caller owns and disposes it.
        var conn = new MySqlConnection("Server=127.0.0.1;Database=" + database + ";User ID=xf;Password=xf;CharacterSet=utf8mb4");
        conn.Open();
        return conn;
    }

    public static int Exec(string sql, params object[] values) => Run("xfdb", sql, values);

    /// <summary>Runs SQL in the backup database, which holds the monthly tables.</summary>
    public static int Backup(string sql, params object[] values) => Run("xfbudb", sql, values);

    /// <summary>
    /// Each call opens its own connection, disposes it after the single statement and returns the
    /// affected row count.
    /// </summary>
    static int Run(string database, string sql, object[] values)
    {
        using var conn = Db(database);
        return Command(conn, sql, values).ExecuteNonQuery();
    }

    public static object Scalar(string sql, params object[] values)
    {
        using var conn = Db();
        // Always queries xfdb, never the backup database.
        return Command(conn, sql, values).ExecuteScalar();
    }

    static MySqlCommand Command(MySqlConnection conn, string sql, object[] values)
    {
        var cmd = new MySqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++)
            cmd.Parameters.AddWithValue("@p" + i, values[i]);
        return cmd;
    }

    /// <summary>
    /// Read once when the class is first used; later photo inserts reuse these bytes.
    /// </summary>
    public static readonly byte[] Photo = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "photo.jpg"));

    /// <summary>A photo the photo system has checked: its check row (certificate 11), upload row and pictures.</summary>
    public static void AddPhoto(string pid, int checkedDaysAgo = 0, string xpbz = "1", string user = null)
    {
        // check_time is set checkedDaysAgo days before now; upload_time is now.
        Exec("insert into u_check_info(picture_id,zjlx,czdz,user_id,checked,check_mode,check_result,xpbz,check_time,upload_time) values(@p0,'11','广州市',@p1,'1','0','合格',@p2,now()-interval @p3 day,now())",
            pid, user, xpbz, checkedDaysAgo);
        Exec("insert into u_upload_auto(picture_id,zjlx,province,city,czdz,checked,check_mode,check_result,check_time) values(@p0,'11','广东省','广州市','广州市','1','0','合格',now())", pid);
        foreach (string table in new[] { "u_xp", "u_xp_auto", "u_hzxp" })
            Exec("insert into " + table + "(picture_id,xp) values(@p0,@p1)", pid, Photo);
    }

    /// <summary>The newest message the stand-in services delivered to this address or phone.</summary>
    public static string Outbox(string to)
    {
        string dir = Path.Combine(Root, "stubs", "web", "App_Data", "outbox");
        // The file whose name sorts last is taken as the newest, and only a file whose first line
        // is "To: " plus the address matches; with no match the result is an empty string.
        return Directory.GetFiles(dir).OrderByDescending(f => f).Select(f => File.ReadAllText(f))
            .FirstOrDefault(t => t.StartsWith("To: " + to + "\n")) ?? "";
    }

    public static string Root
    {
        get
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent;
            return dir.FullName;
        }
    }
}
