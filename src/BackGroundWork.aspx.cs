/*
 * Acts as a single text endpoint. Page_Load reads the "type" parameter, runs one private handler
 * and writes that handler's answer from the shared result field as "code:message" before ending
 * the response. The handlers cover email registration, order creation and payment preparation,
 * order lists and details, photo lookups, addresses, profile and password changes, surveys and
 * cookie bookkeeping. Most of them open OracleDB connections from the XFDB or XFBUDB connection
 * strings and dispose them in finally. Photo lookups try the current check tables on XFDB first
 * and then fall back to per-month tables on XFBUDB. Order-list HTML comes from GetOrderListHTML,
 * which pages the rows and calls OrderListHTML per row through a delegate; the two share the
 * row-span fields so that order-level cells merge across photo rows and page breaks.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using XF_Web_Concise.SendEmailWS;
using XF_Web_Concise.InterfaceWS;
using System.Collections.Generic;
using System.Web;
using SolaUtils;
using Bzztc.PictureIdFunc;

namespace XF_Web_Concise
{
    public partial class BackGroundWork : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the answer of the current request as "code:message". Page_Load seeds it with an
        /// unknown-error value, each handler overwrites it, and Page_Load writes whatever it holds
        /// at the end. The leading code is mostly 0 for failure and 1 for success, with
        /// handler-specific codes such as 2, 3, 4, 5 and v.
        /// </summary>
        private string result="";//返回信息
        /// <summary>
        /// Set by Page_Load from Session["uid"] only when that value is present and non-empty, so
        /// it stays "" for anonymous callers. Handlers compare it with the stored user_id to limit
        /// orders to their owner, and Recharge refuses work while it is empty.
        /// </summary>
        private string userID = "";//用户ID

        #region 表格代理

        /// <summary>
        /// rowSpanAll is the rowspan written on the merged order cells for the current order on the
        /// current page, and rowSpan counts that order's rows still to be emitted. OrderListHTML
        /// writes merged cells only while the two are equal, which is on the order's first row on a
        /// page, and it decrements rowSpan after every row.
        /// </summary>
        private int rowSpanAll = 0;
        private int rowSpan = 0;
        /// <summary>
        /// leftRow is the number of rows still free on the current page; GetOrderListHTML resets it
        /// to the page size. leftRowSpan carries the part of an order that did not fit, so the next
        /// page starts with a fresh merged block. Example with 8 rows per page: an order of 7
        /// photos that starts when leftRow is 5 gets rowspan 5 here and leftRowSpan 2, and that 2
        /// becomes the rowspan on page two.
        /// </summary>
        private int leftRowSpan = 0;
        private int leftRow = 0;
        /// <summary>
        /// Row renderer signature used by GetOrderListHTML: it takes one data row and returns only
        /// the inner cells, and the caller adds the tr wrapper and the striping class.
        /// </summary>
        public delegate string dlgGetRowHTML(DataRow dr);

        #endregion
        //私有方法区
        #region"私有方法区"

        //SQL字符串转义
        private static string SqlEscape(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal; for
            // example it's becomes it''s. Null comes back as null, which C# string concatenation
            // then turns into an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        //邮箱注册
        private void EmailRegist(string email,string uid)
        {

            // Registers or binds an email address. With no uid it looks the address up and either
            // reports it as existing (result 3) or creates a user with a random password, mails it
            // and logs the new user in (result 2, "uid#password"). With a uid it fills that user's
            // email only when the address is unused and the stored one is blank or malformed
            // (result 1). A database error gives result 0 with the exception message.
            OracleDB db = null;
            DataTable dt = null;
            string sql = "";
            string pwd = "";
            // The trimmed address goes through StringUtils.ReplaceSpecialChar before any query, so
            // the lookup, the insert and the mail all use the same cleaned value. A missing email
            // parameter makes Trim throw before the try, and Page_Load turns that into a 0 answer.
            email = StringUtils.ReplaceSpecialChar(email.Trim());
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select user_id from e_user where email='" + email + "'";//检测数据是否已存在
                dt = db.RunSqlGetDataTable(sql);
                // Both branches reuse this lookup. In the registration branch a hit means the
                // address is already registered; in the binding branch a hit means an account
                // already holds it, and nothing is updated.
                if (string.IsNullOrEmpty(uid))
                {
                    if (dt.Rows.Count > 0)
                    {//邮箱已存在
                        // Only the local uid changes here and the session is not touched, so a
                        // caller that gets result 3 is not logged in by this call.
                        uid = dt.Rows[0]["user_id"].ToString();
                        result = "3:检测成功";
                    }
                    else
                    {
                        // The new id comes from the sequence in a query of its own, before the
                        // insert, so the same id can be written into the row, stored in the
                        // session and returned to the client.
                        sql = "select seq_espace_uid.nextval from dual";
                        uid = db.RunSqlGetDataTable(sql).Rows[0][0].ToString();
                        // The plain password is kept only to mail it and echo it in the result.
                        // The row stores StringUtils.MD5Encode of it, which is the value
                        // ChangePassword later compares against.
                        pwd = PrivateFun.GetRandomNumberString(6);
                        // reg_sign, status and login_sign are written as the fixed value '1'.
                        // reg_ip comes from getIP, which yields an empty string when the address
                        // cannot be read.
                        sql = "insert into e_user(user_id,user_pwd,reg_ip,reg_sign,status,email,login_sign) values ('" + uid + "','" + StringUtils.MD5Encode(pwd) + "','" + getIP() + "','1','1','" + email + "','1')";
                        db.RunSql(sql);

                        SendEmailWS.sendemail_ws es = new sendemail_ws();
                        es.Url = ConfigurationManager.AppSettings["EmailUrl"].ToString();
                        string content = FormatActivityString(email, pwd);
                        // Mail failures are swallowed so that registration still completes. The
                        // web service answer assigned here is overwritten a few lines below, so
                        // the client never sees it.
                        try
                        {
                            result = es.SentMail("用户注册", content, email, "MAIL_SERVICE_KEY");                                 
                        }
                        catch { }
                        // Storing uid and uname in the session logs the new user in; Page_Load
                        // copies Session["uid"] into userID on the next request.
                        Session["uid"] = uid;
                        Session["uname"] = email;
                        result = "2:" + uid + "#" + pwd;//生成邮箱用户      
                    }
                }
                else
                {
                    // Binding only happens when no account already uses this email, so one address
                    // is never attached to two users through this path.
                    if (dt.Rows.Count <= 0)
                    {
                        sql = "select email from e_user where user_id='" + SqlEscape(uid) + "'";//检测数据是否存在
                        // Any failure inside is ignored, including the case where the given uid
                        // has no row (Rows[0] then throws). The method still reports result 1.
                        try
                        {
                            dt = db.RunSqlGetDataTable(sql);
                            string oldEmail = Convert.ToString(dt.Rows[0]["email"]);
                            string pattern = @"^[0-9\-._a-zA-Z]{1,}@[0-9\-._a-zA-Z]{1,}\.[0-9\-._a-zA-Z]{1,}$";
                            Regex re = new Regex(pattern);
                            if (oldEmail == "" || !re.IsMatch(oldEmail))
                            {
                                sql = "update e_user set email='" + SqlEscape(email) + "' where user_id='" + SqlEscape(uid) + "'";
                                db.RunSql(sql);
                            }
                        }
                        catch { }
                    }
                    result = "1:检测成功";
                }
            }
            catch (Exception ee)
            {
                result = "0:" + ee.Message;
            }
            finally
            {
                if (dt != null) dt.Dispose();
                if (db != null) db.Dispose();
            }

        }

        //拼格式化邮箱注册邮件
        private string FormatActivityString(string email, string pwd)
        {
            // Builds the HTML body of the registration mail. It embeds the address and the plain
            // generated password so the user can sign in with them.
            return "<p>尊敬的用户，感谢使用幸福相馆。您可以通过邮箱：" + email + "，密码：" + pwd + "  登录幸福相馆，体验更多证件照处理服务，管理自己的证照库。（登录后可进入个人信息修改密码）</p>";
        }

        //获取用户IP
        private string getIP()
        {
            // Falls back to an empty string if the request cannot be read, so the caller can
            // concatenate the result without a null check.
            string userip = "";
            try
            {
                userip = this.Context.Request.UserHostAddress;
            }
            catch { }
            return userip;
        }

        //-------------------------------------------------------
        //此段为添加订单列表码

        //将订单加入定单列表
        private void AddToOrderList(string pid)
        {
            // Creates a one-photo order for the logged-in user inside a transaction: a header row
            // in x_kddd and a detail row in x_ddxq that share a generated order number. The two
            // inserts commit together or are rolled back together, and the answer is 1 or 0.
            OracleDB db = null;
            DataTable dt = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                db.BeginTransaction();//开始事务
                // The order number is 'DG', then the eight-digit date, then eight digits of the
                // sequence. Adding 100000000 and taking eight characters from position 2 zero-pads
                // the value, so sequence 42 gives 100000042 and then 00000042.
                sql = "select 'DG'||to_char(sysdate,'yyyymmdd')||substr((seq_espace_ddid.Nextval+100000000),2,8) from dual";
                string orderNo = db.RunSqlGetDataTable(sql).Rows[0][0].ToString();//生成订单号

                // The header is written with total and actual money 0, discount 100, order_status
                // '1' (labelled as paid by the list queries), soft_type 'EXT' and mailfee -1.
                // userID is placed unquoted, so an anonymous caller's empty id makes the statement
                // fail, and the catch rolls back.
                sql = "insert into x_kddd(order_number,order_type,user_id,total_money,vip_discount,actual_money,pay_type,order_status,soft_type,mailfee) values('" + orderNo + "','02'," + userID + ",0,100,0,1,1,'EXT',-1)";
                db.RunSql(sql);//插入订单表
                // The detail row uses quantity 0, unit price 5, discount 100 and sertype '01'. The
                // service-type CASE in the queries below labels that combination as processing
                // only, without printing.
                sql = "insert into x_ddxq(order_number,picture_id,quantity,unit_price,discount,sertype) values('" + orderNo + "','" + SqlEscape(pid) + "',0,5,100,'01')";//插入详情表
                db.RunSql(sql);

                db.Commit();//结束事务
                result = "1:成功";
            }
            catch
            {
                result = "0:添加失败";
                db.RollBack();//失败则回滚
            }
            finally
            {
                if (dt != null) dt.Dispose();
                if (db != null) db.Dispose();
            }
        }

        //支付确认
        private void FKQR(string orderno, string optype)
        {
            // Reports whether a payment or an order is settled. optype "4" looks for a row with
            // status '1' in e_pay_order; any other optype looks for an order with order_status '1'
            // in x_kddd. A hit answers "1:orderno#hash"; otherwise the answer is "2:" for unpaid.
            OracleDB db = null;
            DataTable dt = null;
            string sql = ""; 
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                if (optype == "4")
                {
                    sql = "select 1 from e_pay_order where status='1' and orderno='" + SqlEscape(orderno) + "'";
                }
                else
                {
                    sql = " select * from x_kddd t where order_status='1' and order_number='" + SqlEscape(orderno) + "'";
                }
                dt = db.RunSqlGetDataTable(sql);

                if (dt.Rows.Count > 0)
                {
                    // The appended hash is StringUtils.MD5Encode over the order number joined with
                    // a fixed key string.
                    result = "1:" + orderno + "#" + StringUtils.MD5Encode(orderno + "VERIFY_CODE_KEY");
                }
                else
                {
                    result = "2:未付款";
                }
            }
            catch (Exception ex)
            {
                // Errors are rethrown here rather than turned into result 0. Page_Load's catch
                // then writes "0:" plus the exception message.
                throw ex;
            }
            finally
            {
                if (dt != null) dt.Dispose();
                if (db != null) db.Dispose();
            }
        }

        //充值
        private void Recharge(string preOrderID, string fee)
        {
            // Creates a pending top-up payment record for the logged-in user and answers
            // "1:orderNo#hash". Page_Load passes preOrderID "15", so top-up numbers begin with 15,
            // while OrderListPay numbers begin with 14.
            string orderNo = "";
            if (userID == "")
            {
                result = "0:您尚未登录";
                return;
            }
            try
            {
                // A fee that does not parse as a number, or that is zero or negative, lands in the
                // catch below and gets the invalid-amount answer. The text of the exception thrown
                // here is never shown.
                double amount = Convert.ToDouble(fee);
                if (amount <= 0)
                    throw new Exception("aaa");
            }
            catch
            {
                result = "0:充值金额不正确";
                return;
            }
            OracleDB db = null;
            string sql = "";
            DataTable dt = new DataTable();
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);

                // The number is the prefix, then the yymmdd date, then eight zero-padded digits of
                // EDZ_ORDER_ID; prefix 15 with sequence 7 gives 15, the date, then 00000007. The
                // dat column is selected but not read.
                sql = @"Select '" + preOrderID + "'||to_char(sysdate,'yymmdd')||substr((EDZ_ORDER_ID.Nextval+100000000),2,8) As Id,to_char(sysdate,'yyyymmdd')||to_char(sysdate,'hh24miss') As dat From dual";
                dt = db.RunSqlGetDataTable(sql);
                if (dt.Rows.Count > 0)
                {
                    orderNo = dt.Rows[0]["id"].ToString();//订单号
                }
                else
                {
                    result = "0:生成订单出错";
                    return;
                }
                // Clears any row already holding this number, so the insert below starts with no
                // row for it.
                sql = "delete from e_pay_order where orderno='" + orderNo + "'";
                db.RunSql(sql);

                // The row gets order_type 'C'. GetFunDetail labels that type as an account top-up
                // and shows it without a minus sign. The amount is the caller's fee text, already
                // checked to be a positive number.
                sql = "insert into e_pay_order (amount,orderno,ordertime,yyid,user_id,order_type) values('" + SqlEscape(fee) + "','" + orderNo + "',sysdate,'','" + userID + "','C')";
                db.RunSql(sql);

                // The hash is StringUtils.MD5Encode of the order number followed by a fixed key.
                // It is returned exactly as produced, whereas GenerateOrderNo upper-cases its
                // hash.
                string md5Str = StringUtils.MD5Encode(orderNo + "WEB_SIDE_KEY");
                result = "1:" + orderNo + "#" + md5Str;
            }
            catch
            {
                result = "0:充值失败";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }

        //订单列表支付
        private void OrderListPay(string orderno, string preOrderID)
        {
            // Prepares payment of an existing order owned by the caller and answers
            // "1:orderno#payNo#hash". The payment number is saved on the order in pay_number, so
            // repeat calls reuse it instead of adding more e_pay_order rows.
            OracleDB db = null;
            DataTable dt = null;
            DataTable payNoDt = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);

                string payNo = "";
                sql = "select actual_money as 金额,pay_number as 支付单号,user_id from x_kddd where order_number='" + SqlEscape(orderno) + "'";
                dt = db.RunSqlGetDataTable(sql);
                // An unknown order and an order of another user get the same answer. Ownership is
                // decided by comparing the stored user_id text with userID.
                if (!(dt.Rows.Count > 0) || dt.Rows[0]["user_id"].ToString() != userID)//只能支付自己的订单
                {
                    result = "0:订单信息读取失败";
                    return;
                }

                // This is the reuse path. The hash covers the order number, the payment number and
                // the key in that order, the same layout as the new-number path below, so both
                // answers verify the same way.
                if (dt.Rows[0]["支付单号"].ToString() != "")
                {
                    payNo = orderno + "#" + dt.Rows[0]["支付单号"].ToString() + "#" + StringUtils.MD5Encode(orderno + dt.Rows[0]["支付单号"].ToString() + "WEB_SIDE_KEY");
                }
                else
                {
                    string payNoStr = "";
                    // Uses the same numbering scheme as Recharge, with the prefix passed in;
                    // Page_Load passes 14.
                    sql = @"Select '" + preOrderID + "'||to_char(sysdate,'yymmdd')||substr((EDZ_ORDER_ID.Nextval+100000000),2,8) As Id,to_char(sysdate,'yyyymmdd')||to_char(sysdate,'hh24miss') As dat From dual";
                    payNoDt = db.RunSqlGetDataTable(sql);
                    if (payNoDt.Rows.Count > 0)
                    {
                        payNoStr = payNoDt.Rows[0]["id"].ToString();//支付单号
                    }
                    else
                    {
                        result = "0:生成订单出错";
                        return;
                    }
                    sql = "delete from e_pay_order where orderno='" + payNoStr + "'";
                    db.RunSql(sql);

                    // The payment row takes the order's actual_money as its amount, the order
                    // number in yyid, and order_type 'p', which GetFunDetail labels as an order
                    // payment.
                    sql = "insert into e_pay_order (amount,orderno,ordertime,yyid,user_id,order_type) values(" + dt.Rows[0]["金额"].ToString() + ",'" + payNoStr + "',sysdate,'" + SqlEscape(orderno) + "','" + userID + "','p')";
                    db.RunSql(sql);

                    // Saving the new number on the order is what makes the reuse branch above
                    // apply to later calls for the same order.
                    sql = "update x_kddd set pay_number='" + payNoStr + "' where order_number='" + SqlEscape(orderno) + "'";
                    db.RunSql(sql);

                    payNo = orderno + "#" + payNoStr + "#" + StringUtils.MD5Encode(orderno + payNoStr + "WEB_SIDE_KEY");
                }
                result = "1:" + payNo;//返回订单校验信息
            }
            catch
            {
                result = "0:系统出错";
            }
            finally
            {
                if (dt != null) dt.Dispose();
                if (payNoDt != null) payNoDt.Dispose();
                if (db != null) db.Dispose();
            }
        }

        //------查询---------

        //xp添加查询
        private void PhotoSearch(string info)
        {

            // Looks up a photo or an order. info must be "kind#key#secret", with kind other, local
            // or order. For order, the key is an order number and the secret is a phone number or
            // email. Otherwise the key is a photo id and the secret is its capture time or query
            // password. Every rejection answers 0; success answers "v:" for orders and "1:" for
            // photos.
            string[] sArray = info.Split('#');
            if (sArray.Length != 3)
            {
                result = "0:参数错误";
                return;
            }
            if (sArray[0] != "other" && sArray[0] != "local" && sArray[0] != "order")
            {
                result = "0:没有该查询类型";
                return;
            }
            OracleDB db = null, xpdb = null, tmpdb = null;
            DataTable dt = null, dt2 = null, dt3 = null;
            string sql = "";
            string orderno, ordertotal, ordertime, orderstatus;
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                xpdb = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);
                //查询订单
                if (sArray[0] == "order")
                {
                    sql = "select 1 from x_kddd where order_number='" + PrivateFun.ReplaceSpecialChar(sArray[1]) + "'";
                    if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                    {
                        // A secret of eleven digits starting with 1 is matched against the phone
                        // column; anything else is matched against email. The error text names
                        // whichever column was tried.
                        string userType = "phone";
                        string pattern = @"^1[0-9]{10}$";
                        Regex re = new Regex(pattern);
                        if (!re.IsMatch(sArray[2]))
                        {
                            userType = "email";
                        }
                        // The column name is one of the two fixed values above, never the input.
                        // The status CASE maps '0', '1', '2', '5', '6' and '9' to unpaid, paid,
                        // unreviewed, shipped, delivered and cancelled labels, and any other code
                        // to unknown.
                        sql = "select order_number as 订单号,actual_money as 总额,to_char(order_time,'yyyy-mm-dd hh24:mi:ss') as 下单时间,(case order_status when '0' then '未支付' when '1' then '已支付' when '2' then '未审核' when '5' then '已发货' when '6' then '已送达' when '9' then '已取消' else '未知' end) as 支付状态 from x_kddd where order_number='" + PrivateFun.ReplaceSpecialChar(sArray[1]) + "' and " + userType + "='" + PrivateFun.ReplaceSpecialChar(sArray[2]) + "'";
                        dt = db.RunSqlGetDataTable(sql);

                        if (!(dt.Rows.Count > 0))
                        {
                            result = "0:手机号错误";
                            if (userType == "email")
                            {
                                result = "0:邮箱号错误";
                            }
                            return;
                        }
                        orderno = dt.Rows[0][0].ToString();
                        ordertotal = dt.Rows[0][1].ToString();
                        ordertime = dt.Rows[0][2].ToString();
                        orderstatus = dt.Rows[0][3].ToString();

                        // The service CASE turns sertype and quantity into a label. '01' is
                        // processing alone with quantity 0, and processing plus printing
                        // otherwise. '02', '04', or a null type with a quantity, is printing. '03'
                        // is adding, with or without printing. Anything else is unknown.
                        sql = "select picture_id as 图像号,(case when sertype='01' and quantity=0 then '证照处理' when sertype='01' and quantity!=0 then '证照处理、冲印服务' when sertype='02' or sertype='04' or (sertype is null and quantity!=0) then '冲印服务' when sertype='03' and quantity!=0 then '证照添加、冲印服务' when sertype='03' and quantity=0 then '证照添加' else '未知' end) as 服务类型 from x_ddxq where order_number='" + orderno + "'";
                        dt = db.RunSqlGetDataTable(sql);

                        DataColumn dc = new DataColumn();
                        dc.DataType = typeof(string);
                        dc.ColumnName = "证件类型";
                        dt.Columns.Add(dc);

                        // Each photo's certificate type is looked up in the current check table
                        // first, then in the month table named by PrivateFun.GetPictureMonth on
                        // the archive connection. A photo found in neither fails the whole search
                        // rather than leaving a blank cell.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            sql = "select c.mc as 证件类型 from u_check_info u,u_cert_type c where u.zjlx=c.dm and u.picture_id='" + dt.Rows[i]["图像号"].ToString() + "' and u.checked='1' and u.check_mode='0'";
                            dt2 = db.RunSqlGetDataTable(sql);
                            if (!(dt2.Rows.Count > 0))
                            {
                                sql = "select c.mc as 证件类型 from u_check_info_" + PrivateFun.GetPictureMonth(dt.Rows[i]["图像号"].ToString()) + " u,u_cert_type c where u.zjlx=c.dm and u.picture_id='" + dt.Rows[i]["图像号"].ToString() + "' and u.checked='1' and u.check_mode='0'";
                                try
                                {
                                    dt2 = xpdb.RunSqlGetDataTable(sql);
                                }
                                catch
                                {
                                    dt2 = null;
                                }
                                if (dt2 != null && dt2.Rows.Count > 0)
                                {
                                    dt.Rows[i]["证件类型"] = dt2.Rows[0]["证件类型"].ToString();
                                }
                                else
                                {
                                    result = "0:没有该订单信息";
                                    return;
                                }
                            }
                            else
                            {
                                dt.Rows[i]["证件类型"] = dt2.Rows[0]["证件类型"].ToString();
                            }
                        }
                        // This can only trigger when the order has no detail rows at all, because
                        // the loop above returns early on any photo without a type.
                        if (dt.Rows.Count == 0)
                        {
                            result = "0:没有该订单信息";
                            return;
                        }
                        // The answer puts the order number before "@@" and the table rows from
                        // GetTrHTML after it.
                        result = "v:" + orderno + "@@" + GetTrHTML(dt, orderno, ordertotal, ordertime, orderstatus);
                        return;
                    }
                    else
                    {
                        result = "0:没有该订单号";
                        return;
                    }
                }

                // Photo ids are compared upper-cased. The prefix test below needs at least three
                // characters; a shorter id throws in Substring and ends in the generic
                // system-error answer.
                string pid = PrivateFun.ReplaceSpecialChar(sArray[1]).ToUpper();
                int validDays = PrivateFun.GetPictureYxq(pid);
                if (pid.Substring(0, 3).ToUpper() == "ZCB")
                {
                    result = "0:抱歉！我的幸福相馆尚未提供四川驾驶证的查询服务";
                    return;
                }
                // For a logged-in user, a photo that is already in any of their orders not
                // soft-deleted (status 'd') is refused. The id is appended after '#' in the
                // answer.
                if (!string.IsNullOrEmpty(userID))
                {
                    sql = "select 1 from x_kddd o,x_ddxq d where d.picture_id='" + pid + "' and o.order_number=d.order_number and o.user_id=" + userID + " and o.order_status!='d'";
                    if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                    {
                        result = "0:该相片已在订单列表中#" + pid;
                        return;
                    }
                }
                // Columns by position: 0 is the picture id, 1 the certificate name, 2 the check
                // time text, 3 the expiry date (check time plus validDays), 4 an empty
                // placeholder, and 5 the xpbz flag as bzw.
                sql = "select picture_id,t.mc,to_char(check_time,'yyyy-mm-dd hh24:mi:ss'), to_char(check_time+" + validDays.ToString() + ",'yyyy-mm-dd') ,'' ,c.xpbz as bzw from  u_check_info c, u_cert_type t where c.zjlx=t.dm and picture_id ='" + pid + "' and c.checked='1' and c.check_mode='0'";
                dt = db.RunSqlGetDataTable(sql);

                // Archive fallback: a month table row on XFBUDB counts only if u_xp for the same
                // month also holds the photo. A missing table or any error leaves an empty table,
                // which ends in the not-found answer.
                if (!(dt.Rows.Count > 0))
                {
                    tmpdb = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);
                    sql = "select picture_id,t.mc,to_char(check_time,'yyyy-mm-dd hh24:mi:ss'), to_char(check_time+" + validDays.ToString() + ",'yyyy-mm-dd') ,'',c.xpbz as bzw from  u_check_info_" + PrivateFun.GetPictureMonth(pid) + " c, u_cert_type t where c.zjlx=t.dm and picture_id ='" + pid + "' and c.checked='1' and c.check_mode='0'";
                    try
                    {
                        dt = tmpdb.RunSqlGetDataTable(sql);
                        sql = "select picture_id from u_xp_" + PrivateFun.GetPictureMonth(pid) + " where picture_id='" + pid + "'";
                        if (!(tmpdb.RunSqlGetDataTable(sql).Rows.Count > 0))
                        {
                            dt = new DataTable();
                        }
                    }
                    catch
                    {
                        dt = new DataTable();
                    }
                }

                if (dt.Rows.Count > 0)
                {
                    // Expiry compares integers: the yyMMdd date taken from the picture id against
                    // today minus validDays in the same form. Digits in yyMMdd order compare like
                    // the days they spell, so an id date smaller than the cutoff means the photo
                    // has expired.
                    int n = Convert.ToInt32(PrivateFun.GetPictureDate(pid));
                    DateTime today = DateTime.Today;
                    today = today.AddDays(-validDays);
                    if (n < Convert.ToInt32(today.ToString("yyMMdd")))
                    {
                        result = "0:该相片已过期";
                        return;
                    }
                    // The channel must match the photo's generation as judged by
                    // PrivateFun.IsOldVersionPhoto on the bzw flag. local accepts only old-version
                    // photos and other accepts only the rest; the message varies with login state.
                    if (sArray[0] == "local" && !PrivateFun.IsOldVersionPhoto(dt.Rows[0]["bzw"].ToString()))
                    {
                        if (string.IsNullOrEmpty(userID))
                        {
                            result = "0:请先登录再进行本站查询";
                        }
                        else
                        {
                            result = "0:该相片不属于旧版证照，\n请通过其它通道进行查询";
                        }
                        return;
                    }
                    if (sArray[0] == "other" && PrivateFun.IsOldVersionPhoto(dt.Rows[0]["bzw"].ToString()))
                    {
                        if (string.IsNullOrEmpty(userID))
                        {
                            result = "0:该相片属于旧版证照，\n请登录后使用旧版证照通道进行查询";
                        }
                        else
                        {
                            result = "0:该相片属于旧版证照,\n请使用旧版证照通道进行查询";
                        }
                        return;
                    }
                    // Local searches also require ownership. If an e_xp_oprecord row with app_type
                    // '3' exists, it decides: the owner must match, and status '0' means unpaid.
                    // Otherwise a u_upload_auto row whose serial equals the user id is required.
                    if (sArray[0] == "local")
                    {
                        sql = "select user_id,status from e_xp_oprecord where picture_id='" + pid + "' and app_type='3'";
                        dt2 = db.RunSqlGetDataTable(sql);
                        if (dt2.Rows.Count > 0)
                        {
                            if (dt2.Rows[0]["user_id"].ToString() != userID)
                            {
                                result = "0:相片不属于该帐号";
                                return;
                            }
                            if (dt2.Rows[0]["status"].ToString() == "0")
                            {
                                result = "0:该相片尚未付款";
                                return;
                            }
                        }
                        else
                        {
                            sql = "select 1 from u_upload_auto where picture_id='" + pid + "' and serial='" + userID + "'";
                            dt2 = db.RunSqlGetDataTable(sql);
                            if (!(dt2.Rows.Count > 0))
                            {
                                result = "0:相片不属于该帐号";
                                return;
                            }
                        }
                    }
                    // The secret passes if it equals the check time as hhmmss or HHmmss, so a
                    // capture at 14:05:09 accepts 020509 or 140509. Otherwise it must equal
                    // PictureIdInfo.GetPicturePwd for the id.
                    if (sArray[2] != DateTime.Parse(dt.Rows[0][2].ToString()).ToString("hhmmss") && sArray[2] != DateTime.Parse(dt.Rows[0][2].ToString()).ToString("HHmmss"))
                    {
                        if (PictureIdInfo.GetPicturePwd(pid) != sArray[2])
                        {
                            result = "0:采集时间或查询密码不正确";
                            return;
                        }
                    }
                    // The success answer joins picture id, certificate name, check time, expiry
                    // date and the search kind with '#'.
                    result = "1:" + dt.Rows[0][0].ToString() + "#" + dt.Rows[0][1].ToString() + "#" + dt.Rows[0][2].ToString() + "#" + dt.Rows[0][3].ToString() + "#" + sArray[0];
                }
                else
                {
                    result = "0:该相片不存在";
                }
            }
            catch
            {
                // Parsing, substring and database errors all get this single message.
                result = "0:系统出现错误";
            }
            finally
            {
                if (db != null) db.Dispose();
                if (xpdb != null) xpdb.Dispose();
                if (tmpdb != null) tmpdb.Dispose();
                if (dt != null) dt.Dispose();
                if (dt2 != null) dt2.Dispose();
                if (dt3 != null) dt3.Dispose();
            }
        }

        //处理查询表格
        private string GetTrHTML(DataTable dt, string orderno, string ac_money, string order_time, string order_status)
        {
            // Builds table rows for one order found by PhotoSearch. Each photo gets a row with a
            // checkbox, a thumbnail, and service, id and type text. Only the first row adds the
            // order-level cells (link, total, time, status, actions), with rowspan equal to the
            // photo count when there is more than one photo.
            string trHTML = "";
            string padHTML = "";
            string orderHTML = "";
            string opHTML = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                padHTML = "<td class='pitd' style='width:22px;'><input type='checkbox' id='" + dt.Rows[i]["图像号"].ToString() + "cb' /></td>";
                orderHTML = "<a class='orderlink' href='javascript:GoOrderDetail(\"" + orderno + "\");'>" + orderno + "</a>";
                opHTML = "-";
                // Cancelled orders get a disabled checkbox without an id. Only unpaid or
                // unreviewed orders get pay and cancel links; every other state shows a dash.
                if (order_status == "已取消")
                {
                    padHTML = "<td class='pitd' style='width:22px;'><input type='checkbox' disabled='disabled' /></td>";
                }
                if (order_status == "未支付" || order_status == "未审核")
                {
                    opHTML = "<a href='javascript:PayOrder(\"" + orderno + "\");' class='colorbtn paybtn'>支付</a>" + "<a href='javascript:CancelOrder(\"" + orderno + "\");' class='colorbtn delbtn'>取消</a>";
                }
                trHTML += "<tr id='" + orderno + "tr' class='first_tr'>" + padHTML + "<td style='width:33px;' class='pitd'>" + "<img src='ShowPhoto.aspx?rtype=order&pid=" + dt.Rows[i]["图像号"].ToString() + "&temp=Math.random()'>" + "</td>" + "<td style='width:211px;' class='pitd'><p>服务类型：" + dt.Rows[i]["服务类型"].ToString() + "</p><p>图像号：" + dt.Rows[i]["图像号"].ToString() + "</p><p>证件类型：" + dt.Rows[i]["证件类型"].ToString() + "</p></td>";
                if (i == 0 && dt.Rows.Count > 1)
                {
                    trHTML += "<td rowspan='" + dt.Rows.Count + "'>" + orderHTML + "</td><td rowspan='" + dt.Rows.Count + "'>" + ac_money + "</td><td rowspan='" + dt.Rows.Count + "'>" + order_time + "</td><td rowspan='" + dt.Rows.Count + "'>" + order_status + "</td><td rowspan='" + dt.Rows.Count + "'>" + opHTML + "</td></tr>";
                }
                else if (i == 0)
                {
                    trHTML += "<td>" + orderHTML + "</td><td>" + ac_money + "</td><td>" + order_time + "</td><td>" + order_status + "</td><td>" + opHTML + "</td></tr>";
                }
            }
            return trHTML;
        }

        //订单列表加载
        private void LoadOrderList(string loadsign)
        {

            // Renders the caller's order list as paged HTML. loadsign "01" takes the session
            // user's non-deleted orders from the last twelve months, newest first; "02" takes the
            // order numbers listed in the o_list cookie. Each order expands to one row per photo
            // with service and certificate type, expired orders are flagged, and GetOrderListHTML
            // lays the rows out eight per page.
            OracleDB db = null;
            OracleDB xpdb = null;
            DataTable dt = null;
            DataTable dt1 = null;
            DataTable dt2 = null;
            DataTable dt3 = null;
            DataTable newDt = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                xpdb = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);
                if (loadsign == "01")
                {
                    // Session["uid"] is read directly, so a missing session throws, and the catch
                    // answers 0 with the exception message.
                    sql = "select order_number as 订单号,actual_money as 总额,to_char(order_time,'yyyy-mm-dd hh24:mi:ss') as 下单时间,(case order_status when '0' then '未支付' when '1' then '已支付' when '2' then '未审核' when '5' then '已发货' when '6' then '已送达' when '9' then '已取消' end) as 支付状态 from x_kddd where user_id=" + Session["uid"].ToString() + " and order_status!='d' and order_time>=add_months(sysdate,-12) order by order_time desc";
                    dt = db.RunSqlGetDataTable(sql);
                    if (!(dt.Rows.Count > 0))
                    {
                        result = "2:没有订单信息";
                        return;
                    }
                }
                else if (loadsign == "02")
                {
                    // The cookie is URL-decoded, quote-doubled and split on commas. Any loadsign
                    // other than 01 or 02 leaves dt null, so the row loop below throws into the
                    // catch.
                    string[] cookieOList = null;
                    if (Request.Cookies["o_list"] != null)
                        cookieOList = SqlEscape(Server.UrlDecode(Request.Cookies["o_list"].Value)).Split(',');

                    if (cookieOList == null || cookieOList.Length <= 0)
                    {
                        result = "2:没有订单信息";
                        return;
                    }
                    // Reversing puts the last cookie entry first, and instr on the same comma list
                    // sorts rows by their position in it; a cookie A,B,C lists orders C, B, A.
                    Array.Reverse(cookieOList);
                    string orderliststr = "'";
                    orderliststr += string.Join("','", cookieOList);
                    orderliststr += "'";
                    sql = "select order_number as 订单号,actual_money as 总额,to_char(order_time,'yyyy-mm-dd hh24:mi:ss') as 下单时间,(case order_status when '0' then '未支付' when '1' then '已支付' when '2' then '未审核' when '5' then '已发货' when '6' then '已送达' when '9' then '已取消' end) as 支付状态 from x_kddd where order_number in(" + orderliststr + ")";
                    if (loadsign == "02")
                    {
                        sql += " order by instr('" + string.Join(",", cookieOList) + "',order_number)";
                    }
                    else
                    {
                        sql += " order by order_time desc";
                    }
                    dt = db.RunSqlGetDataTable(sql);
                    if (!(dt.Rows.Count > 0))
                    {
                        result = "2:没有订单信息";
                        return;
                    }
                }

                //拼表格
                int rowCount = 0;
                // The column order is fixed, and OrderListHTML relies on it by index: 0 photo
                // info, 1 order number, 2 total, 3 order time, 4 status, 5 operations.
                newDt = new DataTable();
                DataColumn dc = null;
                DataRow dr = null;

                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "相片信息";
                newDt.Columns.Add(dc);

                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "订单号";
                newDt.Columns.Add(dc);

                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "总额";
                newDt.Columns.Add(dc);

                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "下单时间";
                newDt.Columns.Add(dc);

                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "支付状态";
                newDt.Columns.Add(dc);

                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "操作";
                newDt.Columns.Add(dc);

                // checkedOrders makes the expiry test run once per order even though the inner
                // loop visits each of the order's photos. expiredOrders remembers the outcome for
                // the order's remaining rows.
                ArrayList expiredOrders = new ArrayList();
                ArrayList checkedOrders = new ArrayList();
                int xyq = 0;

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    sql = "select picture_id as 图像号,order_number as 订单号 from x_ddxq where order_number='" + dt.Rows[i]["订单号"].ToString() + "'";
                    dt1 = db.RunSqlGetDataTable(sql);
                    // Orders with no detail rows, or with any picture id starting with DG, are
                    // left out of the list entirely.
                    if (!(dt1.Rows.Count > 0) || dt1.Select("图像号 like 'DG%'").Length > 0)
                    {
                        continue;
                    }
                    sql = "select (case when sertype='01' and quantity=0 then '证照处理' when sertype='01' and quantity!=0 then '证照处理、冲印服务' when sertype='02' or sertype='04' or (sertype is null and quantity!=0) then '冲印服务' when sertype='03' and quantity!=0 then '证照添加、冲印服务' when sertype='03' and quantity=0 then '证照添加' else '未知' end) as 服务类型,picture_id as 图像号 from x_ddxq where order_number='" + dt.Rows[i]["订单号"].ToString() + "'";
                    dt2 = db.RunSqlGetDataTable(sql);
                    for (int j = 0; j < dt2.Rows.Count; j++)
                    {
                        // The certificate type lookup tries three places in turn: u_upload_auto,
                        // then the current u_check_info, then the month table on the archive
                        // connection. Query errors become empty tables, so one missing table does
                        // not stop the list.
                        sql = "select u.picture_id as 图像号,c.mc as 证件类型 from u_upload_auto u,u_cert_type c where u.zjlx=c.dm and u.picture_id='" + dt2.Rows[j]["图像号"].ToString() + "'";
                        dt3 = db.RunSqlGetDataTable(sql);

                        if (!(dt3.Rows.Count > 0))
                        {
                            sql = "select u.picture_id as 图像号,c.mc as 证件类型 from u_check_info u,u_cert_type c where u.zjlx=c.dm and u.picture_id='" + dt2.Rows[j]["图像号"].ToString() + "'";
                            try
                            {
                                dt3 = db.RunSqlGetDataTable(sql);
                            }
                            catch { dt3 = new DataTable(); }
                        }
                        if (!(dt3.Rows.Count > 0))
                        {
                            sql = "select u.picture_id as 图像号,c.mc as 证件类型 from u_check_info_" + PrivateFun.GetPictureMonth(dt2.Rows[j]["图像号"].ToString()) + " u,u_cert_type c where u.zjlx=c.dm and u.picture_id='" + dt2.Rows[j]["图像号"].ToString() + "'";
                            try
                            {
                                dt3 = xpdb.RunSqlGetDataTable(sql);
                            }
                            catch { dt3 = new DataTable(); }
                        }
                        dr = newDt.NewRow();
                        newDt.Rows.Add(dr);
                        // Found rows store "service#id#type", which OrderListHTML splits into
                        // three parts. Anything else, such as the no-info text here, makes it
                        // render the row as expired with a disabled checkbox.
                        if (dt3 != null && dt3.Rows.Count > 0)
                        {
                            newDt.Rows[rowCount]["相片信息"] = dt2.Rows[j]["服务类型"].ToString() + "#" + dt2.Rows[j]["图像号"].ToString() + "#" + dt3.Rows[0]["证件类型"].ToString();
                        }
                        else { newDt.Rows[rowCount]["相片信息"] = "无信息"; }
                        newDt.Rows[rowCount]["订单号"] = dt.Rows[i]["订单号"].ToString();
                        newDt.Rows[rowCount]["总额"] = dt.Rows[i]["总额"].ToString();
                        newDt.Rows[rowCount]["下单时间"] = dt.Rows[i]["下单时间"].ToString();
                        newDt.Rows[rowCount]["支付状态"] = dt.Rows[i]["支付状态"].ToString();
                        if (!checkedOrders.Contains(dt.Rows[i]["订单号"].ToString()))
                        {
                            DataRow[] tempDr = dt1.Select("订单号='" + dt.Rows[i]["订单号"].ToString() + "'");
                            for (int k = 0; k < tempDr.Length; k++)
                            {
                                // Ids starting with ZH are skipped by the expiry test. For the
                                // others, the yyMMdd date in the id is compared with today minus
                                // that id's validity days, and one expired photo marks the whole
                                // order.
                                if (tempDr[k]["图像号"].ToString().ToUpper().Substring(0, 2) == "ZH")
                                {
                                }
                                else
                                {
                                    xyq = PrivateFun.GetPictureYxq(tempDr[k]["图像号"].ToString());
                                    int n = Convert.ToInt32(PrivateFun.GetPictureDate(tempDr[k]["图像号"].ToString()));
                                    DateTime today = DateTime.Today;
                                    today = today.AddDays(-xyq);
                                    if (n < Convert.ToInt32(today.ToString("yyMMdd")))
                                    {
                                        expiredOrders.Add(dt.Rows[i]["订单号"].ToString());
                                        break;
                                    }
                                }
                            }
                            checkedOrders.Add(dt.Rows[i]["订单号"].ToString());
                        }
                        if (expiredOrders.Contains(dt.Rows[i]["订单号"].ToString()))
                        {
                            // The expired flag rides on the status text after '#'. OrderListHTML
                            // strips it off again and uses it to choose PayOrderQuestion instead
                            // of PayOrder for the pay link.
                            newDt.Rows[rowCount]["支付状态"] = newDt.Rows[rowCount]["支付状态"] + "#已过期";
                        }
                        newDt.Rows[rowCount]["操作"] = "";
                        rowCount++;
                    }

                }

                // The arguments show the page list, use eight rows per page and do not pad pages
                // with empty rows.
                result = "1:" + GetOrderListHTML(newDt, new dlgGetRowHTML(OrderListHTML), true, 8, false);
            }
            catch (Exception ex)
            {
                result = "0:" + ex.Message;
            }
            finally
            {
                if (dt != null)
                {
                    dt.Dispose();
                }
                if (dt1 != null)
                {
                    dt1.Dispose();
                }
                if (dt2 != null)
                {
                    dt2.Dispose();
                }
                if (dt3 != null)
                {
                    dt3.Dispose();
                }
                if (newDt != null)
                {
                    newDt.Dispose();
                }
                if (xpdb != null)
                {
                    xpdb.Dispose();
                }
                if (db != null)
                {
                    db.Dispose();
                }
            }
        }

        /// <summary>
        /// Renders the cells of one list row and advances the shared span counters. Photo cells are
        /// written for every row. The order number, total, time, status and action cells are
        /// written only when rowSpan equals rowSpanAll, with that value as the rowspan, so later
        /// rows of the same order leave those columns to the merged cells above.
        /// </summary>
        private string OrderListHTML(DataRow dr)
        {
            //修正合并行数超出当前TABLE最大行数的情况
            if (rowSpan > leftRow)
            {
                // When the current order needs more rows than remain on the page, the merged block
                // is cut to the remaining rows and the surplus is parked in leftRowSpan.
                leftRowSpan = rowSpan - leftRow;
                rowSpanAll = leftRow;
                rowSpan = leftRow;
            }
            // At the start of a new page, once the previous block is used up, the parked surplus
            // becomes the new block, so the order's remaining rows get merged cells of their own.
            if (rowSpan == 0 && leftRowSpan != 0)
            {
                rowSpanAll = leftRowSpan;
                rowSpan = leftRowSpan;
                leftRowSpan = 0;
            }
            StringBuilder sBuilder = new StringBuilder();
            string[] arrTemp = dr["相片信息"].ToString().Split('#');
            bool isError = false;
            bool isDelOK = false;
            bool isAllSign = false;
            string gotoURL = System.Configuration.ConfigurationManager.AppSettings["InterFaceWebPath"];
            string vcode = "";
            if (arrTemp.Length == 3)
            {
                // The vcode sent with photo URLs is StringUtils.MD5Encode of the picture id plus a
                // fixed key. It is computed only when the photo info has all three parts.
                vcode = StringUtils.MD5Encode(arrTemp[1] + "PHOTO_RECEIPT_KEY");
            }
            // A second '#' part on the status is the expired flag added by LoadOrderList. The
            // row's status is reset to the bare label before any comparison below.
            if (dr["支付状态"].ToString().Split('#').Length > 1)
            {
                isAllSign = true;
                dr["支付状态"] = dr["支付状态"].ToString().Split('#')[0];
            }
            // Unpaid and unreviewed orders can still be paid or cancelled. This flag also decides
            // whether the picture id is masked.
            if (dr["支付状态"].ToString() == "未支付" || dr["支付状态"].ToString() == "未审核")
            {
                isDelOK = true;
            }
            for (int i = 0; i < dr.ItemArray.Length; i++)
            {
                if (i == 0)//如果是第一列则是相片信息
                {
                    if (!(arrTemp.Length == 3))
                    {
                        isError = true;
                        sBuilder.Append("<td class='pitd' style='width:22px;'><input type='checkbox' disabled='disabled' /></td>");
                        sBuilder.Append("<td class='pitd' style='width:34px;'><img src='CSS/images/myorder/human.png' /></td>");
                        sBuilder.Append("<td class='pitd red_w' style='width:211px;'>已过期</td>");
                    }
                    else
                    {
                        // Cancelled, unpaid and unreviewed orders show a disabled checkbox and
                        // mask the id with asterisks, keeping the real id in a hidden span. Other
                        // orders get a selectable checkbox whose id is the picture id plus cb.
                        if (dr["支付状态"].ToString() == "已取消" || dr["支付状态"].ToString() == "未支付" || isDelOK)
                        {
                            sBuilder.Append("<td class='pitd' style='width:22px;'><input type='checkbox' disabled='disabled' /></td>");
                            sBuilder.Append("<td class='pitd' style='width:33px;' onmouseover='javascript:showPicTip(\"" + arrTemp[1] + "\",this);' onmouseout='javascript:hidePicTip();' url='" + gotoURL + "showphoto.aspx?pid=" + arrTemp[1] + "&vcode=" + vcode + "&ptype=getphoto'><img src='' url='" + gotoURL + "showphoto.aspx?pid=" + arrTemp[1] + "&vcode=" + vcode + "&ptype=getphoto&width=30&height=45' /></td>");
                            sBuilder.Append("<td class='pitd' style='width:211px;'><p>服务类型：" + arrTemp[0] + "</p>" + "<p class='pidp'>图像号：***************<span class='pidhidden' style='display:none;'>" + arrTemp[1] + "</span></p>" + "<p>证件类型：" + arrTemp[2] + "</p></td>");
                        }
                        else
                        {
                            sBuilder.Append("<td class='pitd' style='width:22px;'><input type='checkbox' id='" + arrTemp[1] + "cb' /></td>");
                            sBuilder.Append("<td class='pitd' style='width:33px;' onmouseover='javascript:showPicTip(\"" + arrTemp[1] + "\",this);' onmouseout='javascript:hidePicTip();' url='" + gotoURL + "showphoto.aspx?pid=" + arrTemp[1] + "&vcode=" + vcode + "&ptype=getphoto'><img src='' url='" + gotoURL + "showphoto.aspx?pid=" + arrTemp[1] + "&vcode=" + vcode + "&ptype=getphoto&width=30&height=45' /></td>");
                            sBuilder.Append("<td class='pitd' style='width:211px;'><p>服务类型：" + arrTemp[0] + "</p>" + "<p class='pidp'>图像号：" + arrTemp[1] + "</p>" + "<p>证件类型：" + arrTemp[2] + "</p></td>");
                        }
                    }
                }
                else//如果是后面的列则合并更多行(基于订单号)
                {
                    if (i == 1)//如果是第二列则是订单号
                    {
                        // The order link is dropped for cancelled orders and when the first row of
                        // the block had no photo info.
                        if (rowSpan == rowSpanAll)
                        {
                            if (!isError && dr["支付状态"].ToString() != "已取消")
                            {
                                sBuilder.Append("<td rowspan='" + rowSpan + "'><a class='orderlink' href='javascript:GoOrderDetail(\"" + dr["订单号"].ToString() + "\");'>" + dr["订单号"].ToString() + "</a></td>");
                            }
                            else
                            {
                                sBuilder.Append("<td rowspan='" + rowSpan + "'>" + dr["订单号"].ToString() + "</td>");
                            }
                        }
                    }
                    else if (i == 2)
                    {
                        if (rowSpan == rowSpanAll)
                        {
                            // A total of exactly "0" is shown as a dash.
                            if (dr[i].ToString() == "0")
                            {
                                sBuilder.Append("<td rowspan='" + rowSpan + "'>-</td>");
                            }
                            else
                            {
                                sBuilder.Append("<td rowspan='" + rowSpan + "'>" + dr[i].ToString() + "</td>");
                            }
                        }
                    }
                    else if (i == 4)
                    {
                        if (rowSpan == rowSpanAll)
                        {
                            sBuilder.Append("<td rowspan='" + rowSpan + "' class='statustd'>" + dr[i].ToString() + "</td>");
                        }
                    }
                    else if (i == 5)
                    {
                        if (rowSpan == rowSpanAll)
                        {
                            // Payable orders get pay and cancel links, cancelled ones get a delete
                            // link, and the rest get a dash. On the server side, DeleteOrder
                            // accepts only cancelled orders.
                            if (!isError && isDelOK)
                            {
                                if (isAllSign)
                                {
                                    sBuilder.Append("<td class='optd' rowspan='" + rowSpan + "'><a href='javascript:PayOrderQuestion(\"" + dr["订单号"].ToString() + "\",true);' class='colorbtn paybtn'>支付</a>" + "<a href='javascript:CancelOrder(\"" + dr["订单号"].ToString() + "\");' class='colorbtn delbtn'>取消</a></td>");
                                }
                                else
                                {
                                    sBuilder.Append("<td class='optd' rowspan='" + rowSpan + "'><a href='javascript:PayOrder(\"" + dr["订单号"].ToString() + "\",true);' class='colorbtn paybtn'>支付</a>" + "<a href='javascript:CancelOrder(\"" + dr["订单号"].ToString() + "\");' class='colorbtn delbtn'>取消</a></td>");
                                }
                            }
                            else if (dr["支付状态"].ToString() == "已取消")
                            {
                                sBuilder.Append("<td class='optd' rowspan='" + rowSpan + "'><a href='javascript:DelOrder(\"" + dr["订单号"].ToString() + "\");' class='dellinkbtn'>删除</a></td>");
                            }
                            else
                            {
                                sBuilder.Append("<td rowspan='" + rowSpan + "'>-</td>");
                            }
                        }
                    }
                    else
                    {
                        if (rowSpan == rowSpanAll)
                        {
                            sBuilder.Append("<td rowspan='" + rowSpan + "'>" + dr[i].ToString() + "</td>");
                        }
                    }

                }
            }
            // Both counters drop once per rendered row. GetOrderListHTML starts a new block when
            // rowSpan reaches 0, and it resets leftRow at each page break.
            rowSpan--;
            leftRow--;
            return sBuilder.ToString();
        }

        /// <summary>
        /// Lays rows out in page tables of max rows each, every one with its own header. Page 1 is
        /// visible and later pages are hidden, and the row cells come from the grh delegate. Paging
        /// links follow when there is more than one page; with showPagelist, a single page still
        /// gets the select-all and batch-print bar. For example, 10 rows with max 8 give two tables
        /// and a link for page 2.
        /// </summary>
        private string GetOrderListHTML(DataTable dt, dlgGetRowHTML grh, bool showPagelist, int max, bool showEmpty)
        {
            string HTML = "";
            int i = 1;
            int j = 0;//总个数
            leftRow = max;//初始化剩余行
            HTML += "<div id='tablebox'><div class='page'><table style='display:block;' id='page" + i.ToString() + "'>";//加头
            HTML += "<tr>";
            for (int m = 0; m < dt.Columns.Count; m++)
            {
                if (m == 0)
                {
                    HTML += "<th colspan='3' class='" + dt.Columns[m].ColumnName + "'>" + dt.Columns[m].ColumnName + "</th>";
                }
                else
                {
                    HTML += "<th class='" + dt.Columns[m].ColumnName + "'>" + dt.Columns[m].ColumnName + "</th>";
                }
            }
            HTML += "</tr>";
            for (int k = 0; k < dt.Rows.Count; k++)//加数据
            {
                j = j + 1;
                // A new table starts after every max rows: with max 8, rows 9, 17 and 25 open
                // pages 2, 3 and 4. leftRow is reset so that OrderListHTML can split an order at
                // the break.
                if (j % max == 1 && j != 1)//分页处理
                {
                    leftRow = max;//初始化剩余行
                    i = i + 1;
                    HTML += "</table><table style='display:none;' id='page" + i.ToString() + "'>";//加头
                    HTML += "<tr>";
                    for (int m = 0; m < dt.Columns.Count; m++)
                    {
                        if (m == 0)
                        {
                            HTML += "<th colspan='3' class='" + dt.Columns[m].ColumnName + "'>" + dt.Columns[m].ColumnName + "</th>";
                        }
                        else
                        {
                            HTML += "<th class='" + dt.Columns[m].ColumnName + "'>" + dt.Columns[m].ColumnName + "</th>";
                        }
                    }
                    HTML += "</tr>";
                }
                // A new merged block starts only when the previous order is fully emitted and no
                // surplus is carried. The block size counts every row with this order number in
                // the whole table, and OrderListHTML trims it to the page.
                if (rowSpan == 0 && leftRowSpan == 0)//行合并处理
                {
                    DataRow[] tempDr = dt.Select("订单号 like '" + dt.Rows[k]["订单号"].ToString() + "'");
                    rowSpanAll = tempDr.Length;
                    rowSpan = rowSpanAll;
                }

                string newTR = "";
                // Rows alternate between first_tr and second_tr by overall index. Each tr gets the
                // order number plus tr as its id, so all rows of one order share that id.
                if (k % 2 == 0)
                {
                    newTR = "<tr class='first_tr' id='" + dt.Rows[k]["订单号"].ToString() + "tr'>";
                }
                else
                {
                    newTR = "<tr class='second_tr' id='" + dt.Rows[k]["订单号"].ToString() + "tr'>";
                }
                newTR += grh(dt.Rows[k]);
                newTR += "</tr>";
                HTML += newTR;//拼表格数据
            }
            //补空行
            if (showEmpty)
            {
                // Padding applies only to the last page. It adds empty rows from j % max up to
                // max, or a whole page of them when there were no rows.
                if (j % max != 0 || j == 0)
                {
                    int leftLine = j % max;
                    for (int k = leftLine; k < max; k++)
                    {
                        HTML += "<tr>";
                        for (int m = 0; m < dt.Columns.Count; m++)
                        {
                            HTML += "<td>&nbsp;</td>";
                        }
                        HTML += "</tr>";
                    }
                }
            }

            HTML += "</table></div></div>";
            // Up to ten pages get one link each. Beyond that, there are links for pages 2 to 9, an
            // ellipsis in slot a10 and the last page in slot a11, with the page count and 10
            // passed to gettitle. Page 1 is always a plain span.
            if (i > 1)//处理分页按钮
            {
                string pageList = "<div id='pagelist'><div id='bottomOP' pagenum='" + i + "' maxpage='" + 10 + "'><div class=leftDiv><input type='checkbox' id='c_all' onclick='CheckAll();' />&nbsp;全选</div><div class='rightDiv'><a href='javascript:BatchPrint();' class='colorbtn batchbtn'>批量冲印</a></div></div><div id='pageLinkOP'><span id='a1'>1</span>";
                if (!(i > 10))
                {
                    for (int m = 2; m <= i; m++)
                    {
                        pageList += "<span id='a" + m + "'><a href='javascript:gettitle(" + i + "," + m + ")'>[" + m + "]</a></span>";
                    }
                }
                else
                {
                    for (int m = 2; m < 10; m++)
                    {
                        pageList += "<span id='a" + m + "'><a href='javascript:gettitle(" + i + "," + m + "," + 10 + ")'>[" + m + "]</a></span>";
                    }
                    pageList += "<span id='a" + 10 + "'>...</span>";
                    pageList += "<span id='a" + 11 + "'><a href='javascript:gettitle(" + i + "," + i + "," + 10 + ")'>[" + i + "]</a></span>";
                }
                pageList += "</div></div>";
                HTML += pageList;
            }
            else
            {
                if (showPagelist)
                {
                    string pageList = "<div id='pagelist'><div id='bottomOP' pagenum='" + i + "' maxpage='" + 10 + "'><div class='leftDiv'><input type='checkbox' id='c_all' onclick='CheckAll();' />&nbsp;全选</div><div class='rightDiv'><a href='javascript:BatchPrint();' class='colorbtn batchbtn'>批量冲印</a></div></div><div id='pageLinkOP'><span>1</span></div></div>";
                    HTML += pageList;
                }
            }
            return HTML;
        }

        //订单详情加载
        private void LoadOrderDetail(string orderno)
        {
            // Answers the caller's order detail as "1:actualMoney@@mailFee@@tableHTML". It checks
            // ownership, maps the order status to ok (codes 1, 5 and 6) or fail, builds one row
            // per photo with fees and subtotal, and derives a default mail fee when mailing is on
            // and no fee is stored.
            OracleDB db = null;
            OracleDB xpdb = null;
            DataTable dt = null;
            DataTable dt2 = null;
            DataTable newDt = new DataTable();
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                xpdb = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);
                sql = "select (case when  order_status ='1' or order_status ='5' or order_status ='6' then 'ok' else 'fail' end) as 订单状态,ismail as 是否邮寄,(case when mailfee is null then 0 else mailfee end) as 邮寄费,to_area as 地区,(case when actual_money is null then 0 else actual_money end) as 总额,user_id from x_kddd where order_number='" + SqlEscape(orderno) + "'";
                dt = db.RunSqlGetDataTable(sql);
                // Orders of other users get the same answer as missing ones.
                if (dt.Rows.Count <= 0 || dt.Rows[0]["user_id"].ToString() != userID)//只能查看自己的订单
                {
                    result = "0:没有订单信息";
                    return;
                }

                string statusStr = dt.Rows[0]["订单状态"].ToString();//订单状态

                double actualMoney = Convert.ToDouble(dt.Rows[0]["总额"]);//订单总额

                string isSendStr = dt.Rows[0]["是否邮寄"].ToString();//是否邮寄
                double mailfee = Convert.ToDouble(dt.Rows[0]["邮寄费"]);//邮寄费
                string addressStr = dt.Rows[0]["地区"].ToString();//地区

                sql = "select picture_id as 图像号,quantity as 数量,sertype as 服务类型,unit_price as 采集单价,unit_printfee as 冲印单价,printfee as 冲印费,addfee as 添加费,subtotal as 小计,printfreecount as 免费版数 from x_ddxq where order_number='" + SqlEscape(orderno) + "'";//订单详情
                dt = db.RunSqlGetDataTable(sql);
                if (!(dt.Rows.Count > 0))
                {
                    result = "0:没有订单信息";
                    return;
                }

                int rowCount = 0;
                double dcost = 0;
                DataColumn dc = null;
                DataRow dr = null;
                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "相片信息";
                newDt.Columns.Add(dc);

                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "采集服务费";
                newDt.Columns.Add(dc);

                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "冲印服务费";
                newDt.Columns.Add(dc);

                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "冲印数量";
                newDt.Columns.Add(dc);

                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "小计";
                newDt.Columns.Add(dc);

                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "操作";
                newDt.Columns.Add(dc);

                string ac_cert = "";
                string ac_time = "";
                double CFee = 0;
                double PFee = 0;
                double AFee = 0;
                double total = 0;
                double quantity = 0;
                double freeCount = 0;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Pricing defaults: an empty print unit price counts as 0 and an empty add fee
                    // as 2, and a print price of 0 switches the two to 5 and 2. Example for
                    // sertype 01 with unit price 10, no print price, quantity 3 and one free copy:
                    // print fee (3-1)*5 = 10, subtotal 10 + 10 = 20.
                    CFee = Convert.ToDouble(dt.Rows[i]["采集单价"]);
                    PFee = Convert.ToString(dt.Rows[i]["冲印单价"]) == "" ? 0 : Convert.ToDouble(dt.Rows[i]["冲印单价"]);
                    AFee = Convert.ToString(dt.Rows[i]["添加费"]) == "" ? 2 : Convert.ToDouble(dt.Rows[i]["添加费"]);

                    if (PFee == 0)
                    {
                        PFee = 5;
                        AFee = 2;
                    }
                    // A quantity of "0" becomes 0. The free-copy count is subtracted only for the
                    // print fee shown in the row and for sertype 01; types 02, 03 and 04 charge
                    // the full quantity.
                    quantity = dt.Rows[i]["数量"].ToString() != "0" ? Convert.ToDouble(dt.Rows[i]["数量"]) : 0;
                    freeCount = Convert.ToDouble(dt.Rows[i]["免费版数"]);
                    dcost = 0;
                    // Capture time and certificate type come from u_upload_auto (checked, or
                    // passed pre-check), then the current u_check_info, then the month table on
                    // the archive connection. If all three miss, both show the unknown label.
                    sql = "select c.mc as 证件类型,to_char(u.check_time,'yyyy-mm-dd hh24:mi:ss') as 采集时间 from u_upload_auto u,u_cert_type c where u.zjlx=c.dm and ((u.checked='1' and u.check_mode='0') or check_result='预审合格') and u.picture_id='" + dt.Rows[i]["图像号"].ToString() + "' order by u.upload_time desc";
                    dt2 = db.RunSqlGetDataTable(sql);

                    if (!(dt2.Rows.Count > 0))
                    {
                        sql = "select c.mc as 证件类型,to_char(u.check_time,'yyyy-mm-dd hh24:mi:ss') as 采集时间 from u_check_info u,u_cert_type c where u.zjlx=c.dm and u.checked='1' and u.check_mode='0' and u.picture_id='" + dt.Rows[i]["图像号"].ToString() + "' order by u.upload_time desc";
                        try
                        {
                            dt2 = db.RunSqlGetDataTable(sql);

                        }
                        catch { dt2 = new DataTable(); }
                    }
                    if (!(dt2.Rows.Count > 0))
                    {
                        sql = "select c.mc as 证件类型,to_char(u.check_time,'yyyy-mm-dd hh24:mi:ss') as 采集时间 from u_check_info_" + PrivateFun.GetPictureMonth(dt.Rows[i]["图像号"].ToString()) + " u,u_cert_type c where u.zjlx=c.dm and u.checked='1' and u.check_mode='0' and u.picture_id='" + dt.Rows[i]["图像号"].ToString() + "' order by u.upload_time desc";
                        try
                        {
                            dt2 = xpdb.RunSqlGetDataTable(sql);

                        }
                        catch { dt2 = new DataTable(); }
                    }
                    if (dt2 != null && dt2.Rows.Count > 0)
                    {
                        ac_cert = dt2.Rows[0]["证件类型"].ToString();
                        ac_time = dt2.Rows[0]["采集时间"].ToString();
                    }
                    else
                    {
                        ac_cert = "未知";
                        ac_time = "未知";
                    }
                    dr = newDt.NewRow();
                    newDt.Rows.Add(dr);
                    // Each row holds "id#time#type" in column 0 and "status#sertype#orderno" in
                    // the operations column. GetOrderDetailRowData splits both back apart.
                    newDt.Rows[rowCount]["相片信息"] = dt.Rows[i]["图像号"].ToString() + "#" + ac_time + "#" + ac_cert;
                    newDt.Rows[rowCount]["冲印服务费"] = "-";
                    if (quantity > 0 && (quantity - freeCount) > 0)
                    {
                        newDt.Rows[rowCount]["冲印服务费"] = (quantity - freeCount) * PFee;
                        dcost = (quantity - freeCount) * PFee;
                    }

                    newDt.Rows[rowCount]["冲印数量"] = quantity != 0 ? quantity.ToString() : "-";
                    // Subtotal by service type: 01 is the unit price plus the print fee after free
                    // copies; 02 and 04 are quantity times print price; 03 is the add fee plus
                    // quantity times print price; any other type is 0. Type 03 with quantity 3 and
                    // the defaults gives 2 + 15 = 17.
                    if (dt.Rows[i]["服务类型"].ToString() == "01")
                    {
                        newDt.Rows[rowCount]["采集服务费"] = CFee;
                        total = CFee + dcost;
                    }
                    else if (dt.Rows[i]["服务类型"].ToString() == "02")
                    {
                        newDt.Rows[rowCount]["采集服务费"] = "-";
                        total = quantity * PFee;
                    }
                    else if (dt.Rows[i]["服务类型"].ToString() == "03")
                    {
                        newDt.Rows[rowCount]["采集服务费"] = AFee;
                        total = AFee + quantity * PFee;
                    }
                    else if (dt.Rows[i]["服务类型"].ToString() == "04")
                    {
                        newDt.Rows[rowCount]["采集服务费"] = "-";
                        total = quantity * PFee;
                    }
                    else
                    {
                        newDt.Rows[rowCount]["采集服务费"] = "-";
                        total = 0;
                    }
                    newDt.Rows[rowCount]["小计"] = total.ToString();
                    newDt.Rows[rowCount]["操作"] = statusStr + "#" + dt.Rows[i]["服务类型"].ToString() + "#" + orderno;
                    rowCount++;

                }
                if (newDt == null || newDt.Rows.Count <= 0)
                {
                    result = "0:订单信息不完整";
                    return;
                }

                // When mailing is y or left empty and no fee is stored, an area starting with the
                // three characters 广东省 gets 15 and any other gets 20. An area shorter than three
                // characters throws and ends in the catch.
                if (isSendStr == "y" || isSendStr == "")
                {
                    if (mailfee == 0)
                    {
                        if (addressStr.Substring(0, 3) == "广东省")
                        {
                            mailfee = 15;
                        }
                        else
                        {
                            mailfee = 20;
                        }
                    }
                }
                // The table comes from PrivateFun.GetTableHTML, with GetOrderDetailRowData as the
                // row renderer.
                result = "1:" + actualMoney + "@@" + mailfee + "@@" + PrivateFun.GetTableHTML(newDt, new PrivateFun.dlgGetRowHTML(GetOrderDetailRowData), false, "", true, false,100);
                
            }
            catch (Exception ex)
            {
                result = "0:" + ex.Message;
            }
            finally
            {
                if (dt != null) dt.Dispose();
                if (dt2 != null) dt2.Dispose();
                if (newDt != null) newDt.Dispose();
                if (xpdb != null) xpdb.Dispose();
                if (db != null) db.Dispose();
            }
        }

        //订单详情加载表格行处理
        private string GetOrderDetailRowData(DataRow dr)
        {
            // Renders one detail row for LoadOrderDetail's table. Column 0 becomes a picture block
            // with thumbnails and text, column 4 shows "0" as a dash, column 5 becomes the action
            // buttons, and the other columns are copied as plain cells.
            string HTML = "";
            string[] iArray = null;
            string dateTimeStr = "";
            string imgInfo = "";
            string opButtonHTML = "";
            string statusStr = "";
            string serviceType = "";
            string orderno = "";
            string info = dr[0].ToString();
            iArray = info.Split('#');
            string gotoURL = System.Configuration.ConfigurationManager.AppSettings["InterFaceWebPath"];
            // The same id-plus-key hash is sent as vcode on the image and download URLs and as
            // pcode on the receipt page URL.
            string vcode = StringUtils.MD5Encode(iArray[0] + "PHOTO_RECEIPT_KEY");

            statusStr = dr["操作"].ToString().Split('#')[0];
            serviceType = dr["操作"].ToString().Split('#')[1];
            orderno = dr["操作"].ToString().Split('#')[2];
            for (int i = 0; i < dr.ItemArray.Length; i++)
            {
                if (i == 0)//如果是证件信息列则处理
                {
                    // PrivateFun.GetPidYxq gives the receipt expiry date for the id. A date before
                    // today counts as expired here and replaces the buttons in column 5 with the
                    // expired label.
                    dateTimeStr = PrivateFun.GetPidYxq(iArray[0]).ToString("yyyy-MM-dd");
                    if (PrivateFun.GetPidYxq(iArray[0]) < DateTime.Today)
                    {
                        dateTimeStr += "<span class='red_w'></span>";
                    }
                    imgInfo = "<img class='sigleimg' src='' url='" + gotoURL + "showtemplate.aspx?pid=" + iArray[0] + "&vcode=" + vcode + "&width=75&height=47'/>";

                    // Ids starting with ZH show one template image and no receipt thumbnail or
                    // receipt-validity line; all other ids show the template plus a receipt
                    // thumbnail.
                    if (iArray[0].Substring(0, 2) != "ZH")
                    {
                        imgInfo = "<img src='' url='" + gotoURL + "showtemplate.aspx?pid=" + iArray[0] + "&vcode=" + vcode + "&width=75&height=47'/>";
                        imgInfo = imgInfo + "<img src='' url='" + gotoURL + "huizhithumbnail.aspx?pid=" + iArray[0] + "&vcode=" + vcode + "&width=75&height=47&nopid=yes'/>";
                    }
                    string pDVHTML = "";
                    if (iArray[0].Substring(0, 2) == "ZH")
                    {
                        pDVHTML = "padding-top:10px";
                    }
                    // Only orders in the ok state show the picture id. Other states mask it with
                    // asterisks and keep it in a hidden span.
                    if (statusStr == "ok")
                    {
                        HTML += "<td class='pitd'><div style='width:295px;diaplay:table-cell;'><div onmouseover='javascript:showPicTip(\"" + iArray[0] + "\",this);' onmouseout='javascript:hidePicTip();' url='" + gotoURL + "showphoto.aspx?pid=" + iArray[0] + "&vcode=" + vcode + "&ptype=getphoto'>" + imgInfo + "</div><div style='width:200px;" + pDVHTML + "'><p>图像号：" + iArray[0] + "</p><p>采集时间：" + iArray[1] + "</p><p>证件类型：" + iArray[2] + "</p>";
                    }
                    else
                    {
                        HTML += "<td class='pitd'><div style='width:295px;diaplay:table-cell;'><div onmouseover='javascript:showPicTip(\"" + iArray[0] + "\",this);' onmouseout='javascript:hidePicTip();' url='" + gotoURL + "showphoto.aspx?pid=" + iArray[0] + "&vcode=" + vcode + "&ptype=getphoto'>" + imgInfo + "</div><div style='width:200px;" + pDVHTML + "'><p>图像号：***************<span class='pidhidden' style='display:none;'>" + iArray[0] + "</span></p><p>采集时间：" + iArray[1] + "</p><p>证件类型：" + iArray[2] + "</p>";
                    }
                    if (iArray[0].Substring(0, 2) != "ZH")
                    {
                        HTML = HTML + "<p>回执有效期：" + dateTimeStr + "</p></div></div></td>";
                    }
                    else
                    {
                        HTML = HTML + "</div></div></td>";
                    }
                }
                else//如果不是则合并行
                {
                    // Index 4 is the 小计 subtotal column of LoadOrderDetail's table, so a subtotal
                    // of exactly "0" appears as a dash.
                    if (i == 4)//针对冲印数量为0的情况做处理
                    {
                        if (dr[i].ToString() == "0")
                        {
                            HTML += "<td>-</td>";
                        }
                        else
                        {
                            HTML = HTML + "<td>" + dr[i].ToString() + "</td>";
                        }
                    }
                    else if (i == 5)//处理操作列，针对不同的情况显示不同的按钮
                    {
                        if (PrivateFun.GetPidYxq(iArray[0]) < DateTime.Today)
                        {
                            HTML += "<td><span class='red_w'>已过期</span></td>";
                        }
                        else
                        {
                            opButtonHTML = "";
                            if (statusStr == "ok")
                            {
                                // For sertype 04, every button calls PayDealingFee with the order
                                // and picture ids instead of linking to a download. Other types
                                // link straight to the receipt, photo and template pages. ZH ids
                                // never get the receipt button.
                                if (serviceType == "04")
                                {
                                    if (iArray[0].Substring(0, 2) != "ZH")
                                    {
                                        opButtonHTML = "<a href='javascript:PayDealingFee(\"" + orderno + "\",\"" + iArray[0] + "\");' class='colorbtn opbtn blue'>打印回执</a>";
                                    }
                                    opButtonHTML += "<a href='javascript:PayDealingFee(\"" + orderno + "\",\"" + iArray[0] + "\");' class='colorbtn opbtn green'>下载相片</a>" + "<a href='javascript:PayDealingFee(\"" + orderno + "\",\"" + iArray[0] + "\");' class='colorbtn opbtn purple'>下载模版</a>";
                                }
                                else
                                {
                                    if (iArray[0].Substring(0, 2) != "ZH")
                                    {
                                        opButtonHTML = "<a href='javascript:showhuizhi(\"" + gotoURL + "huizhi.aspx?pid=" + iArray[0] + "&pcode=" + vcode + "\");' class='colorbtn opbtn blue'>打印回执</a>";
                                    }
                                    opButtonHTML += "<a href='" + gotoURL + "downloadphoto.aspx?pid=" + iArray[0] + "&vcode=" + vcode + "' class='colorbtn opbtn green'>下载相片</a>" + "<a href='" + gotoURL + "downloadtemplate.aspx?pid=" + iArray[0] + "&vcode=" + vcode + "' class='colorbtn opbtn purple'>下载模版</a>";
                                }
                            }
                            else
                            {
                                opButtonHTML = "-";
                            }
                            HTML = HTML + "<td>" + opButtonHTML + "</td>";
                        }
                    }
                    else
                    {
                        HTML = HTML + "<td>" + dr[i].ToString() + "</td>";
                    }
                }
            }
            return HTML;
        }

        //取消订单
        private void CancelOrder(string orderno)
        {
            // Cancels one of the caller's orders by setting order_status to '9'. Only statuses '0'
            // and '2' (the unpaid and unreviewed labels) qualify, and the answer echoes the order
            // number on success.
            OracleDB db = null;
            string sql = "";
            DataTable dt = new DataTable();
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select order_status,user_id from x_kddd where order_number='" + SqlEscape(orderno) + "'";
                dt = db.RunSqlGetDataTable(sql);
                if (dt.Rows.Count <= 0 || dt.Rows[0]["user_id"].ToString() != userID)//只能取消自己的订单
                {
                    result = "0:订单号不存在";
                    return;
                }
                else if (dt.Rows[0][0].ToString() != "0" && dt.Rows[0][0].ToString() != "2")
                {
                    result = "0:订单已生效，不能取消";
                    return;
                }
                else
                {
                    sql = "update x_kddd set order_status='9' where order_number='" + SqlEscape(orderno) + "'";
                    db.RunSql(sql);
                    result = "1:" + orderno;
                }
            }
            catch
            {
                result = "0:订单取消失败";
            }
            finally
            {
                if (db != null) db.Dispose();
                dt.Dispose();
            }
        }

        //删除订单
        private void DeleteOrder(string orderno)
        {
            // Soft-deletes one of the caller's cancelled orders by setting order_status to 'd',
            // which LoadOrderList and PhotoSearch filter out. Orders in any other state are
            // refused. The update runs in a transaction that is rolled back on error.
            OracleDB db = null;
            string sql = "";
            DataTable dt = new DataTable();
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select order_status,pay_number,user_id from x_kddd where order_number='" + SqlEscape(orderno) + "'";
                dt = db.RunSqlGetDataTable(sql);
                if (dt.Rows.Count <= 0 || dt.Rows[0]["user_id"].ToString() != userID)//只能删除自己的订单
                {
                    result = "0:订单号不存在";
                    return;
                }
                if (dt.Rows[0]["order_status"].ToString() != "9")
                {
                    result = "0:订单已生效，不能删除";
                    return;
                }
                db.BeginTransaction();

                sql = "update x_kddd set order_status='d' where order_number='" + SqlEscape(orderno) + "'";
                db.RunSql(sql);
                db.Commit();
                result = "1:" + orderno;
            }
            catch(Exception ex)
            {
                db.RollBack();
                result = "0:" + ex.Message;
            }
            finally
            {
                if (dt != null) dt.Dispose();
                if (db != null) db.Dispose();
            }
        }

        //进入个人中心交易记录栏
        private void GetFunDetail()
        {
            // Lists the session user's settled payment records (status '1'), most recently
            // accepted first, as an HTML table from PrivateFun.GetTableHTML with the default row
            // renderer.
            OracleDB db = null;
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                // order_type codes map to labels, among them top-up for 'C', order payment for 'p'
                // and refund for 'd'. Amounts get a leading minus except for 'C' and 'd', and
                // amounts below 1 get a leading 0, so a value rendered as .5 shows as 0.5.
                string sql = "select to_char(ordertimeaccept,'yyyy-mm-dd hh24:mi:ss') as 时间,(case order_type when '0' then '相片存储' when '1' then '相片下载' when '2' then '补打回执'  when '3' then '相片采集' when '4' then '相片冲印' when 'C' then '账户充值' when 'p' then '订单支付' when 't' then '证照添加' when 'b' then '补款' when 'd' then '退款' else '未知' end) as 操作类型, (case order_type when 'C' then '' when 'd' then '' else '-' end)||(case when amountaccept<1 then '0'||to_char(amountaccept) else to_char(amountaccept) end) as 金额 from e_pay_order where user_id='" + Session["uid"].ToString() + "' and status='1' order by ordertimeaccept desc";
                DataTable dt = db.RunSqlGetDataTable(sql);
                result = "1:" + PrivateFun.GetTableHTML(dt, new PrivateFun.dlgGetRowHTML(PrivateFun.getRowHTMLdefault), false, "", true, true, 15);
            }
            catch
            {
                result = "0:数据获取失败";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }

        //获取地址列表
        private void GetAddressInfo()
        {
            // Answers the session user's addresses, default first, as "1:" followed by records
            // separated by "##". Within a record, nine fields are separated by '&': receiver,
            // province, city, address, postcode, phone, email, default flag and seq_id. No rows
            // gives code 2.
            OracleDB db = null;
            DataTable dt = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select receiver as 收件人,province as 省,city as 市,address as 地区,postcode as 邮政,phone as 手机,email as 邮箱,defad as 默认,seq_id as 地址ID from e_exp_address where user_id=" + Session["uid"].ToString() + " order by defad desc";
                dt = db.RunSqlGetDataTable(sql);

                if (!(dt.Rows.Count > 0))
                {
                    result = "2:没有数据";
                    return;
                }
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (i != 0)
                    {
                        sb.Append("##");
                    }
                    sb.Append(dt.Rows[i]["收件人"].ToString());
                    sb.Append("&");
                    sb.Append(dt.Rows[i]["省"].ToString());
                    sb.Append("&");
                    sb.Append(dt.Rows[i]["市"].ToString());
                    sb.Append("&");
                    sb.Append(dt.Rows[i]["地区"].ToString());
                    sb.Append("&");
                    sb.Append(dt.Rows[i]["邮政"].ToString());
                    sb.Append("&");
                    sb.Append(dt.Rows[i]["手机"].ToString());
                    sb.Append("&");
                    sb.Append(dt.Rows[i]["邮箱"].ToString());
                    sb.Append("&");
                    sb.Append(dt.Rows[i]["默认"].ToString());
                    sb.Append("&");
                    sb.Append(dt.Rows[i]["地址ID"].ToString());
                }
                result = "1:" + sb.ToString();
            }
            catch
            {
                result = "0:系统出错";
            }
            finally
            {
                if (dt != null) dt.Dispose();
                if (db != null) db.Dispose();
            }
        }

        //保存地址
        private void SaveAddress(string info)
        {
            // info must have exactly eight '#' fields: receiver, province, city, address,
            // postcode, phone, email and default flag. The insert and the clearing of older
            // defaults share one transaction, and the answer echoes info with the new seq_id
            // appended after '#'.
            string[] iArray = info.Split('#');
            if (!(iArray.Length == 8))
            {
                result = "0:缺少值";
                return;
            }
            OracleDB db = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                db.BeginTransaction();
                // The id is fetched first so it can be written into the row and excluded from the
                // default reset below.
                string newSeqID = db.RunSqlGetDataTable("select seq_torlatec_expid.nextval from dual").Rows[0][0].ToString();
                sql = "insert into e_exp_address (seq_id,user_id,receiver,province,city,address,postcode,phone,email,defad) values(" + newSeqID + "," + Session["uid"].ToString() + ",'{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')";
                sql = string.Format(sql, SqlEscape(iArray[0]), SqlEscape(iArray[1]), SqlEscape(iArray[2]), PrivateFun.ReplaceSpecialChar(iArray[3]), SqlEscape(iArray[4]), SqlEscape(iArray[5]), SqlEscape(iArray[6]), SqlEscape(iArray[7]));
                db.RunSql(sql);
                // A default flag of "1" clears the flag on every other address of the user,
                // leaving the new one as the only default.
                if (iArray[7] == "1")
                {
                    sql = "update e_exp_address set defad='0' where user_id=" + Session["uid"].ToString() + " and defad='1' and seq_id!='" + newSeqID + "'";
                    db.RunSql(sql);
                }
                db.Commit();
                result = "1:" + info+"#"+newSeqID;
            }
            catch
            {
                db.RollBack();
                result = "0:地址保存失败";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }

        //修改地址
        private void ModifyAddress(string info)
        {
            // Takes the same eight fields as SaveAddress plus seq_id as the ninth. Only a row with
            // that seq_id and the session user's id is updated, and a "1" flag again clears the
            // other defaults in the same transaction.
            string[] iArray = info.Split('#');
            if (!(iArray.Length == 9))
            {
                result = "0:缺少值";
                return;
            }
            OracleDB db = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                db.BeginTransaction();
                sql = "update e_exp_address set receiver='{0}',province='{1}',city='{2}',address='{3}',postcode='{4}',phone='{5}',email='{6}',defad='{7}' where user_id={8} and seq_id='{9}'";
                sql = string.Format(sql, SqlEscape(iArray[0]), SqlEscape(iArray[1]), SqlEscape(iArray[2]), PrivateFun.ReplaceSpecialChar(iArray[3]), SqlEscape(iArray[4]), SqlEscape(iArray[5]), SqlEscape(iArray[6]), SqlEscape(iArray[7]), Session["uid"].ToString(), SqlEscape(iArray[8]));
                db.RunSql(sql);
                if (iArray[7] == "1")
                {
                    sql = "update e_exp_address set defad='0' where user_id=" + Session["uid"].ToString() + " and defad='1' and seq_id!='" + SqlEscape(iArray[8]) + "'";
                    db.RunSql(sql);
                }
                db.Commit();
                result = "1:" + info;
            }
            catch
            {
                db.RollBack();
                result = "0:地址修改失败";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }

        //选择其他地址
        private void ChooseOtherAd()
        {
            // Builds a picker of the caller's addresses, default first, then by seq_id. The first
            // entry gets the radiodeact class and the rest radiodefault, and each span id is a
            // field name followed by the seq_id.
            OracleDB db = null;
            DataTable dt = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select * from e_exp_address where user_id=" + userID + " order by defad desc,seq_id asc";
                dt = db.RunSqlGetDataTable(sql);

                if (!(dt.Rows.Count > 0))
                {
                    result = "0:没有地址信息";
                    return;
                }
                StringBuilder sb = new StringBuilder();
                string content = "";
                string radioHtml = "";
                string seq_id = "";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    seq_id = dt.Rows[i]["seq_id"].ToString();
                    if (i == 0)
                    {
                        radioHtml = "radiodeact";
                    }
                    else
                    {
                        radioHtml = "radiodefault";
                    }
                    sb.Append("<div class='otheradList'>");
                    sb.Append("<div><a href='javascript:OtherGroupCheck(\"" + seq_id + "\");' id='" + seq_id + "' class='othergroup " + radioHtml + "'></a></div>");
                    content = "<div><p><span id='receiverSpan" + seq_id + "'>{0}</span>，<span id='provinceSpan" + seq_id + "'>{1}</span>，<span id='citySpan" + seq_id + "'>{2}</span>，<span id='addressSpan" + seq_id + "'>{3}</span>，<span id='postcodeSpan" + seq_id + "'>{4}</span></p><p><span id='phoneSpan" + seq_id + "'>{5}</span>，<span id='emailSpan" + seq_id + "'>{6}</span></p></div>";
                    // Eight values are passed but the template uses only placeholders 0 to 6, and
                    // string.Format ignores the extra seq_id argument.
                    content = string.Format(content, dt.Rows[i]["receiver"].ToString(), dt.Rows[i]["province"].ToString(), dt.Rows[i]["city"].ToString(), dt.Rows[i]["address"].ToString(), dt.Rows[i]["postcode"].ToString(), dt.Rows[i]["phone"].ToString(), dt.Rows[i]["email"].ToString(), dt.Rows[i]["seq_id"].ToString());
                    sb.Append("<div>" + content + "</div>");
                    sb.Append("</div>");
                }
                sb.Append("<div style='width:900px;'><a href='javascript:Confirm();' class='colorbtn saveAdBtn' style='display:block;'>确定</a></div>");
                result = "1:" + sb.ToString();
            }
            catch
            {
                result = "0:数据加载失败";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }

        //设置默认地址
        private void SetDefaultAd(string seq_id)
        {
            // Clears every default flag of the session user and then sets it on seq_id, both in
            // one transaction. A seq_id that matches none of the user's rows still commits,
            // leaving the user with no default.
            OracleDB db = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                db.BeginTransaction();
                sql = "update e_exp_address set defad='0' where user_id=" + Session["uid"].ToString() + " and defad='1'";
                db.RunSql(sql);
                sql = "update e_exp_address set defad='1' where user_id=" + Session["uid"].ToString() + " and seq_id='" + SqlEscape(seq_id) + "'";
                db.RunSql(sql);
                db.Commit();
                result = "1:" + seq_id;
            }
            catch
            {
                db.RollBack();
                result = "0:设置失败";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }

        //删除地址
        private void DelAddress(string seq_id)
        {
            // Deletes the address only when it belongs to the session user. The answer reports
            // success whether or not a row matched, because the affected count is not checked.
            OracleDB db = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "delete from e_exp_address where user_id=" + Session["uid"].ToString() + " and seq_id='" + SqlEscape(seq_id) + "'";
                db.RunSql(sql);
                result = "1:" + seq_id;
            }
            catch
            {
                result = "0:删除失败";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }

        //下单成功发送邮件
        private void SubmitOrderOK(string orderno, string email)
        {
            // Session["submitOK"] remembers the last order number mailed in this session, so
            // asking again for the same order answers success without sending. It is set before
            // the call, so a failed send also counts.
            if (Session["submitOK"] != null)
            {
                if (Session["submitOK"].ToString() == orderno)
                {
                    result = "1:发送成功";
                    return;
                }
            }
            Session["submitOK"] = orderno;
            try
            {
                SendEmailWS.sendemail_ws es = new sendemail_ws();
                es.Url = ConfigurationManager.AppSettings["EmailUrl"].ToString();
                result = es.SendSubmitOrderEmail(orderno, email);
                // A web service answer starting with "1" counts as sent. An empty answer throws in
                // Substring and gets the error answer from the catch.
                if (result.Substring(0, 1) == "1")
                {
                    result = "1:发送成功";
                }
                else
                {
                    result = "0:发送失败";
                }

            }
            catch
            {
                result = "0:发送出错";
            }
        }

        //发送电子相片
        private void SendElecPhoto(string orderno)
        {
            // The answer from PrivateFun.SendElecPhoto becomes the response text unchanged.
            result = PrivateFun.SendElecPhoto(orderno);
        }

        //参与调查
        private void InsSuggestion(string answer, string channel, string chooseR, string satisfaction, string serviceTime, string service, string problemList, string improveList)
        {
            // Stores one survey answer for the current user id, which may be empty, under an id
            // made of today's yyyyMMdd and the next value of seq_torlatec_sn. Each text goes
            // through PrivateFun.ReplaceSpecialChar first.
            OracleDB db = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select seq_torlatec_sn.nextval from dual";
                string seqid = System.DateTime.Now.ToString("yyyyMMdd") + db.RunSqlGetDataTable(sql).Rows[0][0].ToString();

                answer = PrivateFun.ReplaceSpecialChar(answer);
                channel = PrivateFun.ReplaceSpecialChar(channel);
                chooseR = PrivateFun.ReplaceSpecialChar(chooseR);
                satisfaction = PrivateFun.ReplaceSpecialChar(satisfaction);
                serviceTime = PrivateFun.ReplaceSpecialChar(serviceTime);
                service = PrivateFun.ReplaceSpecialChar(service);
                // The list parameters arrive from repeated form keys, which ASP.NET joins with
                // commas. Removing the commas concatenates the choices, so a value that reaches
                // this line as "1,3" is stored as "13"; a missing list is stored as empty.
                if (problemList != null)
                {
                    problemList = PrivateFun.ReplaceSpecialChar(problemList);
                    problemList = problemList.Replace(",", "");
                }
                else { problemList = ""; }
                if (improveList != null)
                {
                    improveList = PrivateFun.ReplaceSpecialChar(improveList);
                    improveList = improveList.Replace(",", "");
                }
                else { improveList = ""; }
                // Column mapping: satisfaction goes to discontent, service to serviceneed and
                // chooseR to choosereason.
                sql = "insert into torlatec_survey (seqid,user_id,answer,channel,choosereason,discontent,serviceneed,problemlist,improvelist,servicetime) values('" + seqid + "','" + userID + "','" + answer + "','" + channel + "','" + chooseR + "','" + satisfaction + "','" + service + "','" + problemList + "','" + improveList + "','" + serviceTime + "')";
                db.RunSql(sql);
                result = "1:保存成功";
            }
            catch
            {
                result = "0:保存失败";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }

        //获取购物车商品个数
        private void GetShoppingCarGoodsNumber(string user_id)
        {
            // Counts cart entries for the user_id given in the request whose upload qualifies:
            // check_result 合格, a pre-check pass in check mode 1, or checked '1' in any mode other
            // than 1. The answer is "1:count".
            OracleDB db = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select count(*) from torlatec_shoppingcar s,u_upload_auto u where s.user_id='" + SqlEscape(user_id) + "' and s.picture_id=u.picture_id and ((u.check_result='合格') or (u.check_result='预审合格' and u.check_mode='1') or (u.checked='1' and u.check_mode!='1'))";
                string count = db.RunSqlGetDataTable(sql).Rows[0][0].ToString();
                result = "1:" + count;
            }
            catch
            {
                result = "0:失败";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }

        //回执专用验证
        private void ReceiptCheck(string pidList)
        {

            // Describes a set of pictures for a receipt. pidList is '#'-separated, and each
            // picture found adds its province, city and certificate name, joined with a full-width
            // comma. Ids with no upload row are simply absent, and the entries follow the query's
            // unsorted order.
            OracleDB db = null;
            string sql = "";
            DataTable dt = null;
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = @"select picture_id as 图像号,t.mc as 证件名称,u.province as 省份,u.city as 城市 from u_upload_auto u,u_cert_type t where picture_id in ('" + string.Join("','", SqlEscape(pidList).Split('#')) + @"') and u.zjlx=t.dm ";
                dt = db.RunSqlGetDataTable(sql);
                string vkHTML = "";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // When province and city are equal, the province is blanked so the name prints
                    // once; X and X give X.
                    if (dt.Rows[i]["省份"].ToString() == dt.Rows[i]["城市"].ToString())
                        dt.Rows[i]["省份"] = "";
                    if (string.IsNullOrEmpty(vkHTML))
                    {
                        vkHTML += dt.Rows[i]["省份"].ToString() + dt.Rows[i]["城市"].ToString() + " " + dt.Rows[i]["证件名称"];
                    }
                    else
                    {
                        vkHTML += "，" + dt.Rows[i]["省份"] + dt.Rows[i]["城市"] + " " + dt.Rows[i]["证件名称"];
                    }
                }

                result = "1:" + vkHTML;

            }
            catch (Exception ex)
            {
                result = "0:" + ex.Message;

            }
            finally
            {
                if (dt != null) dt.Dispose();
                if (db != null) db.Dispose();
            }
        }

        //图像号查询
        private void Search(string Pid, string Pwd)
        {
            // Looks up one photo by id and query password and answers "1:" with six '#'-joined
            // parts: the id, the template image URL, the receipt thumbnail URL, an HTML summary,
            // the print template page and the receipt page. It follows PhotoSearch's lookup,
            // password and expiry rules, without the channel and ownership checks.
            OracleDB db = null;
            OracleDB tmpdb = null;
            DataTable dt = null;
            string sql = "";
            try
            {
                int validDays = PrivateFun.GetPictureYxq(Pid);
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                tmpdb = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);
                sql = "select picture_id as 图像号,t.mc as 证件名称,to_char(check_time,'yyyy-mm-dd hh24:mi:ss') as 采集时间,to_char(check_time+" + validDays.ToString() + ",'yyyy-mm-dd') as 有效期,c.xpbz as 相片标志,c.zjlx as 证件代码 from  u_check_info c, u_cert_type t where c.zjlx=t.dm and picture_id ='" + SqlEscape(Pid) + "' and c.checked='1' and c.check_mode='0'";

                dt = db.RunSqlGetDataTable(sql);
                // Uses the same archive fallback as PhotoSearch: the month table counts only when
                // u_xp for that month also has the id.
                if (!(dt.Rows.Count > 0))//如果没有新的 则检索旧的
                {
                    sql = "select picture_id as 图像号,c.zjlx as 证件代码,t.mc as 证件名称,to_char(check_time,'yyyy-mm-dd hh24:mi:ss') as 采集时间,to_char(check_time+" + validDays.ToString() + ",'yyyy-mm-dd') as 有效期,c.xpbz as 相片标志,c.zjlx as 证件代码 from  u_check_info_" + PrivateFun.GetPictureMonth(Pid) + " c, u_cert_type t where c.zjlx=t.dm and picture_id ='" + SqlEscape(Pid) + "' and c.checked='1' and c.check_mode='0'";
                    try
                    {
                        dt = tmpdb.RunSqlGetDataTable(sql);
                        sql = "select picture_id from u_xp_" + PrivateFun.GetPictureMonth(Pid) + " where picture_id='" + SqlEscape(Pid) + "'";
                        if (!(tmpdb.RunSqlGetDataTable(sql).Rows.Count > 0))
                        {
                            dt = new DataTable();
                        }
                    }
                    catch { dt = new DataTable(); }
                }

                if (!(dt.Rows.Count > 0))
                {
                    result = "0:没有该图像号的数据";
                    return;
                }
                // The password check runs before the expiry check, so a wrong password is reported
                // even for an expired photo.
                if (Pwd != DateTime.Parse(dt.Rows[0]["采集时间"].ToString()).ToString("hhmmss") && Pwd != DateTime.Parse(dt.Rows[0]["采集时间"].ToString()).ToString("HHmmss"))
                {
                    if (PictureIdInfo.GetPicturePwd(Pid) != Pwd)
                    {
                        result = "0:您输入的查询密码不正确";
                        return;
                    }
                }
                int n = Convert.ToInt32(PrivateFun.GetPictureDate(Pid));
                DateTime today = DateTime.Today;
                today = today.AddDays(-validDays);
                if (n < Convert.ToInt32(today.ToString("yyMMdd")))
                {
                    result = "0:您的电子相片已过期";
                    return;
                }
                // Every generated URL carries vcode, the StringUtils.MD5Encode of the id plus a
                // fixed key. All point at the InterFaceWebPath setting except the print template
                // page, which is relative.
                string vcode = StringUtils.MD5Encode(Pid + "PHOTO_RECEIPT_KEY");
                string gotoURL = System.Configuration.ConfigurationManager.AppSettings["InterFaceWebPath"];
                string photoUrl = gotoURL + "showtemplate.aspx?pid=" + Pid + "&vcode=" + vcode + "&width=210&height=125";
                string huizhiUrl = gotoURL + "huizhithumbnail.aspx?pid=" + Pid + "&vcode=" + vcode + "&width=210&height=125";
                string contentStr = "<p>图 像 号：" + Pid + "</p>" +
                  "<p>采集时间：" + dt.Rows[0]["采集时间"] + "</p>" +
                  "<p>证件类型：" + dt.Rows[0]["证件名称"] + "</p>" +
                  "<p>回执有效期：至:" + dt.Rows[0]["有效期"] + "</p>";
                string tempUrl = "PrintTemplate.aspx?pid=" + Pid + "&vcode=" + vcode;
                string printurl = gotoURL + "huizhi.aspx?pid=" + Pid + "&pcode=" + vcode; 
                result = "1:" + Pid + "#" + photoUrl + "#" + huizhiUrl + "#" + contentStr + "#" + tempUrl + "#" + printurl;
            }
            catch (Exception ex)
            {
                // Errors go up to Page_Load, whose catch writes "0:" with the message.
                throw ex;
            }
            finally
            {
                if (dt != null) dt.Dispose();
                if (db != null) db.Dispose();
                if (tmpdb != null) tmpdb.Dispose();
            }
        }

        //个人信息检查
        private void PerInfoCheck(string cType, string pVal)
        {
            // Checks whether a user name (un), phone (ph) or email is already taken. The column is
            // picked from those three fixed names and any other cType is refused; a taken value
            // answers 0 and a free one answers 1.
            OracleDB db = null;
            string sql = "";
            string col = "";
            string tip = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                if (cType == "un")
                {
                    col = "user_name";
                    tip = "用户名";
                }
                else if (cType == "ph")
                {
                    col = "phone";
                    tip = "手机号";
                }
                else if (cType == "email")
                {
                    col = "email";
                    tip = "邮箱号";
                }
                else
                {
                    result = "0:没有该检测类型";
                    return;
                }
                sql = "select user_name from e_user where " + col + "='" + PrivateFun.ReplaceSpecialChar(pVal) + "'";
                if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                {
                    result = "0:该" + tip + "已存在";
                }
                else
                {
                    result = "1:" + tip + "不存在";
                }

            }
            catch
            {
                result = "0:检测出错";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }

        //修改个人信息
        private void SavePerInfo(string info)
        {
            // info must have exactly seven '#' fields: user_name, xm, xb, birthday as yyyy-mm-dd,
            // province, city and address. The session user's row is updated and Session["uname"]
            // takes the new user name. A badly formatted birthday makes to_date fail, and the
            // answer is the update-failed text.
            string[] iArray = info.Split('#');
            if (!(iArray.Length == 7))
            {
                result = "0:缺少参数";
                return;
            }
            OracleDB db = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "update e_user set user_name='" + SqlEscape(iArray[0]) + "',xm='" + SqlEscape(iArray[1]) + "',xb='" + SqlEscape(iArray[2]) + "',birthday=to_date('" + SqlEscape(iArray[3]) + "','yyyy-mm-dd'),province='" + SqlEscape(iArray[4]) + "',city='" + SqlEscape(iArray[5]) + "',address='" + PrivateFun.ReplaceSpecialChar(iArray[6]) + "' where user_id=" + Session["uid"].ToString();
                db.RunSql(sql);
                Session["uname"] = iArray[0];
                result = "1:更新成功";
            }
            catch
            {
                result = "0:更新失败";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }

        //修改密码
        private void ChangePassword(string oldPwd, string newPwd)
        {
            // The session uid is read before the try, so a missing session throws to Page_Load,
            // which answers 0 with the message.
            OracleDB db = null;
            string sql = "";
            string uid = Session["uid"].ToString();
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select user_pwd from e_user where user_id='" + uid + "'";
                DataTable dt = db.RunSqlGetDataTable(sql);
                // When no row exists for the uid, nothing is written and the answer stays the
                // unknown-error text set by Page_Load.
                if (dt.Rows.Count > 0)
                {
                    // The stored value is compared with the upper-cased StringUtils.MD5Encode of
                    // the old password, and only a match allows the new hash to be written.
                    if (StringUtils.MD5Encode(oldPwd).ToUpper() != dt.Rows[0][0].ToString())
                    {
                        result = "0:原密码不正确";
                        return;
                    }
                    sql = "update e_user set user_pwd='" + StringUtils.MD5Encode(newPwd) + "' where user_id='" + uid + "'";
                    db.RunSql(sql);
                    result = "1:密码修改成功";
                    return;
                }
            }
            catch
            {
                result = "0:密码修改失败";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }
        #endregion

        //事件区域
        #region"事件区域"
        protected void Page_Load(object sender, EventArgs e)
        {
            // Entry point of every request. It validates the type parameter, copies the session
            // user into userID and dispatches on the upper-cased type to one handler. It always
            // writes result and ends the response, with any exception reported as "0:" plus its
            // message.
            try
            {
                result = "0:未知错误";
                if (string.IsNullOrEmpty(Request.QueryString["type"]))
                {
                    throw new Exception("没有选择参数类型");
                }
                if (Session["uid"] != null && Session["uid"].ToString() != "")
                {
                    userID = Session["uid"].ToString();
                }
                // Type matching ignores case. Handlers read either Request.QueryString, which
                // looks only at the URL, or Request[...], which in ASP.NET searches the query
                // string, form, cookies and server variables in turn.
                switch (Request.QueryString["type"].ToUpper())
                {
                    case "EMAILREGIST":
                        EmailRegist(Request.QueryString["email"], Request.QueryString["uid"]);
                        break;
                    case "JCJG":
                        PhCheckResult(Request.QueryString["pid"]);
                        break;
                    case "GNO":
                        // preOrderID is declared in this section, but C# scopes it to the whole
                        // switch block. Each section that uses it assigns it first: 14 for order
                        // and order-payment numbers, 15 for top-ups.
                        string preOrderID = "14";
                        GenerateOrderNo(Request.QueryString["info"], Request["paysign"], preOrderID);
                        break;
                    case "FKQR":
                        FKQR(Request["orderno"], Request["optype"]);
                        break;
                    case "TXCX":       //查询
                        PhotoSearch(Request["info"]);
                        break;
                    case "ORDERLISTPAY":
                        preOrderID = "14";
                        OrderListPay(Request["orderno"], preOrderID);
                        break;
                    case "ADDTOORDERLIST":
                        AddToOrderList(Request["pid"]);
                        break;
                    case "LOADORDERLIST":
                        LoadOrderList(Request["loadsign"]);
                        break;
                    case "LOADORDERDETAIL":
                        LoadOrderDetail(Request["orderno"]);
                        break;
                    case "QXDD":
                        CancelOrder(Request["orderno"]);
                        break;
                    case "DELETEORDER":
                        DeleteOrder(Request["orderno"]);
                        break;
                    case "GETFUNDETAIL":
                        GetFunDetail();
                        break;
                    case "GETADINFO":
                        GetAddressInfo();
                        break;
                    case "SAVEADDRESS":
                        SaveAddress(Request["info"]);
                        break;
                    case "MODIFYADDRESS":
                        ModifyAddress(Request["info"]);
                        break;
                    case "CHOOSEOTHERAD":
                        ChooseOtherAd();
                        break;
                    case "SETDEFAD":
                        SetDefaultAd(Request["seq_id"]);
                        break;
                    case "DELAD":
                        DelAddress(Request["seq_id"]);
                        break;
                    case "PWDCHANGE":
                        ChangePassword(Request["oldpwd"], Request["newpwd"]);
                        break;
                    case "PERINFOCHECK":
                        PerInfoCheck(Request["cType"], Request["pVal"]);
                        break;
                    case "SAVEPERINFO":
                        SavePerInfo(Request["info"]);
                        break;
                    case "RECHARGE":
                        preOrderID = "15";
                        Recharge(preOrderID, Request.QueryString["fee"]);
                        break;
                    case "SUBMITORDEROK":
                        // The email argument is always empty from this call site.
                        SubmitOrderOK(Request["orderno"], "");
                        break;
                    case "ELECPHOTO":
                        SendElecPhoto(Request["orderno"]);
                        break;
                    case "SUGGESTION":
                        InsSuggestion(Request["answer"], Request["channelTxt"], Request["crTxt"], Request["satisfactionTxt"], Request["serviceTime"], Request["serviceTxt"], Request["problemList[]"], Request["improveList[]"]);
                        break;
                    case "GETSHOPPINGCARGOODSNUMBER":
                        GetShoppingCarGoodsNumber(Request["user_id"]);
                        break;
                    case "RECEIPTCHECK":
                        ReceiptCheck(Request["pidlist"]);
                        break;
                    case "SEARCH":
                        Search(Request["pid"], Request["pwd"]);
                        break;
                    case "LOGOUT":
                        // Logout only clears the session; cookies such as o_list and uniquesign
                        // stay as they are.
                        Session.Clear();
                        result = "1:退出成功";
                        break;
                    default:
                        throw new Exception("参数类型不正确");
                }
            }
            catch (Exception ex)
            {
                result = "0:"+ex.Message;
            }
            // Writing and ending here runs after the catch, so even a failed request returns a
            // one-line code:message body.
            Response.Write(result);
            Response.End();

        }

        //生成预下单订单
        private void GenerateOrderNo(string info, string paysign, string preOrderID)
        {
            // Creates an order through the interface web service. It fills a fixed XML request
            // from the '#'-separated info and the picture list from PrivateFun.LoadPicCookies,
            // sends it with SoftwareInterface, and on code 1 answers "1:orderno#payno#HASH" with
            // the hash upper-cased.
            try
            {
                string funType = "GenerateOrder";
                string requestXml = "<?xml version=\"1.0\" encoding=\"gb2312\" ?><request><head><type>" + funType + "</type><soft>web</soft><info></info></head><body><checkcode></checkcode><softtype></softtype><clientname></clientname><preorderid></preorderid><paysign></paysign><user_id></user_id><email></email><phone></phone><receiver></receiver><to_area></to_area><to_address></to_address><ismail></ismail><postcode></postcode><mailfee></mailfee><remarks></remarks><total_money></total_money><status></status><picturelist></picturelist></body></request>";

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(requestXml);
                string[] strArray = info.Split('#');//拆分数据
                string softType = "2"; //互联网
                string clientName = "WEB";
                string email = "";
                string phone = "";
                string receiver = "";
                string to_area = "";
                string to_address = "";
                string isMail = "n";
                string postcode = "";
                string mailfee = "0";
                string remarks = "";
                string totalmoney = "0";
                string status = "0";
                // There are two info layouts. When the first field is 1 (no mailing), it is email,
                // total and remarks. Otherwise it is receiver, phone, area, address, email, total,
                // remarks, postcode and mail fee, with ismail set to y. Fewer fields than the
                // layout needs throw and end in the catch.
                if (strArray[0] == "1")
                {
                    email = strArray[1];
                    totalmoney = strArray[2];
                    isMail = "n";
                    mailfee = "0";
                    remarks = StringUtils.XmlEncode(strArray[3]);
                }
                else
                {
                    email = strArray[5];
                    receiver = StringUtils.XmlEncode(strArray[1]);
                    phone = strArray[2];
                    to_area = StringUtils.XmlEncode(strArray[3]);
                    to_address = StringUtils.XmlEncode(strArray[4]);
                    totalmoney = strArray[6];
                    remarks = StringUtils.XmlEncode(strArray[7]);
                    postcode = strArray[8];
                    isMail = "y";
                    mailfee = strArray[9];
                }

                // The head info field signs the request with StringUtils.MD5Encode of the function
                // name, a fixed key and the random 12-character check code, which is also sent in
                // body/checkcode.
                string chkcode = PrivateFun.GetRandomNumberString(12);
                xmlDoc.SelectSingleNode("//head/info").InnerText = StringUtils.MD5Encode(funType + "VERIFY_CODE_KEY" + chkcode);
                xmlDoc.SelectSingleNode("//body/checkcode").InnerText = chkcode;
                xmlDoc.SelectSingleNode("//body/softtype").InnerText = softType;
                xmlDoc.SelectSingleNode("//body/clientname").InnerText = clientName;
                xmlDoc.SelectSingleNode("//body/preorderid").InnerText = preOrderID;
                xmlDoc.SelectSingleNode("//body/paysign").InnerText = paysign;
                xmlDoc.SelectSingleNode("//body/user_id").InnerText = userID;
                xmlDoc.SelectSingleNode("//body/email").InnerText = email;
                xmlDoc.SelectSingleNode("//body/phone").InnerText = phone;
                xmlDoc.SelectSingleNode("//body/receiver").InnerText = receiver;
                xmlDoc.SelectSingleNode("//body/to_area").InnerText = to_area;
                xmlDoc.SelectSingleNode("//body/to_address").InnerText = to_address;
                xmlDoc.SelectSingleNode("//body/ismail").InnerText = isMail;
                xmlDoc.SelectSingleNode("//body/postcode").InnerText = postcode;
                xmlDoc.SelectSingleNode("//body/mailfee").InnerText = mailfee;
                xmlDoc.SelectSingleNode("//body/remarks").InnerText = remarks;
                xmlDoc.SelectSingleNode("//body/total_money").InnerText = totalmoney;
                xmlDoc.SelectSingleNode("//body/status").InnerText = status;
                // The picture entries come from PrivateFun.LoadPicCookies for this page and
                // paysign. Each becomes a picture element with the value as its number attribute
                // and the key as its text, and an empty set stops the order.
                Dictionary<string, string> data = PrivateFun.LoadPicCookies(this, paysign, "");
                if (!(data.Count > 0))
                    throw new Exception("获取图像信息出错");

                string picHTML = "";
                foreach (KeyValuePair<string, string> kav in data) //循环默认参数列表
                {
                    picHTML += "<picture number=\"" + kav.Value + "\">" + kav.Key + "</picture>";
                }

                xmlDoc.SelectSingleNode("//body/picturelist").InnerXml = picHTML;
                InterfaceWS.torlatec_ws ws = new InterfaceWS.torlatec_ws();
                ws.Url = System.Configuration.ConfigurationManager.AppSettings["InterFaceWervicePath"].ToString();
                string sXML = ws.SoftwareInterface(xmlDoc.OuterXml);
                XmlDocument xDoc = new XmlDocument();
                // Setting XmlResolver to null keeps LoadXml from resolving external resources
                // referenced by the response.
                xDoc.XmlResolver = null;
                xDoc.LoadXml(sXML);
                // All four nodes are read before the code is tested, so a reply missing any of
                // them throws, and that exception's message, not resmsg, becomes the answer. A
                // code other than 1 throws with resmsg.
                string code = xDoc.SelectSingleNode("//head/code").InnerText;
                string resmsg = xDoc.SelectSingleNode("//head/result").InnerText;
                string orderno = xDoc.SelectSingleNode("//body/order_no").InnerText;
                string payno = xDoc.SelectSingleNode("//body/pay_no").InnerText;
                if (code == "1")
                {
                    result = "1:" + orderno + "#" + payno + "#" + StringUtils.MD5Encode(orderno + payno + "WEB_SIDE_KEY").ToUpper();
                }
                else
                    throw new Exception(resmsg);
            }
            catch (Exception ex)
            {
                result = "0:"+ex.Message;
            }
        }
        #endregion

        //校验审核情况
        private void PhCheckResult(string pid)
        {
            // Reports the check state of an upload and keeps the uniquesign cookie in step. The
            // answer starts as the checked column plus the check result, with 合格 shown as 成功. It
            // becomes 5 for a pre-check pass in check mode 1, 4 when a checked photo outside mode
            // 1 has a paid app_type '3' record, and 3 while no row with checked other than '0'
            // exists.
            OracleDB db = null;
            string sql = "";
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);//连接SPACE数据库
                sql = "select checked ,(case when check_result='合格' then '成功' else check_result end) as check_result,check_mode,uniquesign from u_upload_auto where picture_id='" + SqlEscape(pid) + "' and checked<>'0'";
                try
                {
                    DataTable dt = db.RunSqlGetDataTable(sql);
                    if (dt.Rows.Count > 0)
                    {
                        result = dt.Rows[0]["checked"].ToString() + ":" + dt.Rows[0]["check_result"].ToString();
                        if (Convert.ToString(dt.Rows[0]["check_result"]) == "预审合格" && Convert.ToString(dt.Rows[0]["check_mode"]) == "1")
                        {
                            result = "5:预处理判断完成";
                        }
                        if (dt.Rows[0]["checked"].ToString() == "1" && Convert.ToString(dt.Rows[0]["check_mode"]) != "1")
                        {
                            sql = "select * from e_xp_oprecord where picture_id='" + SqlEscape(pid) + "' and app_type='3' and status='1'";
                            if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                            {
                                result = "4:流程结束";
                            }
                        }
                    }
                    else
                    {
                        result = "3:系统正在处理中，请稍候...";
                    }

                    // The first character of the answer drives the cookie: 2 adds the upload's
                    // uniquesign to the '#'-separated list, 1 and 4 remove it, and other codes
                    // leave the cookie alone.
                    string resultCode = result.Substring(0, 1);
                    string uniqueSign = "";
                    if (dt.Rows.Count > 0)
                        uniqueSign = dt.Rows[0]["uniquesign"].ToString();
                    ArrayList aList;
                    if (Request.Cookies["uniquesign"] == null)
                        aList = null;
                    else
                        aList = new ArrayList(Request.Cookies["uniquesign"].Value.Split('#'));
                    HttpCookie sCookie;
                    // Existing entries are kept and the sign is appended only when absent; a#b
                    // plus c gives a#b#c. The cookie is reissued with a three-day expiry each
                    // time.
                    if (resultCode == "2")
                    {
                        sCookie = new HttpCookie("uniquesign");
                        if (aList != null && aList.Count > 0)
                        {
                            sCookie.Value = Request.Cookies["uniquesign"].Value;//保留已有的标识
                            if (!string.IsNullOrEmpty(uniqueSign) && !aList.Contains(uniqueSign))
                            {
                                sCookie.Value = Request.Cookies["uniquesign"].Value + "#" + uniqueSign;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(uniqueSign))
                            {
                                sCookie.Value = uniqueSign;
                            }
                        }
                        sCookie.Expires = DateTime.Now.AddDays(3);
                        Response.Cookies.Add(sCookie);
                    }
                    else if (resultCode == "1" || resultCode == "4")
                    {
                        // Removal rewrites the cookie from the remaining entries, again with a
                        // three-day expiry; a#b#c minus c gives a#b.
                        if (!string.IsNullOrEmpty(uniqueSign) && aList != null && aList.Contains(uniqueSign))
                        {
                            aList.Remove(uniqueSign);
                            sCookie = new HttpCookie("uniquesign");
                            sCookie.Value = string.Join("#", (string[])aList.ToArray(typeof(string)));
                            sCookie.Expires = DateTime.Now.AddDays(3);
                            Response.Cookies.Add(sCookie);
                        }
                    }
                }
                catch
                {
                    result = "0:系统出现错误";
                }
            }
            catch
            {
                result = "0:系统出现错误";
            }
            finally
            {
                if (db != null) db.Dispose();
            }
        }
    }
}
