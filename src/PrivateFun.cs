/*
 * Static helpers for the site's pages. Picture-id parsing reads a capture date, a validity period,
 * an expiry date and a province from the prefix and fixed character positions of a 15- or
 * 18-character id. GetTableHTML splits a DataTable into page-sized HTML tables and adds a
 * page-number strip. Other helpers read selected picture ids and counts from cookies and build
 * random or sequence-based codes. The Oracle routines finalize a paid order in one transaction on
 * one OracleDB instance. SendElecPhoto, which payResult calls, opens its own instance outside that
 * transaction, and values go into SQL text after SqlStr doubles their quotes.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using SolaUtils;
using System.Web;
using System.Xml;

namespace XF_Web_Concise
{
    #region 私有方法类

    /// <summary>
    /// Every member is static, so the empty public constructor is never needed to call them.
    /// </summary>
    public class PrivateFun
    {
        public PrivateFun()
        {
        }

        #region 字段定义
        /// <summary>
        /// MD5加密的KEY
        /// </summary>
        public const string MD5KEY = "YOUR_MD5_KEY";

        /// <summary>
        /// 图像生成的key
        /// </summary>
        public const string CommonKey = "YOUR_COMMON_KEY";

        /// <summary>
        /// WS的验证KEY
        /// </summary>
        public const string WSKEY = "YOUR_WS_KEY";

        /// <summary>
        /// loading脚本
        /// </summary>
        public const string str_loading = "<script type='text/javascript'>document.write('<table id=\"loadtable\"><tr><td><img src=\"css/images/pub/loading.gif\" /><p>加载中...</p></td></tr></table><style>#loadtable{height:";

        #endregion

        #region 根据图像号计算图像有效期

        /// <summary>
        /// 根据图像号计算照片有效期长度
        /// </summary>
        /// <param name="pid">图像号</param>
        /// <returns>图像有效期长度</returns>
        public static int GetPictureYxq(string pid)
        {
            // Any other length gets 0 days. GetPictureDate returns 000101 for the same ids, so
            // GetPidYxq then returns the first day of year 2000.
            if (pid.Length != 15 && pid.Length != 18)
                return 0;

            int iYxqlen = 0;

            // Upper-casing only changes the local copy, so the prefix tests below ignore case.
            pid = pid.ToUpper();
            // The prefix tests run from top to bottom and the first match sets the period, so a
            // more specific prefix has to come before a shorter one that also covers it.
            if (pid.Substring(0, 2) == "ZH")
            {
                iYxqlen = 1000;
            }
            else if (pid.Substring(0, 3) == "ZCA" || pid.Substring(0, 3) == "ZCB" || pid.Substring(0, 2) == "ZR")
            {
                iYxqlen = 180;
            }
            else if (pid.Substring(0, 3) == "ZBA" || pid.Substring(0, 3) == "ZBB")
            {
                iYxqlen = 30;
            }
            else if (pid.Substring(0, 4) == "ZA02")
            {
                iYxqlen = 30;
            }
            else if (pid.Substring(0, 2) == "ZA")
            {
                iYxqlen = 90;
            }
            else if (pid[1] < '0' || pid[1] > '9')
            {
                if (pid[0] == 'D' && pid[2] == '2')
                {
                    iYxqlen = 180;
                }
                else
                {
                    iYxqlen = 60;
                }
            }
            else
            {
                if (pid.Substring(0, 3) == "I02" || pid.Substring(0, 3) == "I04" || (pid[0] != 'I' && System.Text.RegularExpressions.Regex.IsMatch(pid[0].ToString(), "^[a-zA-Z]+$") && System.Text.RegularExpressions.Regex.IsMatch(pid[1].ToString(), @"^\d*$")))
                {
                    iYxqlen = 365;
                }
                else if (pid[0] == 'I' || pid.Substring(0, 2) == "53")
                {
                    iYxqlen = 180;
                }
                else
                {
                    iYxqlen = 180;
                }
            }

            return iYxqlen;
        }

        /// <summary>
        /// 是否旧版证照（相片标志3、4、5、7、9、d）
        /// </summary>
        /// <param name="xpbz">相片标志</param>
        public static bool IsOldVersionPhoto(string xpbz)
        {
            // The test is exact and case-sensitive, so lowercase "d" counts and "D" does not.
            return xpbz == "3" || xpbz == "4" || xpbz == "5" || xpbz == "7" || xpbz == "9" || xpbz == "d";
        }

        /// <summary>
        /// 根据图像号和拍照时间获取失效时间
        /// </summary>
        /// <param name="pid">图像号</param>
        /// <returns>失效时间</returns>
        public static DateTime GetPidYxq(string pid)
        {
            // Parses the six yyMMdd characters from GetPictureDate and adds GetPictureYxq days. If
            // the extracted characters are not a valid date, ParseExact throws FormatException,
            // which reaches the caller.
            return DateTime.ParseExact(GetPictureDate(pid), "yyMMdd", null).AddDays(GetPictureYxq(pid));
        }

        /// <summary>
        /// 根据图像号获取照片生成的日期 **返回日期格式为YYMMDD
        /// </summary>
        /// <param name="pid">图像号</param>
        public static string GetPictureDate(string pid)
        {
            // The fallback 000101 is a valid yyMMdd value, so GetPidYxq can still parse it for ids
            // of the wrong length.
            if (pid.Length != 15 && pid.Length != 18)
                return "000101";

            string sDate = "";

            pid = pid.ToUpper();
            if (pid.Substring(0, 2) == "ZH" || pid.Substring(0, 2) == "ZR")
            {
                sDate = pid.Substring(4, 6);
            }
            else if (pid.Substring(0, 3) == "ZCA" || pid.Substring(0, 3) == "ZBA" || pid.Substring(0, 2) == "ZA" || pid.Substring(0, 3) == "ZBB")
            {
                sDate = pid.Substring(4, 6);
            }
            else if (pid[1] < '0' || pid[1] > '9')
            {
                sDate = pid.Substring(3, 6);
            }
            else if (pid.Substring(0, 2) == "53")
            {
                sDate = pid.Substring(4, 6);
            }
            else if (pid[0] == 'I')
            {
                sDate = pid.Substring(3, 6);
            }
            else
            {
                sDate = pid.Substring(1, 6);
            }

            return sDate;
        }

        /// <summary>
        /// 根据图像号获取照片生成的月份 **返回日期格式为YYMM
        /// </summary>
        /// <param name="pid">图像号</param>
        public static string GetPictureMonth(string pid)
        {
            if (pid.Length != 15 && pid.Length != 18)
                return "";

            // The first four characters of yyMMdd give yyMM. GetPictureCollectionStatus appends
            // this to u_check_info_ to choose a monthly table; a wrong-length id returns an empty
            // string.
            return GetPictureDate(pid).Substring(0, 4);
        }
        #endregion

        #region 界面返回HTML

        /// <summary>
        /// The callback returns only the cells of one row; GetTableHTML wraps them in the tr
        /// element it builds itself.
        /// </summary>
        public delegate string dlgGetRowHTML(DataRow dr);

        /// <summary>
        /// 获取表格的HTML
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <param name="grh">生成行内容的回调函数（为空时显示数据表所有列内容）</param>
        public static string GetTableHTML(DataTable dt, PrivateFun.dlgGetRowHTML grh)
        {
            // Each overload fills one more default before reaching the full version: no row ids,
            // title row shown, no page list for a single page, 10 rows per page, and no padding
            // rows.
            return GetTableHTML(dt, grh, false, "");
        }

        public static string GetTableHTML(DataTable dt, PrivateFun.dlgGetRowHTML grh, bool NeedPidTr, string trName)
        {
            return GetTableHTML(dt, grh, NeedPidTr, trName, true);
        }

        public static string GetTableHTML(DataTable dt, PrivateFun.dlgGetRowHTML grh, bool NeedPidTr, string trName, bool showTitle)
        {
            return GetTableHTML(dt, grh, NeedPidTr, trName, showTitle, false);
        }

        public static string GetTableHTML(DataTable dt, PrivateFun.dlgGetRowHTML grh, bool NeedPidTr, string trName, bool showTitle, bool showPagelist)
        {
            return GetTableHTML(dt, grh, NeedPidTr, trName, showTitle, showPagelist, 10);
        }

        public static string GetTableHTML(DataTable dt, PrivateFun.dlgGetRowHTML grh, bool NeedPidTr, string trName, bool showTitle, bool showPagelist, int max)
        {
            return GetTableHTML(dt, grh, NeedPidTr, trName, showTitle, showPagelist, max, false);
        }

        /// <summary>
        /// Fallback row renderer: one HTML-encoded cell per column value, in column order. DBNull
        /// values render as empty cells because DBNull.ToString returns an empty string.
        /// </summary>
        public static string getRowHTMLdefault(DataRow dcc)
        {
            string rowHTMLdefault = "";

            for (int i = 0; i < dcc.ItemArray.Length; i++)
            {
                rowHTMLdefault += "<td>" + HttpUtility.HtmlEncode(dcc[i].ToString()) + "</td>";
            }

            return rowHTMLdefault;
        }
        /// <summary>
        /// 获取表格的HTML（数据表，是否需要设置行的ID，行的ID字段，是否显示标题行，是否显示页码列表，每页行数，最后一页是否补足空行)
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <param name="grh">生成行内容的回调函数（为空时显示数据表所有列内容）</param>
        /// <param name="NeedPidTr">是否需要设置行的ID</param>
        /// <param name="trName">行的ID字段</param>
        /// <param name="showTitle">是否显示标题行</param>
        /// <param name="showPagelist">只有一页时是否显示页码列表</param>
        /// <param name="max">显示行数</param>
        /// <param name="showEmpty">最后一页是否补足空行</param>
        public static string GetTableHTML(DataTable dt, PrivateFun.dlgGetRowHTML grh, bool NeedPidTr, string trName, bool showTitle, bool showPagelist, int max, bool showEmpty)
        {
            // A null callback means every column of the row is rendered by getRowHTMLdefault.
            if (grh == null)
                grh = new dlgGetRowHTML(getRowHTMLdefault);

            string strHTML = "";
            // pnum counts pages. Page 1's table is visible and later tables get display:none, so
            // switching pages depends on the gettitle script that the page list calls with the
            // page ids page1, page2 and so on.
            int pnum = 1;

            #region 读入DATATABLE取拿到网页表格数据
            int allnum = 0;
            strHTML += "<div id='tablebox'><div class='page'><table style='display:block;' id='page" + pnum.ToString() + "'>";
            if (showTitle)
            {
                strHTML += "<tr>";

                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // Each header cell has the column name as a class and a 1-based dyTh index, so
                    // styles can target single columns.
                    strHTML += "<th class='" + dt.Columns[i].ColumnName + " dyTh" + (i + 1) + "'>" + dt.Columns[i].ColumnName + "</th>";
                }
                strHTML += "</tr>";
            }
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                allnum++;
                // A new page opens at rows max+1, 2·max+1 and so on; with max 10, rows 11 and 21
                // open pages 2 and 3. With max 1 the remainder is never 1, so only one page is
                // built, and max 0 throws DivideByZeroException.
                if (allnum % max == 1 && allnum != 1)
                {
                    pnum++;
                    strHTML += "</table><table style='display:none;' id='page" + pnum.ToString() + "'>";
                    if (showTitle)
                    {
                        strHTML += "<tr>";

                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            strHTML += "<th class='" + dt.Columns[i].ColumnName + " dyTh" + (i + 1) + "'>" + dt.Columns[i].ColumnName + "</th>";
                        }
                        strHTML += "</tr>";
                    }

                }


                string trHTML = "";
                // Even and odd rows get the classes first_tr and second_tr. When NeedPidTr is set,
                // both row kinds instead get an id made of the encoded trName value plus "tr" and
                // no class.
                if (j % 2 == 0)
                {
                    if (NeedPidTr)
                    {
                        // trName must name a column of dt, or the row indexer throws.
                        trHTML = "<tr id='" + HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[j][trName])) + "tr'>";
                    }
                    else
                    {
                        trHTML = "<tr class='first_tr'>";
                    }
                }
                else
                {
                    if (NeedPidTr)
                    {
                        trHTML = "<tr id='" + HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[j][trName])) + "tr'>";
                    }
                    else
                    {
                        trHTML = "<tr class='second_tr'>";
                    }
                }


                // The callback's text is inserted without change, so it must already be HTML with
                // its values encoded.
                trHTML += grh(dt.Rows[j]);

                trHTML += "</tr>";
                strHTML += trHTML;
            }

            if (showEmpty)
            {
                // Pads only the last page up to max rows. With max 10 and 23 rows, 23 % 10 = 3, so
                // 7 blank rows are added; 20 rows need none; 0 rows get a full blank page of 10. A
                // blank row has one cell per dt column, not per cell the callback writes.
                if (allnum % max != 0 || allnum == 0)
                {
                    for (int j = allnum % max; j < max; j++)
                    {
                        strHTML += "<tr>";

                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            strHTML += "<td>&nbsp;</td>";
                        }
                        strHTML += "</tr>";
                    }
                }
            }
            strHTML += "</table></div></div>";
            #endregion

            #region 拼写页数数据

            // When pnum is 10 or less, pages 2 to pnum are links. With more pages, for example 15,
            // only pages 2 to 9, an ellipsis in span a10 and page 15 in span a11 are written, and
            // each gettitle call gets an extra argument of 10. Page 1 is plain text because it is
            // the page shown first.
            if (pnum > 1)
            {
                string trHTML = "<div id='pagelist'><span  id='a1'>1</span>";
                if (pnum <= 10)
                {
                    for (int i = 2; i <= pnum; i++)
                    {
                        trHTML += "<span id='a" + i + "'><a href='javascript:gettitle(" + pnum + "," + i + ")'>[" + i + "]</a></span>";
                    }
                }
                else
                {
                    for (int i = 2; i < 10; i++)
                    {
                        trHTML += "<span id='a" + i + "'><a href='javascript:gettitle(" + pnum + "," + i + ",10)'>[" + i + "]</a></span>";
                    }
                    trHTML += "<span id='a" + 10 + "'>...</span>";
                    trHTML += "<span id='a" + 11 + "'><a href='javascript:gettitle(" + pnum + "," + pnum + ",10)'>[" + pnum + "]</a></span>";
                }
                trHTML += "</div>";
                strHTML += trHTML;
            }
            else
            {
                // showPagelist only matters when all rows fit on one page; it then adds a plain
                // "1".
                if (showPagelist)
                {
                    string trHTML = "<div id='pagelist'><span>1</span></div>";
                    strHTML += trHTML;
                }
            }
            #endregion

            return strHTML;
        }

        #endregion

        #region 根据图像号获取该图像所在省

        /// <summary>
        /// 根据图像号获取该图像所在省
        /// </summary>
        /// <param name="pid">图像号</param>
        public static string GetProvinceName(string pid)
        {
            string sProvince = "";

            // An empty id returns an empty string. Any other id must be long enough for each
            // prefix test it reaches: one shorter than 10 characters that misses the earlier tests
            // throws at the 650100XJJZ check.
            if (pid != "")
            {
                // The first matching prefix wins, and any id that matches none gets the final
                // default province. GetProvince has the same table in the same order, so a change
                // here has to be made there too, or the two will disagree.
                if (pid.Substring(0, 2) == "53")
                {
                    sProvince = "云南省";
                }
                else if (pid.Substring(0, 3) == "I02")
                {
                    sProvince = "重庆市";
                }
                else if (pid.Substring(0, 3) == "I04")
                {
                    sProvince = "贵州省";
                }
                else if (pid.Substring(0, 3) == "I05")
                {
                    sProvince = "广西区";
                }
                else if (pid.Substring(0, 3) == "I06" || pid.Substring(0, 3) == "ZCB")
                {
                    sProvince = "四川省";
                }
                else if (pid.Substring(0, 3) == "I08")
                {
                    sProvince = "湖南省";
                }
                else if (pid.Substring(0, 10) == "650100XJJZ")
                {
                    sProvince = "新疆区";
                }
                else if (pid.Substring(0, 4) == "ZA02")
                {
                    sProvince = "湖南省";
                }
                else if (pid.Substring(0, 4) == "ZA03")
                {
                    sProvince = "广西区";
                }
                else if (pid.Substring(0, 4) == "ZA04")
                {
                    sProvince = "湖北省";
                }
                else if (pid.Substring(0, 4) == "ZA05")
                {
                    sProvince = "江西省";
                }
                else if (pid.Substring(0, 2) == "ZH")//ZH中华人民共和国证照样本库
                {
                    sProvince = "";
                }
                else
                {
                    sProvince = "广东省";
                }
            }

            return sProvince;
        }
        #endregion

        #region 过滤掉sql语句中的关键字
        /// <summary>
        /// Sql语句过滤关键字
        /// </summary>
        /// <param name="str">要过滤的语句</param>
        public static string Filter(string str)//过滤关键字
        {
            // Deletes characters rather than escaping them, e.g. a'b=c becomes abc. Because "--"
            // is removed after "=", the input -=- first becomes -- and then empty.
            str = str.Replace("'", "");
            str = str.Replace("=", "");
            str = str.Replace("--", "");
            str = str.Replace(";", "");
            str = str.Replace("!", "");
            return str;
        }
        /// <summary>
        /// 将几个字符替换空
        /// '  --  =  ;  ! % &
        /// </summary>
        /// <param name="str">要替换的字符串</param>
        public static string ReplaceSpecialChar(string str)
        {
            // Makes the same deletions as Filter and also removes % and &.
            str = str.Replace("'", "");
            str = str.Replace("=", "");
            str = str.Replace("--", "");
            str = str.Replace(";", "");
            str = str.Replace("!", "");
            str = str.Replace("%", "");
            str = str.Replace("&", "");
            return str;
        }

        /// <summary>
        /// 转义sql字符串中的单引号
        /// </summary>
        /// <param name="value">要写入sql字符串的值</param>
        private static string SqlStr(string value)
        {
            // Doubling single quotes lets the value sit inside a single-quoted SQL literal, e.g.
            // it's becomes it''s. null stays null, and string concatenation then inserts it as
            // empty text.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        #region 读取图像Cook信息

        /// <summary>
        /// 读取图像Cookie信息
        /// </summary>
        /// <param name="cookiesName">默认为pidlist</param>
        public static Dictionary<string, string> LoadPicCookies(System.Web.UI.Page page, string paysign, string cookiesName)
        {
            // A null or empty cookie name falls back to pidlist.
            if (string.IsNullOrEmpty(cookiesName))
                cookiesName = "pidlist";
            string[] pids = null;

            // Only these four paysign values read the id cookie; any other value returns an empty
            // dictionary.
            if (paysign == "collection" || paysign == "only_print" || paysign == "s_only_prnit" || paysign == "s_print_deal")
            {
                // The cookie holds a URL-encoded, comma-separated list of ids; empty entries from
                // stray commas are skipped below.
                pids = page.Request.Cookies[cookiesName] == null ? null : page.Server.UrlDecode(page.Request.Cookies[cookiesName].Value).Split(',');
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (pids != null)
            {
                for (int i = 0; i < pids.Length; i++)
                {
                    try
                    {
                        if (pids[i] == "" || pids[i] == null)
                            continue;

                        string num = "";

                        // Each id's count comes from its own cookie named numlist plus the id. In
                        // only_print mode a missing or empty count becomes 1; in every other mode
                        // it is stored as 0.
                        if (paysign == "only_print")
                        {
                            num = page.Request.Cookies["numlist" + pids[i]] != null ? page.Server.UrlDecode(page.Request.Cookies["numlist" + pids[i]].Value) : "";
                            if (num == "")
                            {
                                num = "1";
                            }

                        }
                        else
                        {
                            num = page.Request.Cookies["numlist" + pids[i]] != null ? page.Server.UrlDecode(page.Request.Cookies["numlist" + pids[i]].Value) : "";
                        }
                        if (num != "")
                        {
                            // Dictionary.Add throws on a repeated id, and the empty catch skips
                            // that entry, so the first count for the id is kept.
                            dic.Add(pids[i], num);
                        }
                        else
                        {
                            dic.Add(pids[i], "0");
                        }
                    }
                    catch { }
                }
            }
            return dic;
        }
        #endregion

        #region 生成唯一字符串
        /// <summary>
        /// 生成唯一字符串
        /// </summary>
        public static string GenerateUniqueString()
        {
            // Multiplies (byte + 1) over all 16 GUID bytes in a long, which wraps on overflow
            // under default unchecked arithmetic. It then subtracts the current tick count; format
            // x prints the 64-bit two's-complement value, so the length varies up to 16 hex
            // digits.
            long iSum = 1;
            Guid guid = Guid.NewGuid();
            byte[] byteArray = guid.ToByteArray();

            foreach (byte bite in byteArray)
            {
                iSum *= (bite + 1);
            }

            return String.Format("{0:x}", iSum - DateTime.Now.Ticks);
        }

        /// <summary>
        /// 生成唯一订单号码
        /// </summary>
        public static string GenerateUniqueCode()
        {
            // The code is the local time as yyMMddHH followed by the next value of seq_simplexfxg,
            // e.g. sequence value 42 at hour 09 ends in …0942. Any failure returns the text Error,
            // so callers must check for it.
            OracleDB db = null;
            string ordno = "";
            try
            {
                db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                string sqlpid = "select seq_simplexfxg.nextval from dual";
                ordno = DateTime.Now.ToString("yyMMddHH") + db.RunSqlGetDataTable(sqlpid).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                ordno = "Error";
            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }
            return ordno;
        }

        #endregion

        #region 生成随机字符串

        /// <summary>
        /// 生成随机数字字符串
        /// </summary>
        /// <param name="length">长度</param>
        public static string GetRandomNumberString(int length)
        {
            // The digit alphabet gives a string of only decimal digits, with leading zeros
            // allowed.
            string chas = "0123456789";
            return GetRandomString(chas, length, 1);
        }

        private static string GetRandomString(string originalString, int length, int randomNum)
        {
            // An empty alphabet or a length of zero or less returns an empty string.
            if (originalString.Length <= 0 || length <= 0)
                return "";

            string ranstr = "";
            int iStart = 0;

            using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < length; i++)
                {
                    rng.GetBytes(buffer);
                    // Each character uses 4 fresh random bytes read as an unsigned value, reduced
                    // modulo the alphabet length; e.g. 1234567 with 10 digits picks index 7.
                    iStart = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)originalString.Length);
                    ranstr += originalString[iStart];
                }
            }

            return ranstr;
        }
        #endregion

        #region 根据图像号获取响应的省

        /// <summary>
        /// 根据图像号获取响应的省
        /// </summary>
        /// <param name="pid">图像号</param>
        public static string GetProvince(string pid)
        {
            string Province = "";

            // Gives the same results as GetProvinceName for every input, including the default
            // province and the exceptions on short ids.
            if (pid != "")
            {
                if (pid.Substring(0, 2) == "53")
                {
                    Province = "云南省";
                }
                else if (pid.Substring(0, 3) == "I02")
                {
                    Province = "重庆市";
                }
                else if (pid.Substring(0, 3) == "I04")
                {
                    Province = "贵州省";
                }
                else if (pid.Substring(0, 3) == "I05")
                {
                    Province = "广西区";
                }
                else if (pid.Substring(0, 3) == "I06" || pid.Substring(0, 3) == "ZCB")
                {
                    Province = "四川省";
                }
                else if (pid.Substring(0, 3) == "I08")
                {
                    Province = "湖南省";
                }
                else if (pid.Substring(0, 10) == "650100XJJZ")
                {
                    Province = "新疆区";
                }
                else if (pid.Substring(0, 4) == "ZA02")
                {
                    Province = "湖南省";
                }
                else if (pid.Substring(0, 4) == "ZA03")
                {
                    Province = "广西区";
                }
                else if (pid.Substring(0, 4) == "ZA04")
                {
                    Province = "湖北省";
                }
                else if (pid.Substring(0, 4) == "ZA05")
                {
                    Province = "江西省";
                }
                else if (pid.Substring(0, 2) == "ZH")//ZH中华人民共和国证照样本库
                {
                    Province = "";
                }
                else
                {
                    Province = "广东省";
                }
            }

            return Province;
        }
        #endregion

        #region 付款后固化数据


        /// <summary>
        /// 付款后固化订单数据
        /// </summary>
        /// <param name="orderno">订单号</param>
        /// <param name="fee">订单金额</param>
        /// <param name="paytype">支付类型</param>
        /// <param name="info">支付信息</param>
        /// <param name="uid">会员ID</param>
        public static string payResult(string orderno, string fee, string paytype, string info, string uid)
        {
            // The result always has the form code:message: 1 for success, including an order that
            // was already paid, or 0 followed by the exception text.
            string result = "0:未知错误";
            string sql = "";
            XF_Web_Concise.WSPhoto.Entrance ws = null;
            OracleDB db = null;
            try
            {
                db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                DataTable dt = null;

                #region 检查订单是否存在
                // Status 1 means the order is already paid, so repeated payment notifications
                // return success without changing anything.
                sql = "select orderno,status from e_pay_order where orderno='" + SqlStr(orderno) + "'";
                dt = db.RunSqlGetDataTable(sql);
                if (dt.Rows.Count <= 0)
                {
                    throw new Exception("订单号不存在");
                }
                #endregion

                #region 如果订单号存在,且状态为已付款,则直接返回结果
                if (dt.Rows[0][1].ToString() == "1")
                {
                    result = "1:支付成功";
                    return result;
                }
                #endregion

                #region 取出相关字段
                // yyid links this payment to an order number in x_kddd and x_ddxq. A uid passed in
                // takes precedence over the user_id stored on the order.
                sql = "select yyid,user_id,order_type,pid from e_pay_order p where orderno='" + SqlStr(orderno) + "'";
                dt = db.RunSqlGetDataTable(sql);
                string yyid = "";
                string pid = "";
                string ddlx = "";
                if (dt.Rows.Count > 0)
                {
                    yyid = dt.Rows[0]["yyid"].ToString();
                    ddlx = dt.Rows[0]["order_type"].ToString();
                    pid = dt.Rows[0]["pid"].ToString();
                    if (uid == null || uid == "")
                    {
                        uid = dt.Rows[0]["user_id"].ToString();
                    }
                }
                else
                {
                    throw new Exception("订单号不存在");
                }
                #endregion
                #region 后续操作
                try
                {
                    // Every statement from here to Commit runs in one transaction on db; any
                    // exception rolls it back and returns 0 with the message.
                    db.BeginTransaction();

                    #region 订单固化，充值记录更新
                    // The nvl(status,'0')!='1' condition lets only one call mark the order paid.
                    // The fee is stored as text in amountaccept, and only the variant with a uid
                    // also writes user_id.
                    if (!string.IsNullOrEmpty(uid))
                        sql = "update e_pay_order set info='" + SqlStr(info) + "', user_id='" + SqlStr(uid) + "',pay_type='" + SqlStr(paytype) + "', ordertimeaccept=sysdate,msg='付款成功',status='1',amountaccept='" + SqlStr(fee) + "',success='0' where orderno='" + SqlStr(orderno) + "' and nvl(status,'0')!='1'";
                    else
                        sql = "update e_pay_order set info='" + SqlStr(info) + "',pay_type='" + SqlStr(paytype) + "', ordertimeaccept=sysdate,msg='付款成功',status='1',amountaccept='" + SqlStr(fee) + "',success='0' where orderno='" + SqlStr(orderno) + "' and nvl(status,'0')!='1'";
                    if (db.RunSql(sql) == 0) //同一通知并发到达时，已由另一次调用固化
                    {
                        db.RollBack();
                        return "1:支付成功";
                    }
                    #endregion

                    #region 仅充值操作
                    if (ddlx.ToUpper() == "C")
                    {
                        if (uid == "")
                        {
                            throw new Exception("确认失败");
                        }
                        sql = "update e_user set fee=fee+" + Convert.ToDouble(fee) + " where user_id='" + SqlStr(uid) + "'";
                        db.RunSql(sql);
                    }
                    #endregion

                    #region 证照打印订单固化
                    else if (ddlx == "4" || ddlx.ToLower() == "p")
                    {
                        // Types 4 and p (either case) mark the linked print order as paid and
                        // attach the user to it.
                        sql = "update x_kddd set order_status='1',user_id='" + SqlStr(uid) + "' where order_number='" + SqlStr(yyid) + "'";
                        db.RunSql(sql);
                        try
                        {
                            // SendElecPhoto uses its own connection, so its queue insert is
                            // outside this transaction. Its result is ignored, so a failure there
                            // never stops the payment from being finalized.
                            SendElecPhoto(yyid);
                        }
                        catch
                        {
                        }
                        if (!string.IsNullOrEmpty(uid))
                        {
                            //付款后，将证照照片保存证照表中
                            #region 保存到固化
                            sql = "select d.picture_id as 图像号,u.zjlx as 证件类型,u.province as 省份,u.czdz as 城市,softtype as 客户端类型 from x_ddxq d,u_upload_auto u where d.order_number='" + SqlStr(yyid) + "' and d.picture_id=u.picture_id";
                            // For a known user, each picture in the print order that has an upload
                            // row is saved to the user's certificate gallery. Pictures without an
                            // upload row drop out of the join.
                            dt = db.RunSqlGetDataTable(sql);
                            pid = "";
                            string certificate_code = "";
                            string province = "";
                            string city = "";
                            string softType = "";
                            for (int tt = 0; tt < dt.Rows.Count; tt++)
                            {
                                pid = dt.Rows[tt]["图像号"].ToString();
                                certificate_code = dt.Rows[tt]["证件类型"].ToString();
                                softType = dt.Rows[tt]["客户端类型"].ToString();

                                // ZH ids get an empty province and city. Other ids use the upload
                                // row and fall back to GetProvinceName when the stored province is
                                // empty; an id shorter than 2 characters throws and rolls back.
                                if (pid.Substring(0, 2).ToUpper() != "ZH")
                                {
                                    province = dt.Rows[tt]["省份"].ToString();
                                    city = dt.Rows[tt]["城市"].ToString();
                                    if (string.IsNullOrEmpty(province))
                                        province = PrivateFun.GetProvinceName(pid);
                                }
                                else
                                {
                                    province = "";
                                    city = "";
                                }
                                sql = "select 1 from torlatec_certificate_photo_gallery where picture_id='" + SqlStr(pid) + "' and user_id='" + SqlStr(uid) + "'";
                                // The existence check keeps at most one gallery row per picture
                                // and user, so repeated finalization adds no duplicates.
                                if (db.RunSqlGetDataTable(sql).Rows.Count <= 0)
                                {
                                    sql = "insert into torlatec_certificate_photo_gallery (user_id,picture_id,certificate_code,softtype,province,city,pay_status) values('" + SqlStr(uid) + "','" + SqlStr(pid) + "','" + SqlStr(certificate_code) + "','" + SqlStr(softType) + "','" + SqlStr(province) + "','" + SqlStr(city) + "','1')";
                                    db.RunSql(sql);
                                }
                            }
                            #endregion
                            //代理商统计费用
                            sql = "select mercode from e_user where user_id='" + SqlStr(uid) + "'";
                            dt = db.RunSqlGetDataTable(sql);
                            if (dt.Rows.Count > 0)
                            {
                                string agentid = dt.Rows[0]["mercode"].ToString();
                                // Only a six-character mercode counts as an agent. The agent row
                                // gets 20% of the fee (a fee of 25 gives 5) and uses pid from the
                                // last gallery row, or an empty string if there were none.
                                if (agentid.Length == 6)
                                {
                                    double money = Convert.ToDouble(fee) * 0.2;
                                    sql = "insert into torlatec_agent_funding_record(agent_id,user_id,funding_type,amount,picture_id,status) values('" + SqlStr(agentid) + "','" + SqlStr(uid) + "','1'," + money + ",'" + SqlStr(pid) + "','1')";
                                    db.RunSql(sql);
                                }
                            }
                        }
                        #region 推送支付状态到共享
                        // Pushing the status is best effort: errors for each picture are logged
                        // remotely, other errors are ignored, and neither undoes the transaction.
                        try
                        {

                            sql = "select picture_id as 图像号,sertype as 服务类型 from x_ddxq where order_number='" + SqlStr(yyid) + "'";
                            dt = db.RunSqlGetDataTable(sql);
                            string sertype = "";
                            for (int tt = 0; tt < dt.Rows.Count; tt++)
                            {
                                pid = dt.Rows[tt]["图像号"].ToString();
                                sertype = dt.Rows[tt]["服务类型"].ToString();
                                // ZR pictures with service type 01 get a tb_pictureid_link row,
                                // which is written inside the transaction.
                                if (pid.ToUpper().Substring(0, 2) == "ZR" && sertype == "01")
                                {//增加共享使用次数的关联记录
                                    sql = "insert into tb_pictureid_link (picture_id) values('" + SqlStr(pid) + "')";
                                    db.RunSql(sql);
                                }
                                //调用WebService设置图像支付状态
                                try
                                {
                                    // A new service proxy is created for each picture, with its
                                    // URL read from the WSPhoto app setting.
                                    ws = new XF_Web_Concise.WSPhoto.Entrance();
                                    ws.Url = System.Configuration.ConfigurationManager.AppSettings["WSPhoto"];
                                    string user = "torlatec";
                                    string date = DateTime.Now.ToString("yyyyMMdd");
                                    string wsauth_key = "YOUR_WS_AUTH_KEY";

                                    // The request is signed twice with MD5 of key + today's
                                    // yyyyMMdd + value: once with the user name in the head and
                                    // once with the picture id in the body, and tag 1 is sent with
                                    // it.
                                    string request = "<?xml version=\"1.0\" encoding=\"gb2312\" ?><request><head><type>SetPayStatus</type><user>" + user + "</user>" +
                                        "<sign>" + StringUtils.MD5Encode(wsauth_key + date + user) + "</sign></head>" +
                                        "<body><id>" + pid + "</id><sign>" + StringUtils.MD5Encode(wsauth_key + date + pid) + "</sign><tag>1</tag></body></request>";
                                    string callback = ws.Call(request);

                                    XmlDocument xmldocReturn = new XmlDocument();
                                    xmldocReturn.LoadXml(callback);
                                    // A reply without head/code or head/result throws
                                    // NullReferenceException. That exception, like a code other
                                    // than 1, is logged and does not stop the loop.
                                    string code = xmldocReturn.SelectSingleNode("//head/code").InnerText;
                                    string resultText = xmldocReturn.SelectSingleNode("//head/result").InnerText;
                                    if (code != "1") throw new Exception(resultText);
                                }
                                catch (Exception ex)
                                {
                                    IOUtils.WriteOPLog(IOUtils.LogType.remote, ex.Message);
                                }
                            }
                        }
                        catch
                        {
                        }
                        #endregion
                    }
                    #endregion

                    #region 修改订单图像类型
                    else if (ddlx.ToLower() == "t")
                    {
                        //修改订单类型(订单改为图像打印)
                        sql = "update x_ddxq set sertype='03' where order_number='" + SqlStr(yyid) + "' and picture_id='" + SqlStr(pid) + "'";
                        // Type t sets the picture's service type in the linked order to 03 and
                        // adds the fee to both the actual and total price of that order.
                        db.RunSql(sql);

                        //修改证件照总价格(原总价加一张照片价格)
                        sql = "update x_kddd set actual_money=actual_money+" + Convert.ToDouble(fee) + ",total_money=total_money+" + Convert.ToDouble(fee) + " where order_number='" + SqlStr(yyid) + "'";
                        db.RunSql(sql);
                    }
                    #endregion

                    // The transaction is committed only after every branch's statements have
                    // succeeded.
                    db.Commit();
                    result = "1:支付成功";
                }
                catch (Exception ex)
                {
                    result = "0:" + ex.Message;
                    db.RollBack();
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Catches failures before the transaction starts, such as a missing order, when
                // there is nothing to roll back.
                result = "0:" + ex.Message;
            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }

            return result;
        }
        #endregion

        #region 根据图像号查询是否采集
        /// <summary>
        /// 根据图像号查询是否采集
        /// </summary>
        /// <param name="pid">图像号</param>
        public static string GetPictureCollectionStatus(string pid)
        {
            string result = "0:未知错误";
            OracleDB db = null;
            OracleDB bakdb = null;
            string sql = "";
            try
            {
                db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                // A picture counts as collected when it has a check row with result 合格 in the
                // current table.
                sql = "select 1 from u_check_info where picture_id='" + SqlStr(pid) + "' and check_result='合格'";
                DataTable dt = db.RunSqlGetDataTable(sql);
                if (dt.Rows.Count > 0)
                {
                    result = "1:成功";
                }
                else
                {
                    // The fallback looks in the monthly table named u_check_info_ plus yyMM from
                    // the id. An id of the wrong length leaves the suffix empty, the query fails,
                    // and the catch returns the system-error result.
                    bakdb = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                    sql = "select 1 from u_check_info_" + GetPictureMonth(pid) + " where picture_id='" + SqlStr(pid) + "' and check_result='合格'";
                    dt = bakdb.RunSqlGetDataTable(sql);
                    if (dt.Rows.Count > 0)
                    {
                        result = "1:成功";
                    }
                    else
                    {
                        result = "0:失败";
                    }
                }
            }
            catch
            {
                result = "0:系统出现错误";
            }
            finally
            {
                // Both instances are disposed if they were created; bakdb exists only when the
                // first lookup found nothing.
                if (bakdb != null)
                    bakdb.Dispose();
                if (db != null)
                    db.Dispose();
            }

            return result;
        }
        #endregion

        #region 推送电子邮件信封
        /// <summary>
        /// Queues one e-mail job for a print order. It uses the order's own address, or the user's
        /// account address when that is empty, and inserts only when both an address and a user id
        /// are known. It returns 1 even when nothing is queued; only an exception gives 0.
        /// </summary>
        public static string SendElecPhoto(string orderno)
        {
            OracleDB db = null;
            DataTable dt = null;
            string sql = "";
            string email = "";
            string userID = "";
            try
            {
                db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select email,user_id from x_kddd where order_number='" + SqlStr(orderno) + "'";
                dt = db.RunSqlGetDataTable(sql);
                if (dt.Rows.Count > 0)
                {
                    email = dt.Rows[0]["email"].ToString();
                    userID = dt.Rows[0]["user_id"].ToString();
                    if (string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(userID))
                    {
                        sql = "select email from e_user where user_id='" + SqlStr(userID) + "'";
                        dt = db.RunSqlGetDataTable(sql);
                        if (dt.Rows.Count > 0)
                            email = dt.Rows[0][0].ToString();
                    }
                    if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(userID))
                    {
                        // The sequence value is read first and inserted as the explicit seq key;
                        // status and locked start at 0.
                        string nextSeq = db.RunSqlGetDataTable("select seq_torlatec_email_queue.nextval from dual").Rows[0][0].ToString();
                        sql = "insert into torlatec_email_queue (seq,email,type,user_id,order_number,status,locked) values('" + SqlStr(nextSeq) + "','" + SqlStr(email) + "','1','" + SqlStr(userID) + "','" + SqlStr(orderno) + "','0','0')";
                        db.RunSql(sql);
                    }
                }
                return "1:成功";
            }
            catch
            {
                return "0:失败";
            }
            finally
            {
                // The last DataTable and the connection are disposed on every path, including the
                // early returns from try and catch.
                if (dt != null)
                    dt.Dispose();
                if (db != null)
                    db.Dispose();
            }



        }
        #endregion


    }
    #endregion
}
