/*
 * Settles a payment from the user's wallet balance and reports the outcome through public fields
 * that the page markup reads. Page_Load splits ddh on '#' into a payment number and an order
 * number, then checks through OrderInfoCheck that the order exists. It reads the payment's
 * e_pay_order row: status 1 only reports the amount. Otherwise it matches the payment's user to
 * the session user, compares the amount with e_user.fee, and calls PrivateFun.payResult, deducting
 * the balance only when that call reports success.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SolaUtils;

namespace XF_Web_Concise
{
    /// <summary>
    /// 支付检查/返回页
    /// </summary>
    public partial class pay_result_ewallet : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        /// <summary>
        /// jg stays "cg" unless a path sets "sb", so the already-paid path also reports success.
        /// </summary>
        public string jg = "cg";
        public string fee = "0";
        public string msg = "";
        public string orderno = "";
        public string payno = "";
        public string user_fee = "0";
        protected void Page_Load(object sender, EventArgs e)
        {
            OracleDB db = null;
            string sql = "";
            DataTable dt = null;
            try
            {
                string ddh = Request["ddh"];
                // A missing ddh or one without '#' throws here; the catch below turns the error
                // into jg "sb" with the exception text.
                payno = ddh.Split('#')[0];
                orderno = ddh.Split('#')[1];
                if (!OrderInfoCheck(orderno))
                {
                    jg = "sb";
                    msg = "系统发生错误,请稍候再操作或尝试重新递交相片";
                    return;
                }
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select orderno,status,amount from e_pay_order where orderno='" + payno.Replace("'", "''") + "'";
                dt = db.RunSqlGetDataTable(sql);
                if (dt.Rows.Count <= 0) //这个支付订单的订单不存在
                { 
                    jg = "sb";
                    msg = "订单号不存在";
                    return;
                }
                else if (dt.Rows[0][1].ToString() == "1")//支付完成
                {
                    fee = dt.Rows[0][2].ToString();
                    return;
                }
                else
                {
                    
                    sql = "select amount,user_id from e_pay_order where orderno='" + payno.Replace("'", "''") + "'";
                    dt = db.RunSqlGetDataTable(sql);
                    fee = dt.Rows[0][0].ToString();
                    string user_id = dt.Rows[0][1].ToString();
                    string session_uid = Session["uid"] != null ? Session["uid"].ToString() : "";
                    // A payment row with no user takes the session user, so the ownership test
                    // that follows passes for whoever is logged in.
                    if (user_id == "") //优惠卷订单不记录用户，现在改为记录
                    {
                        user_id = session_uid;
                    }
                    if (user_id != session_uid) //只能用自己的余额支付自己的订单
                    {
                        jg = "sb";
                        msg = "订单号不存在";
                        return;
                    }
                    // If both ids are empty, user_fee stays "0", so any positive amount fails as
                    // insufficient balance.
                    if (user_id != "")
                    {
                        sql = "select fee from e_user where user_id='" + user_id + "'";
                        user_fee = db.RunSqlGetDataTable(sql).Rows[0][0].ToString();
                    }
                    if (Convert.ToDouble(fee) > Convert.ToDouble(user_fee))
                    {
                        jg = "sb";
                        msg = "余额不足";
                    }
                    else
                    {
                        
                        string pay_res = PrivateFun.payResult(payno,fee, "00", "", user_id);
                        // The first character '1' means success; otherwise msg is the text from
                        // the third character onward.
                        if (pay_res[0] == '1')
                        {
                            // The balance is reduced in a separate statement after payResult
                            // returns, with the amount string put straight into the SQL.
                            sql = "update e_user set fee=fee-" + fee + "  where user_id='" + user_id + "'";
                            db.RunSql(sql);
                        }
                        else
                        {
                            jg = "sb";
                            msg = pay_res.Substring(2);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                jg = "sb";
                msg = ex.Message;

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
        /// Uses its own connection and returns false both when x_ddxq has no row for the order and
        /// when the query fails.
        /// </summary>
        private bool OrderInfoCheck(string orderno)
        {
            OracleDB db=null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select 1 from x_ddxq where order_number='" + orderno.Replace("'", "''") + "'";
                DataTable dt = db.RunSqlGetDataTable(sql);
                if (dt.Rows.Count <= 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (db!=null)
                {
                    db.Dispose();
                }
                
            }
        }
    }
}
