/*
 * Shows the logged-in user's account label and wallet balance on the recharge page. It redirects
 * to myorder.aspx when there is no session user, no e_user row, or any error.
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
using SolaUtils;

namespace XF_Web_Concise
{
    public partial class recharge : basepage
    {
        public string account = "";
        public double balance = 0.0;
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            if (Session["uid"] == null)
            {//未登录
                Response.Redirect("~/myorder.aspx");
            }
            OracleDB db = null;
            DataTable dt = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString); 
                // The Chinese column aliases are the keys read below; the uid is concatenated
                // without quotes.
                sql = "select user_name as 用户名,email as 邮箱号,phone as 手机号,fee as 余额 from e_user where user_id=" + Session["uid"].ToString();
                dt = db.RunSqlGetDataTable(sql);
                if (dt.Rows.Count > 0)
                {
                    // The label falls back from user name to phone to email, then to a generic
                    // text when all three are empty.
                    if (!string.IsNullOrEmpty(dt.Rows[0]["用户名"].ToString()))
                        account = dt.Rows[0]["用户名"].ToString();
                    else if (!string.IsNullOrEmpty(dt.Rows[0]["手机号"].ToString()))
                        account = dt.Rows[0]["手机号"].ToString();
                    else if (!string.IsNullOrEmpty(dt.Rows[0]["邮箱号"].ToString()))
                        account = dt.Rows[0]["邮箱号"].ToString();
                    else
                        account = "用户";
                    balance = Convert.ToDouble(dt.Rows[0]["余额"]);
                }
                else
                {
                    Response.Redirect("~/myorder.aspx");
                    Response.End();
                }
            }
            catch
            {
                Response.Redirect("~/myorder.aspx");
                return;
            }
            finally
            {
                if (dt != null)
                    dt.Dispose();
                if (db != null)
                    db.Dispose();
            }
        }
    }
}
