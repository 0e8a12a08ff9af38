// Stand-ins for StringUtils, IOUtils and HTMLTable of SolaUtils, the maker's library, which no
// registry serves; only the members the site calls.
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SolaUtils
{
    public static class StringUtils
    {
        /// <summary>MD5 of the UTF-8 text as upper-case hex.</summary>
        public static string MD5Encode(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash) sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }

        public static string GetRandomNumberString(int length)
        {
            StringBuilder sb = new StringBuilder();
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] b = new byte[1];
                while (sb.Length < length)
                {
                    rng.GetBytes(b);
                    if (b[0] < 250) sb.Append((char)('0' + b[0] % 10));
                }
            }
            return sb.ToString();
        }

        /// <summary>Drops ' = -- ; ! % and &amp;, as the site's own PrivateFun.ReplaceSpecialChar does.</summary>
        public static string ReplaceSpecialChar(string str)
        {
            foreach (string s in new[] { "'", "=", "--", ";", "!", "%", "&" })
                str = str.Replace(s, "");
            return str;
        }

        public static string XmlEncode(string str)
        {
            return System.Security.SecurityElement.Escape(str ?? "");
        }
    }

    public static class IOUtils
    {
        public enum LogType { ExecuteLog, remote }
        private static readonly object logLock = new object();

        /// <summary>Appends a dated line to Log/&lt;type&gt;_&lt;yyyyMMdd&gt;.log under the application folder, one writer at a time.</summary>
        public static void WriteOPLog(LogType type, string message)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            Directory.CreateDirectory(dir);
            lock (logLock) File.AppendAllText(Path.Combine(dir, type + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine, Encoding.UTF8);
        }
    }

    public static class HTMLTable
    {
        public delegate string RowHTMLDelegate(DataRow dr, object[] paramsList);

        /// <summary>
        /// A paged table: each page a table dyTable1, dyTable2 … of at most pageSize rows, the
        /// header row dyTalbeHeader with the column names, a page list when there are several
        /// pages (or always with showPagelist), empty rows filling the last page with showEmpty.
        /// </summary>
        public static string CreateHTMLTable(DataTable dt, RowHTMLDelegate rowHTML, int pageSize, bool showEmpty,
            int maxPageLinks, bool showPagelist, bool needRowId, string rowIdColumn)
        {
            StringBuilder sb = new StringBuilder("<div id='dyTableBox'><div id='tableInnerBox'>");
            int pages = Math.Max(1, (dt.Rows.Count + pageSize - 1) / pageSize);
            for (int p = 1; p <= pages; p++)
            {
                sb.Append("<table style='display:" + (p == 1 ? "block" : "none") + "' class='dyTableClass' id='dyTable" + p + "'><tr id='dyTalbeHeader'>");
                for (int c = 0; c < dt.Columns.Count; c++)
                    sb.Append("<th class='dyTh" + (c + 1) + "'>" + dt.Columns[c].ColumnName + "</th>");
                sb.Append("</tr>");
                int first = (p - 1) * pageSize, last = Math.Min(dt.Rows.Count, p * pageSize);
                for (int r = first; r < last; r++)
                {
                    string id = needRowId ? " id='" + System.Web.HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[r][rowIdColumn])) + "tr'" : "";
                    sb.Append("<tr" + id + " class='" + (r % 2 == 0 ? "first_tr" : "second_tr") + "'>" + rowHTML(dt.Rows[r], null) + "</tr>");
                }
                for (int r = last - first; showEmpty && r < pageSize; r++)
                    sb.Append("<tr>" + new StringBuilder().Insert(0, "<td>&nbsp;</td>", dt.Columns.Count) + "</tr>");
                sb.Append("</table>");
            }
            sb.Append("</div></div>");
            if (pages > 1 || showPagelist)
            {
                sb.Append("<div id='pagelist'><span id='a1'>1</span>");
                for (int p = 2; p <= Math.Min(pages, maxPageLinks); p++)
                    sb.Append("<span id='a" + p + "'><a href='javascript:gettitle(" + pages + "," + p + ")'>[" + p + "]</a></span>");
                sb.Append("</div>");
            }
            return sb.ToString();
        }
    }
}
