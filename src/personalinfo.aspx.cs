/*
 * Shows the signed-in user's profile. After basepage's load runs, it requires Session["uid"],
 * reads one e_user row and copies its columns into public fields that the markup renders. A
 * missing session, an empty result or any exception sends the browser to myorder.aspx.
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

namespace XF_Web_Concise
{
    public partial class personalinfo : basepage
    {
        /// <summary>
        /// These public fields are read by the page markup. Their initial values show only if
        /// loading stops before they are overwritten.
        /// </summary>
        public string un = "";
        public string realname = "";
        public string sex = "girl";
        public string birthday = "";
        public string province = "广东省";
        public string city = "广州市";
        public string address = "";
        public string phone = "";
        public string email = "";
        public double fee = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Response.Redirect(string) ends the request by throwing, so LoadUserInfo is never
            // reached without a uid.
            if (Session["uid"] == null)
            {
                //用户不存在
                Response.Redirect("~/myorder.aspx");
            }

            LoadUserInfo();
        }

        private void LoadUserInfo()
        {
            OracleDB db = null;
            DataTable dt = null;
            string strSQL = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                // Each column gets an alias that the reads below use by name. The sex value is
                // normalised: '0' or null become '2', and any other value such as '1' passes
                // through.
                strSQL = "select user_name as 用户名,xm as 姓名,(case when xb='0' then '2' when xb is null then '2' else xb end) as 性别,to_char(birthday,'yyyy-mm-dd') as 生日,province as 省,city as 市,address as 地区,email as 邮箱号,phone as 手机号,fee as 余额 from e_user where user_id='" + Session["uid"].ToString() + "'";
                dt = db.RunSqlGetDataTable(strSQL);
                if (dt.Rows.Count <= 0)
                {
                    Response.Redirect("~/myorder.aspx");
                    Response.End();
                    return;
                }

                un = dt.Rows[0]["用户名"].ToString();
                realname = dt.Rows[0]["姓名"].ToString();
                sex = dt.Rows[0]["性别"].ToString();
                birthday = dt.Rows[0]["生日"].ToString();
                province = dt.Rows[0]["省"].ToString();
                city = dt.Rows[0]["市"].ToString();
                address = dt.Rows[0]["地区"].ToString();
                email = dt.Rows[0]["邮箱号"].ToString();
                phone = dt.Rows[0]["手机号"].ToString();
                fee = Convert.ToDouble(dt.Rows[0]["余额"]);
            }
            catch
            {
                // Any failure in the query or in reading a column sends the user to myorder.aspx
                // instead of rendering partial data.
                Response.Redirect("~/myorder.aspx");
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
