/*
 * Prepares the payment page from a '#'-separated parameter string, taken from the orderno request
 * value or from the copy kept in Session["paramsStr"]. The number of parts selects pay_type. One
 * part, "order@pid", is the second-print fee (4) and creates a new e_pay_order row. Two parts mean
 * recharge (2) and require a login. Three and four parts are modes 1 and 3, each checked against
 * an MD5 signature of the leading parts plus a fixed suffix. The loaders then fill total_fee and,
 * for a logged-in user, the wallet balance, while the visibility flags choose which panels render.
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
    public partial class payorder : basepage
    {
        public string order_no = "";
        public string pay_no = "";
        /// <summary>
        /// Never negative: LoadEwalletInfo raises a negative stored balance to 0.
        /// </summary>
        public double user_fee = 0.0;
        public string total_fee = "0";
        /// <summary>
        /// A CSS display value; it becomes "block" only when the session has a uid.
        /// </summary>
        public string ewallet_v = "none";
        public string pay_type = "";//支付方式 1:电子钱包支付 2:盈通支付 3:中银通支付 4:二印费用
        public string pageName = "";//跳转而来的页面
        public string shoppingcarSign = "";

        protected HtmlGenericControl progressID;
        protected HtmlGenericControl pay_o_info;
        protected HtmlGenericControl pay_c_info;
        protected void Page_Load(object sender, EventArgs e)
        {

            // The base page's load runs first, then the parameters are checked.
            base.Page_Load(sender, e);
            ParamsCheck();
        }
        private void ParamsCheck()
        {
            // With neither a request value nor a saved session copy there is nothing to pay, so
            // the user is sent away.
            if (Request.Params["orderno"] == null && Session["paramsStr"] == null)
            {
                Response.Redirect("~/choosecertificate.aspx");
            }
            else
            {
                if (Request.UrlReferrer != null)
                {
                    // pageName is everything after the referrer's last '/', query string included;
                    // for example ".../shop/cart.aspx?x=1" gives "cart.aspx?x=1".
                    pageName = Request.UrlReferrer.ToString().Substring(Request.UrlReferrer.ToString().LastIndexOf("/") + 1);
                }
                else
                {
                    pageName = "";
                }
                try
                {
                    string[] paramsArray = null;
                    if (Request["orderno"] != null)
                    {
                        // The raw string is saved so a later request without orderno can rebuild
                        // it; the copy is dropped at once when uid is already set.
                        Session["paramsStr"] = Request["orderno"];
                        paramsArray = Request["orderno"].Split('#');
                    }
                    else
                    {
                        paramsArray = Session["paramsStr"].ToString().Split('#');
                    }
                    if (uid != "" && uid != null)
                    {
                        Session["paramsStr"] = null;
                    }
                    if (paramsArray.Length == 1) //二印费
                    { 
                        // "A123@P9" gives order A123 and pid P9; a string with no '@' makes
                        // parts[1] throw, and the catch redirects.
                        string[] parts = paramsArray[0].Split('@');
                        progressID.Visible = false;
                        pay_c_info.Visible = false;
                        Session["twoFee"] = "yes";
                        pay_type = "4";
                        order_no = parts[0];
                        string pid = parts[1];
                        GenerateTwoFeeOrder(order_no, pid);
                        LoadEwalletInfo();
                    }
                    else if (paramsArray.Length == 2)
                    {
                        if (Session["uid"] == null)
                        {
                            Response.Write("<script type='text/javascript'>alert('您尚未登录');window.location='choosecertificate.aspx';</script>");
                            Response.End();
                        }
                        // Recharge signature: MD5 of the payment number plus the fixed suffix must
                        // equal the second part exactly, with case-sensitive comparison.
                        if (StringUtils.MD5Encode(paramsArray[0] + "WEB_SIDE_KEY") != paramsArray[1])
                        {
                            Response.Write("<script type='text/javascript'>alert('参数错误');</script>");
                            Response.End();
                        }
                        progressID.Visible = false;
                        pay_o_info.Visible = false;
                        pay_type = "2";
                        order_no = paramsArray[0];
                        // In recharge mode the single number serves as both order and payment
                        // number.
                        pay_no = paramsArray[0];
                        LoadReInfo();
                    }
                    else if (paramsArray.Length == 3)
                    {
                        // The signature covers the order number and the payment number in that
                        // order.
                        if (StringUtils.MD5Encode(paramsArray[0] + paramsArray[1] + "WEB_SIDE_KEY") != paramsArray[2])
                        {
                            Response.Redirect("~/choosecertificate.aspx");
                            Response.End();
                        }
                        pay_c_info.Visible = false;
                        pay_type = "1";
                        order_no = paramsArray[0];
                        pay_no = paramsArray[1];
                        LoadEwalletInfo(); 
                    }
                    else if (paramsArray.Length == 4)
                    {
                        // The same check as the three-part case; the fourth part is not read.
                        if (StringUtils.MD5Encode(paramsArray[0] + paramsArray[1] + "WEB_SIDE_KEY") != paramsArray[2])
                        {
                            Response.Redirect("~/choosecertificate.aspx");
                            Response.End();
                        }
                        progressID.Visible = false;
                        pay_c_info.Visible = false;
                        pay_type = "3";
                        order_no = paramsArray[0];
                        pay_no = paramsArray[1];
                        LoadEwalletInfo();
                    }
                }
                catch
                {
                    Response.Redirect("~/choosecertificate.aspx");
                }
            }
        }
        #region 计算费用，下单，及加载电子钱包余额
        /// <summary>
        /// Loads the balance only for a logged-in user, then the amount of the payment pay_no. In
        /// the second-print mode, GenerateTwoFeeOrder has just set pay_no, so the amount read here
        /// is that new row's 2. If no row exists, Rows[0] throws and the catch shows the error and
        /// points the browser to choosecertificate.aspx.
        /// </summary>
        private void LoadEwalletInfo()
        {
            string sql = "";
            if (Session["uid"] != null)
            {
                // Overwrites uid with the session value before it is placed in the query.
                uid = Session["uid"].ToString();
                ewallet_v = "block";
                sql = "select fee from e_user where user_id='" + uid + "'";
            }
            DataTable dt = new DataTable();
            OracleDB db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
            try
            {        
                if (sql != "")
                {
                    dt = db.RunSqlGetDataTable(sql);
                    if (dt.Rows.Count > 0)
                    {
                        user_fee = Convert.ToDouble(dt.Rows[0]["fee"]) < 0 ? 0 : Convert.ToDouble(dt.Rows[0]["fee"]);
                    }
                }
                sql = "select amount from e_pay_order where orderno='" + pay_no.Replace("'", "''") + "'";
                total_fee = db.RunSqlGetDataTable(sql).Rows[0]["amount"].ToString();
            }
            catch (Exception ex)
            {
                Response.Write("<script type='text/javascript'>alert('" + ex.Message + "');window.location='choosecertificate.aspx';</script>");
            }
            finally
            {
                if (dt != null)
                {
                    dt.Dispose();
                }
                if (db != null)
                {
                    db.Dispose();
                }
            }
        }
        /// <summary>
        /// 充值
        /// </summary>
        private void LoadReInfo()
        {
            // Reads only the amount of pay_no; any failure writes an alert and ends the response.
            string sql = "";
            OracleDB db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
            try
            {
                sql = "select amount from e_pay_order where orderno='" + pay_no.Replace("'", "''") + "'";
                total_fee = db.RunSqlGetDataTable(sql).Rows[0]["amount"].ToString();
            }
            catch
            {
                Response.Write("<script type='text/javascript'>alert('信息读取失败');</script>");
                Response.Clear();
                Response.End();
            }
            finally
            {
                if (db != null)
                {
                    db.Dispose();
                }
            }
        }
        /// <summary>
        /// 为二印费产生订单并生成订单记录，二印费处理成独立订单的一种形式。
        /// </summary>
        /// <param name="ddh"></param>
        /// <param name="pid"></param>
        private void GenerateTwoFeeOrder(string ddh, string pid)
        {
            // Builds a new payment number: "14", then yymmdd, then the last 8 digits of the
            // sequence value plus 100000000. For example, nextval 42 gives 100000042, and substr
            // from position 2 gives "00000042".
            string sql = "select '14'||to_char(sysdate,'yymmdd')||substr((edz_order_id.nextval+100000000),2,8) as id,to_char(sysdate,'yyyymmdd')||to_char(sysdate,'hh24miss') as dat from dual";
            string uid = Session["uid"] != null ? Session["uid"].ToString() : "";
            OracleDB db = null;
            DataTable dt = null;
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);    
                dt = db.RunSqlGetDataTable(sql);
                if (dt.Rows.Count > 0)
                {
                    pay_no = dt.Rows[0]["id"].ToString();
                }
                else
                {
                    throw new Exception();
                }
                // Any existing row with the same number is deleted first so the insert below
                // cannot collide with it.
                sql = "delete from e_pay_order where orderno='" + pay_no + "'";
                db.RunSql(sql);
                // The fee row has a fixed amount of 2 and order_type 't', records the original
                // order in yyid, and stores the session uid or an empty string.
                sql = "insert into e_pay_order (amount,orderno,ordertime,yyid,user_id,order_type,pid) values(2,'" + pay_no + "',sysdate,'" + ddh.Replace("'", "''") + "','" + uid + "','t','" + pid.Replace("'", "''") + "')";
                db.RunSql(sql);
            }
            catch
            {
                // On failure a close-window script is written, but execution returns to
                // ParamsCheck, which still calls LoadEwalletInfo.
                Response.Write("<script>alert('系统出错');window.opener=null;window.close();</script>");
            }
            finally
            {
                if (dt != null)
                {
                    dt.Dispose();
                }
                if (db != null)
                {
                    db.Dispose();
                }
            }
        }
    }
}
#endregion
