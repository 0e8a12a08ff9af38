/*
 * Checks a signed photo id from the query string and sends the browser to the right receipt page.
 * The pid must come with a pcode that matches a salted MD5 of that pid. The code then looks up the
 * photo flag, first in the current table and then in a monthly archive database. Photos that do
 * not count as old-version go to an external receipt site with a daily signed code. All other
 * photos fall through to a prefix switch that picks a local HZ receipt page, and the original
 * query string is forwarded to that page.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using SolaUtils;
using System.Data;

namespace XF_Web_Concise
{
    public partial class huizhi : System.Web.UI.Page
    {
        /// <summary>
        /// Joined into the signature for the external receipt redirect, so the receiving site must
        /// use the same value.
        /// </summary>
        public const string KEY = "RECEIPT_KEY_PLACEHOLDER";
        protected void Page_Load(object sender, EventArgs e)
        {
            if ((Request.QueryString["pid"] != null) && (Request.QueryString["pid"] != "")
            && (Request.QueryString["pcode"] != null) && (Request.QueryString["pcode"] != "")
            )
            {
                // The digest is computed from the raw query value before any uppercasing or
                // character replacement, so pcode must match the pid exactly as the browser sent
                // it.
                string expectedCode = StringUtils.MD5Encode(Request.QueryString["pid"] + "PHOTO_RECEIPT_SALT_PLACEHOLDER");
                // The comparison ignores case, so both uppercase and lowercase hex digests are
                // accepted.
                if (!string.Equals(expectedCode, Request.QueryString["pcode"], StringComparison.OrdinalIgnoreCase))
                {
                    Response.Write("<script language='javascript'>window.alert('没有图像号或图像号格式不正确！');window.location='#param=close';</script>");
                    return;
                }
                // The normalised pid is used for every query and redirect below.
                string pid = PrivateFun.ReplaceSpecialChar(Request.QueryString["pid"].ToUpper());
                string pathflag = "";
                #region 能冲证跳转
                OracleDB db = null;
                OracleDB xpdb = null;
                DataTable dt = null;
                try
                {
                    db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                    xpdb = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);

                    // The first lookup goes to the live check table through the XFDB connection.
                    string sql = "select xpbz as 相片标志 from u_check_info where picture_id='" + pid + "'";
                    dt = db.RunSqlGetDataTable(sql);
                    if (!(dt.Rows.Count > 0))
                    {
                        // When the live table has no row, the code falls back to a per-month table
                        // on the XFBUDB connection, named with a suffix from GetPictureMonth(pid).
                        sql = "select xpbz as 相片标志 from u_check_info_" + PrivateFun.GetPictureMonth(pid) + " where picture_id='" + pid + "'";
                        dt = xpdb.RunSqlGetDataTable(sql);
                    }
                    //旧版证照（相片标志3、4、5、7、9、d）用本站按证件类型的回执，其余跳转到回执站点
                    string xpbz = dt.Rows.Count > 0 ? dt.Rows[0]["相片标志"].ToString() : "";
                    // If neither table has a row, xpbz is empty and IsOldVersionPhoto alone
                    // decides the branch.
                    if (!PrivateFun.IsOldVersionPhoto(xpbz))
                    {
                        string user_id = "0";
                        // The signature covers pid, user id, KEY and a yyMMdd stamp, so a code
                        // made on one day no longer matches on the next.
                        string parameter = pid + user_id + KEY + DateTime.Now.ToString("yyMMdd");
                        String path = System.Configuration.ConfigurationManager.AppSettings["HuiZhiPath"];

                        Response.Redirect(path + "?pid=" + pid + "&user_id=" + user_id
                                                       + "&code=" + StringUtils.MD5Encode(parameter) + "&xgzs=123");
                        Response.End();
                    }
                }
                catch
                {
                    // Any failure during lookup or redirect ends the response here, so no local
                    // receipt page is chosen.
                    Response.End();
                }
                finally
                {
                    // Both connections and the table are disposed on every path, including after a
                    // redirect or an exception.
                    if (dt != null)
                        dt.Dispose();
                    if (xpdb != null) xpdb.Dispose();
                    if (db != null) db.Dispose();
                }
                #endregion
                // The order of tests matters: Z-prefixed ids also have a non-digit second
                // character, so they must be matched before the generic letter branch below. For
                // example, ZA04 gives edzhb.
                if (pid.Substring(0, 3) == "ZCA")
                {
                    pathflag = "jsz";
                }
                else if (pid.Substring(0, 4) == "ZA04")
                {
                    pathflag = "edzhb";
                }
                else if (pid.Substring(0, 4) == "ZA05")
                {
                    pathflag = "edzjj";
                }
                else if (pid.Substring(0, 3) == "ZBA")
                {
                    pathflag = "jzz";
                }
                else if (pid.Substring(0, 3) == "ZBB")
                {
                    pathflag = "bay";
                }
                else if (pid.Substring(0,4)=="ZA03")
                {
                    pathflag = "edzgx";
                }
                else if ((pid[1] < '0') || (pid[1] > '9'))
                {
                    if (pid.Substring(2, 1) == "2")
                    {
                        if (pid[0] == 'D')
                            pathflag = "shbzkst";
                        else
                            pathflag = "shbzk";
                    }
                    else
                    {
                        if (pid[0] == 'C')
                        {
                            pathflag = "edzgdzh";
                        }
                        else if (pid[0] == 'D')
                        {
                            pathflag = "edzgdst";
                        }
                        else
                        {
                            pathflag = "edzgd";
                        }
                    }
                    
                }
                else if (pid.Substring(0, 3) == "I02")
                {
                    pathflag = "crjcq";
                }
                else if (pid.Substring(0, 3) == "I03"||pid.Substring(0,2)=="53")
                {
                    pathflag = "crjyn";
                }
                else if (pid.Substring(0, 3) == "I04")
                {
                    pathflag = "crjgz";
                }
                else if (pid.Substring(0, 3) == "I05")
                {
                    pathflag = "crjgx";
                }
                else if (pid.Substring(0, 3) == "I06")
                {
                    pathflag = "crjsc";
                }
                else
                {
                    // Any id not matched above, such as I01…, defaults to crjgd.
                    pathflag = "crjgd";
                }

                Random r = new Random();
                // A random number is appended so that each redirect URL differs.
                string temp = Convert.ToString(r.Next());

                // The whole incoming query string, including pid and pcode, is passed on to the
                // chosen HZ/huizhi_<flag>.aspx page.
                Response.Redirect("HZ/huizhi_" + pathflag + ".aspx?" + Request.QueryString.ToString() + "&temp=" + temp);
            }
            else
            {
                // This runs when pid or pcode is missing or empty. It shows the same alert as a
                // signature mismatch and sets the location to a close fragment.
                Response.Write("<script language='javascript'>window.alert('没有图像号或图像号格式不正确！');window.location='#param=close';</script>");
            }
        }
    }
}
