/*
 * Builds the details view for one order, whose number is taken from the orderno request value.
 * Page_Load first hides the courier controls. ParamsCheck redirects to myorder.aspx when no order
 * number is given. LoadData then queries x_kddd and fills the public string fields the markup
 * reads: progress-step HTML, point and arrow style names, which delivery box is visible, remarks,
 * courier details and a joined receiver summary. For orders past payment, the payment time is
 * looked up in e_pay_order.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace XF_Web_Concise
{
    public partial class orderdetails : basepage
    {
        public string order_no = "", email = "", receiveHTML = "";
        /// <summary>
        /// These are CSS display values for the physical and electronic delivery boxes; after a
        /// successful load exactly one of them is block.
        /// </summary>
        public string re_box_visible = "block", e_box_visible = "none";
        public string loading_str = PrivateFun.str_loading;
        public string pointStyle = "", arrowStyle = "", submitStr = "", payStr = "", downStr = "";
        public string remarks = "", exp_num = "", exp_company = "";
        /// <summary>
        /// Both controls are hidden on every load and shown only when the order has a courier
        /// company or a tracking number.
        /// </summary>
        protected HtmlGenericControl exp_cID, exp_nID;

        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            exp_cID.Visible = false;
            exp_nID.Visible = false;

            // The redirect in ParamsCheck ends the request, so LoadData, which reads orderno
            // without a null check, is not reached without an order number.
            ParamsCheck();
            LoadData();
        }

        private void ParamsCheck()
        {
            if (Request["orderno"] == null)
            {
                Response.Redirect("myorder.aspx");
                Response.End();
                return;
            }
        }

        private void LoadData()
        {
            SolaUtils.OracleDB db = null;
            DataTable data_tbl = null;
            string sql = "";
            try
            {
                db = new SolaUtils.OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                order_no = Request["orderno"];
                string safeOrderNo = order_no.Replace("'", "''");

                // 获取该订单信息
                sql = "select receiver as 收件人,phone as 手机,to_area as 地区,to_address as 地址," +
                    "email as 邮件,ismail as 是否邮寄,to_char(order_time,'yyyy-mm-dd hh24:mi:ss') as 下单时间,order_status as 订单状态," +
                    "pay_number as 支付单号,remarks as 说明,express_number as 快递单号,express_company as 快递公司,pay_type as 支付类型,user_id from x_kddd " +
                    "where order_number='" + safeOrderNo + "'";
                // A logged-in user's query also filters on user_id, so only that user's orders
                // match. This variant does not select the user_id column.
                if (Session["uid"] != null)
                {
                    sql = "select receiver as 收件人,phone as 手机,to_area as 地区,to_address as 地址," +
                        "email as 邮件,ismail as 是否邮寄,to_char(order_time,'yyyy-mm-dd hh24:mi:ss') as 下单时间,order_status as 订单状态," +
                        "pay_number as 支付单号,remarks as 说明,express_number as 快递单号,express_company as 快递公司,pay_type as 支付类型 from x_kddd " +
                        "where user_id="+Session["uid"].ToString()+" and order_number='" + safeOrderNo + "'";
                }

                data_tbl = db.RunSqlGetDataTable(sql);
                // Because && binds tighter than ||, this reads as no rows OR (no session AND the
                // order has a user_id), so anonymous visitors can only see orders placed without a
                // user id. The user_id column is read only when there is no session uid, which is
                // exactly the query variant that selects it.
                if (data_tbl.Rows.Count <= 0 || Session["uid"] == null && data_tbl.Rows[0]["user_id"].ToString() != "")//未登录只能查看未登录时下的订单
                {
                    Response.Write("<script type='text/javascript'>alert('没有该订单信息');window.location='myorder.aspx';</script>");
                    // Response.End throws ThreadAbortException, and the dedicated catch below
                    // rethrows it, so the generic handler does not add a second alert.
                    Response.End();
                    return;
                }
                remarks = data_tbl.Rows[0]["说明"].ToString();
                exp_company = data_tbl.Rows[0]["快递公司"].ToString();
                exp_num = data_tbl.Rows[0]["快递单号"].ToString();
                if (!string.IsNullOrEmpty(exp_company))
                {
                    exp_cID.Visible = true;
                }

                if (!string.IsNullOrEmpty(exp_num))
                {
                    exp_nID.Visible = true;
                }
                // The order time is formatted as yyyy-mm-dd hh24:mi:ss in SQL, so Substring(0, 10)
                // is the date and Substring(11, 8) is the time, skipping the space at index 10.
                submitStr = "<p class='green_w'>提交订单</p><p class='gray_w'>" + data_tbl.Rows[0]["下单时间"].ToString().Substring(0, 10)
                    + "</p><p class='gray_w'>" + data_tbl.Rows[0]["下单时间"].ToString().Substring(11, 8) + "</p>";

                string orderstatus = data_tbl.Rows[0]["订单状态"].ToString();
                // Statuses 0, 2 and 9 count as awaiting payment: the pay and finish steps are
                // drawn gray with blank times.
                if (orderstatus == "0" || orderstatus == "2" || orderstatus == "9")//待支付
                {
                    pointStyle = "waitpoint";
                    arrowStyle = "waitarrow";
                    payStr = "<p class='b_gray_w'>确认付款</p><p class='gray_w'>&nbsp;</p><p class='gray_w'>&nbsp;</p>";
                    downStr = "<p class='b_gray_w'>完成</p><p class='gray_w'></p>&nbsp;<p class='gray_w'>&nbsp;</p>";
                }
                else
                {
                    // 查看支付单号对应的支付状态和支付时间
                    sql = "select to_char(ordertimeaccept,'yyyy-mm-dd hh24:mi:ss') as 支付时间 from e_pay_order where orderno='" + data_tbl.Rows[0]["支付单号"].ToString() + "'";
                    // The order's pay_number is matched against e_pay_order.orderno to get the
                    // time the payment was accepted.
                    DataTable paytime_tbl = db.RunSqlGetDataTable(sql);

                    // 设置时间显示
                    string submittime = data_tbl.Rows[0]["下单时间"].ToString().Substring(0, 10);
                    string submittimesec = data_tbl.Rows[0]["下单时间"].ToString().Substring(11, 8);
                    // The payment time replaces the submission time only when a non-empty one
                    // exists and the pay type is not 2. Otherwise both later steps show the
                    // submission time.
                    if (paytime_tbl.Rows.Count > 0 && paytime_tbl.Rows[0]["支付时间"].ToString() != "" && data_tbl.Rows[0]["支付类型"].ToString() != "2")
                    {
                        submittime = paytime_tbl.Rows[0]["支付时间"].ToString().Substring(0, 10);
                        submittimesec = paytime_tbl.Rows[0]["支付时间"].ToString().Substring(11, 8);
                    }

                    // Any other status marks both the payment step and the finish step as done,
                    // with the same time on each.
                    pointStyle = "actpoint";
                    arrowStyle = "actarrow";
                    payStr = "<p class='green_w'>确认付款</p><p class='gray_w'>" + submittime + "</p><p class='gray_w'>" + submittimesec + "</p>";
                    downStr = "<p class='green_w'>完成</p><p class='gray_w'>" + submittime + "</p><p class='gray_w'>" + submittimesec + "</p>";

                    if (paytime_tbl != null)
                    {
                        paytime_tbl.Dispose();
                    }
                }

                email = data_tbl.Rows[0]["邮件"].ToString();
                string ismail = Convert.ToString(data_tbl.Rows[0]["是否邮寄"]);
                // An empty or y value for ismail shows the postal receiver box; any other value
                // shows the email box instead.
                if (ismail == "" || ismail == "y")//实物
                {
                    re_box_visible = "block";
                    e_box_visible = "none";
                }
                else//电子产品
                {
                    re_box_visible = "none";
                    e_box_visible = "block";
                }

                //设置收件人信息
                ArrayList list = new ArrayList();
                // The first five selected columns are receiver, phone, area, address and email.
                // Empty ones are skipped and the rest are joined with a full-width comma.
                for (int i = 0; i < 5; i++)
                {
                    if (data_tbl.Rows[0][i].ToString() != "")
                    {
                        list.Add(data_tbl.Rows[0][i].ToString());
                    }
                }
                receiveHTML = string.Join("，", (string[])list.ToArray(typeof(string)));
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Rethrowing lets Response.End abort the request rather than having it reported as
                // an error.
                throw;//Response.End
            }
            catch (Exception x)
            {
                Response.Write("<script type='text/javascript'>alert('" + x.Message + "');window.location='myorder.aspx';</script>");
            }
            finally
            {
                // This cleanup also runs when Response.End aborts the thread.
                if (data_tbl != null)
                {
                    data_tbl.Dispose();
                }

                if (db != null)
                {
                    db.Dispose();
                }
            }
        }
    }
}
