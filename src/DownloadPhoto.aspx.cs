/*
 * Serves a stored photo as a JPEG download, but only when the pcode parameter equals an MD5 of the
 * normalized pid joined with a fixed key. Page_Load validates the parameters and that code, then
 * calls getpic. getpic makes sure a current approval record exists for the id. It then searches
 * u_xp, then e_xp_storage, then a month-suffixed table on a second database, and returns the first
 * photo found or null.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using SolaUtils;
using System.Net.Mail;
using Bzztc.PictureIdFunc;

namespace XF_Web_Concise
{
    public partial class DownloadPhoto : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both pid and pcode must be present and non-empty, and Response.End stops the request
            // here, so nothing below runs without them.
            if (Request.QueryString["pid"] == null || Request.QueryString["pid"] == "" || Request.QueryString["pcode"]== null || Request.QueryString["pcode"] == "")
            {
                Response.End();
            }
            // The id is filtered and upper-cased before hashing, so the expected code is computed
            // from this normalized form and not from the raw query value.
            string pid = PrivateFun.ReplaceSpecialChar(Request.QueryString["pid"]).ToUpper();
            // Both digests are upper-cased, so the hex comparison ignores case.
            if (StringUtils.MD5Encode(pid + "REPLACE_WITH_DOWNLOAD_KEY").ToUpper() != Request.QueryString["pcode"].ToUpper())
            {
                Response.End();
            }

            byte[] xpdata = getpic(pid);

            // Null means none of the three sources held the photo, and the response ends with no
            // body.
            if (xpdata == null)
            {
                Response.End();
            }
            else
            {
                // The download is named after the normalized pid with a .jpg extension and is sent
                // as an attachment.
                Response.AppendHeader("Content-Disposition", "attachment;filename=" + pid + ".jpg");
                Response.ContentType = "image/JPEG";
                Response.OutputStream.Write(xpdata, 0, xpdata.Length); //写出文件数据
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal, and turns null
        /// into an empty string; for example a'b becomes a''b.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Opens XFDB, records an approval if needed, then tries up to three photo sources in turn.
        /// A source whose query throws counts as empty, and the first column of the first row found
        /// is returned as the photo bytes.
        /// </summary>
        public static byte[] getpic(string pid)
        {
            byte[] xpdata = null;
            string tablename = "u_xp";
            string sql = "";

            OracleDB db = null;
            DataTable dt = new DataTable();
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                //审核记录
                sql = "select * from e_xp_oprecord where picture_id='"+SqlText(pid)+"' and status='1' and (app_type='0' or app_type='1' and app_time>sysdate-1)";
                // AND binds tighter than OR, so a row matches when app_type is '0', or when
                // app_type is '1' and app_time falls within the last day. A new record is inserted
                // only when no such status '1' row exists.
                if (db.RunSqlGetDataTable(sql).Rows.Count <= 0)
                {
                    // yyid is the date as yymmdd followed by the sequence value zero-padded to
                    // eight digits. For example, sequence 42 gives 100000042, and characters two
                    // to nine of that are 00000042.
                    sql = "insert into E_XP_OPRECORD(yyid,PICTURE_ID,APP_TYPE,status) values(to_char(sysdate,'yymmdd')||"
                        + "substr((SEQ_YYID.Nextval+100000000),2,8), '" + SqlText(pid) + "','1','1')";
                    try
                    {
                        // A failing insert is swallowed so that the photo lookup still proceeds.
                        db.RunSql(sql);
                    }
                    catch { }
                }
                sql = "select xp from u_xp where picture_id='" + SqlText(pid) + "'";
                dt = db.RunSqlGetDataTable(sql);
                // No row in u_xp, so the e_xp_storage table on the same connection is tried next.
                if (dt.Rows.Count <= 0)
                {
                    sql = "select xp from e_xp_storage where picture_id='" + SqlText(pid) + "'";
                    try
                    {
                        dt = db.RunSqlGetDataTable(sql);
                    }
                    catch { }
                }
                // Still empty, so the XFDB connection is disposed and replaced by XFBUDB; the
                // finally block then disposes only the connection held last.
                if (dt.Rows.Count <= 0)
                {
                    db.Dispose();
                    db = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);

                    // The table name is u_xp, an underscore, and the suffix that GetPictureMonth
                    // derives from the id.
                    sql = "select xp from " + tablename + "_" + PrivateFun.GetPictureMonth(pid) + " where picture_id='" + SqlText(pid) + "'";
                    try
                    {
                        dt = db.RunSqlGetDataTable(sql);
                    }
                    catch { }
                }
                if (dt.Rows.Count > 0)
                {
                    // Only the first row's first column is used as the image bytes.
                    xpdata = (byte[])dt.Rows[0][0];
                }
            }
            finally
            {
                if (db != null) db.Dispose();
                dt.Dispose();
            }
            return xpdata;
        }
    }
}
