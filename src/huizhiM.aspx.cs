/*
 * Checks a picture number against its check code, refuses pictures older than their validity
 * period, then loads three fields for the page: the certificate type name (mc), czdz and the check
 * time as text. The lookup tries the XFDB database first, then a per-month table in XFBUDB. The
 * two receipt subclasses call this Page_Load first and read pid afterwards.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using SolaUtils;
using Bzztc.PictureIdFunc;

namespace XF_Web_Concise
{
    public class huizhiM : System.Web.UI.Page
    {
        public string pid = "";
        public string zjlx = "";
        public string czdz = "";
        public string scsj = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing pid or pcode writes an alert script and ends the response.
            if (Request.QueryString["pid"] == null || Request.QueryString["pid"] == "" ||
                Request.QueryString["pcode"] == null || Request.QueryString["pcode"] == "")
            {
                Response.Write("<script language='javascript'>alert('没有图像号！');window.location='#param=close';</script>");
                Response.End();
            }
            // The pid is passed through ReplaceSpecialChar and uppercased before hashing, and both
            // sides of the code comparison are uppercased, so letter case in pcode does not
            // matter.
            pid = PrivateFun.ReplaceSpecialChar(Request.QueryString["pid"]).ToUpper();
            if (StringUtils.MD5Encode(pid + "PHOTO_RECEIPT_SALT_PLACEHOLDER").ToUpper() != Request.QueryString["pcode"].ToUpper())
            {
                Response.End();
            }

            //检查是否过期
            int szrq = Convert.ToInt32(PrivateFun.GetPictureDate(pid)); //取时间
            //得到有效日期
            DateTime now = DateTime.Today;
            now = now.AddDays(-PrivateFun.GetPictureYxq(pid));
            // The cutoff is today minus the picture's validity days, written as a yyMMdd integer;
            // a picture date equal to the cutoff still passes.
            int nowdate = Convert.ToInt32(now.ToString("yyMMdd"));
            if (szrq < nowdate)
            {
                Response.Write("<script language='javascript'>alert('该相片已过期！');window.location='#param=close';</script>");
                Response.End();
            }

            loadPicInfo();
        }

        //取得图形信息
        private void loadPicInfo() {
            OracleDB db=null;
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                // Quotes in pid are doubled before it is put into the SQL text.
                string sql = "select ct.mc,ci.czdz,to_char(check_time,'yyyy-mm-dd hh24:mi:ss') as scsj from u_check_info ci,u_cert_type ct where ci.zjlx=ct.dm and ci.picture_id='" + pid.Replace("'", "''") + "'";
                DataTable dt = null;
                dt = db.RunSqlGetDataTable(sql);
                // With no row in XFDB, the first connection is disposed and replaced. The query
                // runs against u_check_info plus the suffix from GetPictureMonth. An error there
                // is swallowed and dt keeps the empty result.
                if (!(dt.Rows.Count > 0))
                {
                    db.Dispose();
                    db = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);
                    sql = "select ct.mc,ci.czdz,to_char(check_time,'yyyy-mm-dd hh24:mi:ss') as scsj from u_check_info_" + PrivateFun.GetPictureMonth(pid) + " ci,u_cert_type ct where ci.zjlx=ct.dm and ci.picture_id='" + pid.Replace("'", "''") + "'";
                    try
                    {
                        dt = db.RunSqlGetDataTable(sql);
                    }
                    catch { ;}
                }

                // If neither database has a row, Rows[0] throws, the outer catch writes the
                // message into the response, and the three fields stay empty.
                zjlx = dt.Rows[0][0].ToString();
                czdz = dt.Rows[0][1].ToString();
                scsj = dt.Rows[0][2].ToString();

                dt.Dispose();
            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
            }
            finally
            {
                // db always points at the connection opened last, so only that one is disposed
                // here.
                if (db != null) db.Dispose();
            }
        }
    }
}
