/*
 * Lists the photos in the signed-in user's certificate gallery and exposes them as one HTML
 * string, pic_list. The user id comes from the basepage field uid. Each row becomes an empty div
 * that carries the picture id, creation time and certificate type name. Each div also carries a
 * pcode made with the same salted MD5 that huizhi checks, so links built from these attributes
 * pass that page's verification. comPath is read from the InterFaceWebPath setting after the list
 * is built.
 */
using System;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SolaUtils;
using System.Data;
using System.Configuration;

namespace XF_Web_Concise
{
    public partial class myzjz : basepage
    {
        public String pic_list = "";
        public String comPath = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            loadInfo();
            comPath = System.Configuration.ConfigurationManager.AppSettings["InterFaceWebPath"];
        }
        // 绑定证件
        private void loadInfo()
        {
            string sql = "";
            OracleDB db = null;
            DataTable dt = null;
            try
            {
                // Single quotes in uid are doubled before being placed in the SQL literal. Gallery
                // rows are joined to their certificate type name through CERTIFICATE_CODE = dm,
                // and the newest rows come first.
                sql = "select a.create_time ,a.picture_id,c.mc from TORLATEC_CERTIFICATE_PHOTO_GALLERY a,u_cert_type c  where a.CERTIFICATE_CODE=c.dm and user_id='" + uid.Replace("'", "''") + "' order by create_time desc";    
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                dt = db.RunSqlGetDataTable(sql);
                String time = "";
                String pid = "";
                String zjlx = "";
                String pcode = "";
                if (dt.Rows.Count > 0)
                {
                    #region 遍历加载信息
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        //产生时间
                        time = dt.Rows[i]["create_time"].ToString();
                        //图像号
                        pid = dt.Rows[i]["picture_id"].ToString();
                        //证件类型
                        zjlx = dt.Rows[i]["mc"].ToString();
                        // This must match huizhi's expected-code formula exactly, or receipt links
                        // from this list will be rejected.
                        pcode = StringUtils.MD5Encode(pid + "PHOTO_RECEIPT_SALT_PLACEHOLDER");
                        // Field values are inserted into the attributes without escaping, and the
                        // divs are appended in query order.
                        pic_list += "<div pid='" + pid + "' time='" + time + "' zjlx='" + zjlx + "' code='" + pcode + "'></div>";
                    }
                    #endregion
                }
            }
            catch
            {

            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }
        }         
    }
}
