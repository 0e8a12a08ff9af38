/*
 * Handles a set of account actions requested by query string: registration by email or phone,
 * sign-in, password reset by email link or SMS code, resending activation and reset mails, sending
 * and checking SMS codes, changing a signed-in user's phone or email, and storing feedback.
 * Page_Load picks one handler from the type parameter. Each handler writes a status string, a
 * digit, a colon and a message, into the shared result field, and Page_Load writes that string as
 * the whole response. Emailed links and follow-up calls carry MD5 hashes of ids or addresses plus
 * verifyKey, usually with today's short date. SMS codes are stored in ph_vercode with a send time,
 * so FSDX must run before any call that checks a code with JYYZM.
 */
using System;
using System.Web;
using System.Data;
using SolaUtils;

namespace XF_Web_Concise
{
    public partial class RespondRequest : System.Web.UI.Page
    {
        #region 定义属性

        /// <summary>
        /// 返回执行结果
        /// </summary>
        private string result = "";

        /// <summary>
        /// Session user id, assigned only by YHDL on a successful sign-in before it is stored in
        /// Session["uid"]; the other methods declare their own local uid, which hides this field.
        /// </summary>
        private string uid = "";

        /// <summary>
        /// Secret suffix appended to every MD5 token built or checked here. Changing it invalidates
        /// all links and verify values already sent out.
        /// </summary>
        private const string verifyKey = "VERIFY_KEY_PLACEHOLDER";

        #endregion
        /// <summary>
        /// Entry point for every request. The handler chosen by the switch fills result, then the
        /// response body is written. An exception raised inside a handler, such as a null query
        /// value reaching ToUpper, becomes "0:" plus the exception message.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Fallback answer. Types with no matching case, and the HQSJM case, return it
                // unchanged.
                result = "0:未知错误";
                // A missing or empty type is thrown so that the catch below reports it in the
                // usual "0:" form.
                if (Request.QueryString["type"] == null || Request.QueryString["type"] == "")
                {
                    throw new Exception("没有选择参数类型");
                }
                // The type is upper-cased before it is filtered, so "csmm" and "CSMM" select the
                // same case.
                switch (PrivateFun.Filter(Request.QueryString["type"].ToUpper()))
                {
                    case "CSMM"://找回密码
                        {
                            // forgetPassword treats accountType "1" as email and any other value,
                            // including a missing one, as phone.
                            this.forgetPassword(PrivateFun.Filter(Request.QueryString["account"]),
                                PrivateFun.Filter(Request.QueryString["verifyCode"]),
                                PrivateFun.Filter(Request.QueryString["accountType"]));
                            //修改密码页面传参accountType=1，找回密码页面传参accountType=2
                            break;
                        }

                    case "JYYZM":
                        {
                            // Uses the two-argument JYYZM overload, which checks only the
                            // forgot-password code columns and returns "1:" or "0:".
                            this.JYYZM(PrivateFun.Filter(Request.QueryString["phone"]), PrivateFun.Filter(Request.QueryString["yzm"]));
                            break;
                        }
                    case "SZMM"://重置密码
                        {
                            //accountType 1:email 2:phone
                            string accType = PrivateFun.Filter(Request.QueryString["accountType"]);
                            // Any accountType other than "1" or "2" skips both updates and reports
                            // an invalid type.
                            if (accType == "1")
                                updatePwdByEmail(PrivateFun.Filter(Request.QueryString["token"]),
                                    PrivateFun.Filter(Request.QueryString["uid"]),
                                    PrivateFun.Filter(Request.QueryString["pwd"]));
                            else if (accType == "2")
                                updatePwdByPhone(PrivateFun.Filter(Request.QueryString["token"]),
                                    PrivateFun.Filter(Request.QueryString["phone"]),
                                    PrivateFun.Filter(Request.QueryString["pwd"]));
                            else
                                result = "0:无效的类型";
                            break;
                        }
                    case "YHDL":
                        {
                            //参数type(参数值 YHDL)，account(邮箱或手机号)，pwd(密码)
                            this.YHDL(PrivateFun.Filter(Request.QueryString["account"]),
                                PrivateFun.Filter(Request.QueryString["pwd"]),
                                PrivateFun.Filter(Request.QueryString["verifyCode"]));
                            break;
                        }

                    case "YXZC":
                        {
                            //参数type(参数值 YXZC)，account(账号)，pwd(密码)
                            this.YXZC(
                                PrivateFun.Filter(Request.QueryString["account"]),
                                PrivateFun.Filter(Request.QueryString["pwd"]),
                                PrivateFun.Filter(Request.QueryString["verifyCode"]));
                            break;
                        }
                    case "SJZC":
                        {
                            //参数type(参数值 SJZC)，token（手机验证码），yzm（验证码），phone（手机号），pwd（密码）
                            //returnResult: 0：失败 1:注册成功
                            this.SJZC(
                                PrivateFun.Filter(Request.QueryString["token"]),
                                PrivateFun.Filter(Request.QueryString["yzm"]),
                                PrivateFun.Filter(Request.QueryString["phone"]),
                                PrivateFun.Filter(Request.QueryString["pwd"]));
                            break;
                        }

                    // Resends the activation mail. The token must equal MD5(uid + verifyKey +
                    // today), so a token made on an earlier day fails.
                    case "CFYJ":
                        {
                            this.CFYJ(PrivateFun.Filter(Request.QueryString["token"]),
                                PrivateFun.Filter(Request.QueryString["uid"]),
                                PrivateFun.Filter(Request.QueryString["account"]));
                            break;
                        }
                    // The verify parameter is the token here. CFJHYJ checks it without a date, so
                    // it does not expire from one day to the next.
                    case "CFJHYJ":
                        {
                            this.CFJHYJ(PrivateFun.Filter(Request.QueryString["verify"]), PrivateFun.Filter(Request.QueryString["uid"]));
                            break;
                        }
                    // requestType comes straight from the query; only "1", "2" and "3" get past
                    // FSDX's content selection.
                    case "FSDX":
                        {
                            //param -- phone ,requestType 1：注册 2： 找回密码
                            //code  0：发送失败 1：发送成功
                            this.FSDX(PrivateFun.Filter(Request.QueryString["phone"]),
                                PrivateFun.Filter(Request.QueryString["requestType"]));
                            break;
                        }
                    case "YJFK":
                        {
                            //YJFK（意见反馈）
                            //Email，Phone，Text
                            this.YJFK(
                                PrivateFun.Filter(Request.QueryString["email"]),
                                PrivateFun.Filter(Request.QueryString["phone"]),
                                PrivateFun.Filter(Request.QueryString["text"]));
                            break;
                        }

                    case "CFFJMMYJ":    //重发忘记密码邮件
                        // ekey is the value forgetPassword returns in its email-branch result and
                        // is valid only on the day it was made.
                        this.CFFJMMYJ(PrivateFun.Filter(Request.QueryString["email"]), PrivateFun.Filter(Request.QueryString["ekey"]));
                        break;
                    // No handler here, so the response stays at the default unknown-error string.
                    case "HQSJM":       //获取数据码
                        break;

                    case "XGXX":    //修改用户信息
                        // For mType "01", the success result carries the verify value that the
                        // YZXGSJ case later expects.
                        this.XGXX(PrivateFun.Filter(Request.QueryString["mType"]), PrivateFun.Filter(Request.QueryString["value"]));
                        break;
                    case "XGYX":    //验证修改邮箱数据
                        // uid, email and verify come from the link that XGXX mails for mType "02".
                        this.XGYX(PrivateFun.Filter(Request.QueryString["uid"]), PrivateFun.Filter(Request.QueryString["email"]),
                            PrivateFun.Filter(Request.QueryString["verify"]));
                        break;
                    case "YZXGSJ":    //验证修改手机数据
                        // Requires a signed-in session, the SMS code sent by XGXX, and the verify
                        // value from XGXX's result.
                        this.YZXGSJ(
                            PrivateFun.Filter(Request.QueryString["phone"]),
                            PrivateFun.Filter(Request.QueryString["verifyCode"]),
                            PrivateFun.Filter(Request.QueryString["verify"]));
                        break;
                    case "RESENDMESSAGE":
                        // account is not filtered here. A missing account makes ToString throw,
                        // and Page_Load's catch reports that exception.
                        this.ReSendMessage(Request.QueryString["account"].ToString());
                        break;
                }
            }
            catch (Exception ex)
            {
                // Every failure that escapes a handler is reported with the same "0:" prefix that
                // callers test for.
                result = "0:" + ex.Message;
            }

            // Response.End stops further page processing, so nothing else is appended after
            // result.
            Response.Write(result);
            Response.End();
        }
        /// <summary>
        /// Doubles single quotes so that a value can sit inside a single-quoted SQL literal, for
        /// example O'Brien becomes O''Brien. A null input returns null.
        /// </summary>
        private string escapeSql(string value)
        {
            if (value == null)
                return null;
            return value.Replace("'", "''");
        }
        /// <summary>
        /// Builds the HTML body of the activation mail. The email appears once, and the url appears
        /// twice, as the href and as the visible link text.
        /// </summary>
        private string formatActivityString(string email, string url)
        {
            return "<p style='margin-bottom:0px;'>欢迎您使用我的幸福相馆服务</p><p style='margin:0;'>您已注册成功我的幸福相馆帐号</p><p style='margin-top:0px;'>您的注册邮箱为：" +
               email + "</p><br/>点击以下链接，即可完成安全激活<br/>激活地址：<a href='" + url + "' target='_blank'>" +
               url + "</a><br/><p>为保障您的帐号安全，请在24小时内点击该链接，您也可以将链接复制到浏览器地址栏访问。</p>";
        }
        /// <summary>
        /// HTML body for the password-reset mail, laid out the same way as the activation body.
        /// </summary>
        private string formatForgetPwdString(string email, string url)
        {
            return "<p style='margin-bottom:0px;'>欢迎您使用我的幸福相馆服务</p><p style='margin-top:0px;'>您的登录邮箱为：" +
               email + "</p><br/>请点击以下地址打开进行密码修改<br/>修改密码地址：<a href='" + url + "' target='_blank'>" +
               url + "</a><br/><p>为保障您的帐号安全，请在24小时内点击该链接，您也可以将链接复制到浏览器地址栏访问。</p>";
        }


        /// <summary>
        /// HTML body for the change-email mail, laid out the same way as the other two bodies.
        /// </summary>
        private string formatModifyEmailString(string email, string url)
        {
            return "<p style='margin-bottom:0px;'>欢迎您使用我的幸福相馆服务</p><p style='margin-top:0px;'>您的邮箱为：" +
               email + "</p><br/>请点击以下地址打开进行邮箱修改<br/>修改邮箱地址：<a href='" + url + "' target='_blank'>" +
               url + "</a><br/><p>为保障您的帐号安全，请在24小时内点击该链接，您也可以将链接复制到浏览器地址栏访问。</p>";
        }
        /// <summary>
        /// Returns "" when no uid is in the session. Callers treat "" as not signed in.
        /// </summary>
        private string get_user_id()
        {
            object o = Session["uid"];
            if (o == null)
            {
                return "";
            }
            else { return o.ToString(); }
        }
        //验证手机并修改
        private void YZXGSJ(string phone, string code, string verify)
        {

            // Second step of a phone change. The session must hold a user, verify must equal
            // MD5(uid + phone + verifyKey) as issued by XGXX "01", the phone must be unused, and
            // the SMS code must pass the MOD_ columns check. Only then is the user's phone
            // updated.
            string uid = get_user_id();
            if (uid == "")
            {
                result = "0:尚未登录";
            }
            else if (verify != StringUtils.MD5Encode(uid + phone + verifyKey))
            {
                // A verify value built for a different user or phone fails here, before any
                // database work.
                result = "0:数据校验失败";
            }
            else
            {
                string sql = "";
                OracleDB db = null;
                try
                {
                    db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                    // The uniqueness check runs before the SMS code check, so a taken number is
                    // reported even when the code is correct.
                    sql = "select * from e_user where phone='" + escapeSql(phone) + "'";
                    if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                    {
                        result = "0:帐号已经存在";
                        return;
                    }
                    // Checks the code against MOD_CODE with a five-minute window and the shared
                    // wrong-try counter in JYYZM.
                    if (JYYZM_MODIFY_PHONE(phone, code))
                    {
                        sql = "update e_user set phone='" + escapeSql(phone) + "' where user_id='" + escapeSql(uid) + "'";
                        db.RunSql(sql);
                        result = "1:修改成功";
                    }
                    else
                    {
                        result = "0:校验码错误";
                        return;
                    }
                }
                catch (Exception ex)
                {
                    result = "0:" + ex.Message;
                    return;
                }
                finally
                {
                    if (db != null)
                        db.Dispose();
                }
            }

        }
        //验证邮箱并保存邮箱
        private void XGYX(string uid, string email, string verify)
        {
            // The verify value includes today's short date, so the emailed link works only on the
            // calendar day it was sent.
            string time = System.DateTime.Now.ToShortDateString();
            // Does not read the session. The uid inside the link decides which row is updated.
            if (verify != StringUtils.MD5Encode(uid + email + verifyKey + time))
            {
                result = "0:数据校验失败";
            }
            else
            {
                string sql = "";
                OracleDB db = null;
                try
                {
                    db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                    // An address already held by any user, including the same user, stops the
                    // change.
                    sql = "select * from e_user where email='" + escapeSql(email) + "'";
                    if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                    {
                        result = "0:帐号已经存在";
                        return;
                    }


                    // Writes the new address to the row whose user_id is the uid taken from the
                    // link.
                    sql = "update e_user set email='" + escapeSql(email) + "' where user_id='" + escapeSql(uid) + "'";
                    db.RunSql(sql);
                    result = "1:修改成功";

                }
                catch (Exception ex)
                {
                    result = "0:" + ex.Message;
                    return;
                }
                finally
                {
                    if (db != null)
                        db.Dispose();
                }

            }
        }
        private void XGXX(string mtype, string value)
        {
            // First step of a phone or email change for the signed-in user. "01" sends an SMS code
            // and hands back a verify value for YZXGSJ, "02" mails a dated link that leads to
            // XGYX, and any other type is rejected.
            string uid = get_user_id();
            if (uid == "")
            {
                result = "0:帐号未登录";
            }
            else
            {
                if (mtype == "01") //手机号码
                {
                    string sql = "";
                    OracleDB db = null;
                    try
                    {
                        db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                        sql = "select * from e_user where phone='" + escapeSql(value) + "'";
                        if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                        {
                            result = "0:帐号已经存在";
                            return;
                        }
                        // FSDX sets result itself, so its "0:" messages, such as a rate-limit or
                        // send failure, reach the caller unchanged.
                        FSDX(value, "3");
                        if (result.Substring(0, 1) == "1")
                        {
                            // The verify value equals MD5(uid + value + verifyKey) and has no
                            // date, which is the form YZXGSJ recomputes.
                            result = "1:?modifyPhone=" + value + "&verify=" + StringUtils.MD5Encode(uid + value + verifyKey);
                        }
                        else
                        {
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        result = "0:" + ex.Message;
                        return;
                    }
                    finally
                    {
                        if (db != null)
                            db.Dispose();
                    }
                }
                else if (mtype == "02") //邮箱修改发送地址到旧的邮箱
                {
                    string sql = "";
                    OracleDB db = null;

                    try
                    {
                        db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                        // Rejects an address that is already stored for any user.
                        sql = "select * from e_user where email='" + escapeSql(value) + "'";
                        if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                        {
                            result = "0:帐号已经存在";
                            return;
                        }
                        //成功
                        SendEmailWS.sendemail_ws wsObj = new SendEmailWS.sendemail_ws();
                        wsObj.Url = System.Configuration.ConfigurationManager.AppSettings["EmailUrl"].ToString();
                        string day = System.DateTime.Now.ToShortDateString();
                        // The day term makes the link match XGYX's check only on the day it is
                        // sent.
                        string modifyEmailUrl = System.Configuration.ConfigurationManager.AppSettings["SitePath"] +
                            "modifyinfo.aspx?uid=" + uid + "&email=" + value + "&verify=" + StringUtils.MD5Encode(uid + value + verifyKey + day);
                        String modifyEmailStr = formatModifyEmailString(value, modifyEmailUrl);
                        // The mail is sent to the address in value. The service's return is read
                        // only by its first character.
                        result = wsObj.SentMail("修改邮箱地址", modifyEmailStr, value, "MAIL_SERVICE_KEY_PLACEHOLDER");
                        if (result.Substring(0, 1) == "1")
                        {
                            result = "1:发送成功";
                        }
                        else //系统错误
                        {
                            result = "0:发送邮件失败";
                        }
                    }
                    catch
                    {
                        result = "0:发送邮件失败";
                    }
                    finally
                    {
                        if (db != null)
                            db.Dispose();
                    }
                }
                else
                {
                    result = "0:无效类型";
                }
            }
        }
        /// <summary>
        /// Starts a password reset after checking the captcha stored in the session. In the email
        /// branch it mails a dated reset link and returns an ekey for resends. In the phone branch
        /// it requires a registered number and sends a forgot-password SMS through FSDX.
        /// </summary>
        private void forgetPassword(string account, string verifyCode, string type)
        {
            #region 验证图片验证码

            //验证图片验证码部分
            if (Session["verifyCode"] == null || verifyCode != Session["verifyCode"].ToString())
            {
                result = "0:验证码输入不正确，请重新输入！";
            }
            else
            {
                #endregion

                string sql = "";
                OracleDB db = null;
                try
                {
                    db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                    // Only "1" takes the email path. Every other value falls through to the phone
                    // lookup.
                    if (type == "1")
                    {


                        //验证邮箱部分
                        string email = PrivateFun.Filter(account);
                        sql = "select user_id from e_user where email = '" + escapeSql(email) + "'";
                        DataTable dt = db.RunSqlGetDataTable(sql);
                        if (dt.Rows.Count <= 0)
                        {
                            result = "0:邮箱不存在";
                            return;
                        }
                        else
                        {
                            // Only the first matching row is used. An empty user_id falls through
                            // to the not-found message.
                            string uid = dt.Rows[0][0].ToString();
                            if (uid.Length > 0)
                            {
                                SendEmailWS.sendemail_ws wsObj = new SendEmailWS.sendemail_ws();
                                wsObj.Url = System.Configuration.ConfigurationManager.AppSettings["EmailUrl"].ToString();
                                string day = System.DateTime.Now.ToShortDateString();
                                // The verify value equals MD5(uid + verifyKey + day), which
                                // updatePwdByEmail accepts on this day and the next.
                                string forgetPwdUrl = System.Configuration.ConfigurationManager.AppSettings["SitePath"] +
                                    "resetpassword.aspx?uid=" + uid + "&verify=" +
                                    StringUtils.MD5Encode(uid + verifyKey + day);
                                String forgetPwdStr = formatForgetPwdString(email, forgetPwdUrl);

                                result = wsObj.SentMail("重置密码", forgetPwdStr, email, "MAIL_SERVICE_KEY_PLACEHOLDER");
                                if (result.Substring(0, 1) == "1")
                                {
                                    // ekey equals MD5(email + verifyKey + day), which is what
                                    // CFFJMMYJ recomputes to allow a resend on the same day.
                                    result = "1:url:resetpassword.aspx?email=" + email + "&ekey=" + StringUtils.MD5Encode(email + verifyKey + day);
                                }
                                else
                                {
                                    result = "0:无效邮箱地址";
                                    return;
                                }
                            }
                            else { result = "0:邮箱不存在！"; }
                        }
                    }


                    else
                    {
                        // The phone must already belong to a user before a forgot-password code is
                        // sent.
                        sql = "select * from e_user where phone = '" + escapeSql(account) + "'";
                        if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                        {
                            this.FSDX(account, "2");
                            // The message is rewritten only on success. A FSDX failure such as the
                            // one-minute rate limit passes through unchanged.
                            if (result.StartsWith("1:")) result = "1:发送成功phone:" + account;
                        }
                        else
                        {
                            result = "0:该手机号码信息不存在";
                            return;
                        }

                    }

                }
                catch (Exception ex)
                {
                    result = "0:" + ex.Message;
                    return;
                }
                finally
                {
                    if (db != null)
                        db.Dispose();
                }
            }
        }
        /// <summary>
        /// Same as the phone branch of forgetPassword, but without the captcha check.
        /// </summary>
        private void ReSendMessage(string account)
        {
            string sql = "";
            OracleDB db = null;
            try
            {
                db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select * from e_user where phone = '" + escapeSql(account) + "'";
                if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                {
                    this.FSDX(account, "2");
                    if (result.StartsWith("1:")) result = "1:发送成功phone:" + account;
                }
                else
                {
                    result = "0:该手机号码信息不存在";
                    return;
                }

            }
            catch (Exception ex)
            {
                result = "0:" + ex.Message;
                return;
            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }
        }
        #region 检验验证码
        /// <summary>
        /// Each wrapper checks one code and time column pair in ph_vercode and allows a five-minute
        /// validity window.
        /// </summary>
        private bool JYYZM_REG(string phone, string yzm)
        {
            return JYYZM(phone, yzm, 5, "REG_TIME", "REG_CODE");
        }
        private bool JYYZM_FORGET(string phone, string yzm)
        {
            return JYYZM(phone, yzm, 5, "FORGET_TIME", "FORGET_CODE");
        }
        private bool JYYZM_MODIFY_PHONE(string phone, string yzm)
        {
            return JYYZM(phone, yzm, 5, "MOD_TIME", "MOD_CODE");
        }
        /// <summary>
        /// Returns true only when the stored code equals yzm, fewer than five wrong tries are
        /// recorded for that code, and the stored time is within min minutes of now. Any exception,
        /// including no ph_vercode row for the phone (Rows[0] throws), returns false.
        /// </summary>
        private bool JYYZM(string phone, string yzm, int min,
            string timeflg, string codeflg)
        {

            OracleDB db = null;
            try
            {
                db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                string sql = "select * from ph_vercode where phone ='" + escapeSql(phone) + "'";
                DataTable dt = db.RunSqlGetDataTable(sql);
                // These reads use the column names given by the wrapper, for example REG_TIME and
                // REG_CODE.
                string time_reg_yzm = dt.Rows[0][timeflg].ToString();
                string code_reg_yzm = dt.Rows[0][codeflg].ToString();

                //同一验证码最多输错5次，之后不再通过
                string tries = "JYYZM" + codeflg + phone + code_reg_yzm;
                // Serializes the read and increment of the counter among requests in this process.
                lock (HttpRuntime.Cache)
                {
                    // A missing entry converts to 0.
                    int n = Convert.ToInt32(HttpRuntime.Cache[tries]);
                    // After five wrong tries even a correct code fails until the entry expires.
                    if (n >= 5) return false;
                    if (!code_reg_yzm.Equals(yzm))
                    {
                        // Each wrong try rewrites the entry with a new absolute expiry min minutes
                        // ahead. For example, five wrong tries end in a lockout that lasts five
                        // minutes from the last one.
                        HttpRuntime.Cache.Insert(tries, n + 1, null, DateTime.Now.AddMinutes(min), System.Web.Caching.Cache.NoSlidingExpiration);
                        return false;
                    }
                }
                // A correct code still fails when it is older than min minutes. A time that is
                // empty or cannot be parsed throws, and the catch returns false.
                return this.inTime(time_reg_yzm, min);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }
        }
        /// <summary>
        /// Checks only the forgot-password code and reports the outcome as "1:" or "0:".
        /// </summary>
        private void JYYZM(string phone, string yzm)
        {
            result = "0:手机校验码错误";
            if (JYYZM_FORGET(phone, yzm))
            {
                result = "1:手机校验成功";
            }
        }
        #endregion
        /// <summary>
        /// 通过邮箱修改密码
        /// </summary>
        private void updatePwdByEmail(string token, string uid, string newpwd)
        {
            OracleDB db = null;
            try
            {

                string day = System.DateTime.Now.ToShortDateString();
                string yesterday = System.DateTime.Now.AddDays(-1).ToShortDateString();//昨天发出的链接仍在24小时内
                // Accepting yesterday's hash means a link sent late on one day still works the
                // next day, but not the day after.
                if (StringUtils.MD5Encode(uid + verifyKey + day) != token && StringUtils.MD5Encode(uid + verifyKey + yesterday) != token)
                {
                    result = "0:数据校验错误";
                    return;

                }
                // Passwords are stored upper-cased, matching the upper-cased comparison in YHDL,
                // so "abc" and "ABC" are the same password.
                string _pwd = newpwd.ToUpper();
                db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                string sql = "update e_user set user_pwd ='" + escapeSql(_pwd) + "' where user_id='" + escapeSql(uid) + "'";
                db.BeginTransaction();
                db.RunSql(sql);
                db.Commit();
                result = "1:密码修改成功,点击确定跳转到登录页面";
            }
            catch (Exception ex)
            {
                result = "0:" + ex.Message;
                if (db != null) db.RollBack();
            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }
        }
        /// <summary>
        /// 通过手机修改密码
        /// </summary>
        private void updatePwdByPhone(string token, string phone, string newpwd)
        {
            // token here is the SMS code, checked against FORGET_CODE and FORGET_TIME.
            if (!JYYZM_FORGET(phone, token))
            {
                result = "0:手机验证码无效";
            }
            else
            {

                OracleDB db = null;
                try
                {

                    db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                    string _newpwd = newpwd.ToUpper();
                    string sql = "update e_user set user_pwd='" + escapeSql(_newpwd) + "' where phone='" + escapeSql(phone) + "'";
                    db.BeginTransaction();
                    db.RunSql(sql);
                    // Clearing the code in the same transaction as the update means a later check
                    // reads an empty time, which fails in inTime, so the code cannot be reused.
                    db.RunSql("update ph_vercode set forget_code=null,forget_time=null where phone=:phone", phone);//验证码只用一次
                    db.Commit();
                    result = "1:重置密码成功！点击确定跳转到登录页面";
                }
                catch (Exception ex)
                {
                    result = "0:" + ex.Message;
                    db.RollBack();
                }
                finally
                {
                    if (db != null)
                        db.Dispose();
                }
            }
        }
        /// <summary>
        ///  用户登录
        /// </summary>
        private void YHDL(string account, string pwd, string verifycode)
        {
            // The captcha is removed from the session on both branches, so each captcha value
            // allows one sign-in attempt.
            if (Session["verifyCode"] == null || verifycode != Session["verifyCode"].ToString())
            {
                Session.Remove("verifyCode");//验证码只用一次
                result = "0:验证码输入不正确，请重新输入！";
            }
            else
            {
                Session.Remove("verifyCode");
                OracleDB db = null;
                string email = "";
                try
                {
                    db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                    string sql = "";
                    DataTable dt = null;
                    // account may be an email, phone or user name, and only rows with login_sign
                    // '1' are considered.
                    sql = "select user_id,user_pwd,status,memo,email from e_user where (email='" + escapeSql(account) + "' or phone='" + escapeSql(account) + "' or user_name='" + escapeSql(account) + "') and login_sign='1'";
                    dt = db.RunSqlGetDataTable(sql);
                   
                    if (dt.Rows.Count <= 0)
                    {
                        result = "0:用户不存在";
                        return;
                    }
                    else if (dt.Rows.Count > 1)
                    {
                        result = "0:登录失败，请您使用邮箱登录,并且修改您的用户名";
                        return;
                    }


                    bool CanLogin = false;
                    if (dt.Rows.Count > 0 && dt.Rows.Count < 2)
                    {
                        // The stored value is compared with the upper-cased input, as it was
                        // upper-cased when written.
                        if (dt.Rows[0]["user_pwd"].ToString() != pwd.ToUpper())
                        {
                            result = "0:密码不正确";
                        }
                        else if (dt.Rows[0]["status"].ToString() == "0")
                        {
                            result = "0:帐号未激活";
                        }
                        else if (dt.Rows[0]["status"].ToString() == "2")
                        {
                            result = "0:帐号已禁用，禁用原因：" + dt.Rows[0]["memo"].ToString();
                        }
                        else
                        {
                            CanLogin = true;
                            uid = dt.Rows[0]["user_id"].ToString();
                            email = dt.Rows[0]["email"].ToString();
                        }
                    }
                    else
                    {
                        result = "0:登录失败，请您使用邮箱登录,并且修改您的用户名";
                        return;
                    }

                    if (CanLogin)
                    {
                        try
                        {
                            // A failure while recording the IP and time is ignored, so it does not
                            // block the sign-in.
                            sql = "update e_user set login_ip='" + escapeSql(getIP()) + "', last_time=sysdate where user_id ='" + escapeSql(uid) + "'";
                            db.RunSql(sql);
                        }
                        catch { }
                        // Later calls read Session["uid"] through get_user_id.
                        Session["uid"] = uid;
                        Session["uname"] = account;
                        //返回登录前的页面地址
                        string refUrl = Request.UrlReferrer == null ? "" : Request.UrlReferrer.ToString().Substring(Request.UrlReferrer.ToString().LastIndexOf("/") + 1).ToLower();
                        // For a referrer ending in .../SubmitOrder.aspx?x=1, the text after the
                        // last "/" is "submitorder.aspx?x=1", and cutting at the last "." leaves
                        // "submitorder".
                        if (refUrl.Contains(".")) refUrl = refUrl.Substring(0, refUrl.LastIndexOf("."));
                        // For the listed pages the result is "1:page#account#uid#email". Otherwise
                        // it is "1:#account#uid".
                        if (refUrl == "resultveiwing" || refUrl == "submitorder" || refUrl
                            == "choosecertificate" || refUrl == "myorder" || refUrl == "confirmorder")
                        {
                            result = "1:" + refUrl + "#" + account + "#" + uid + "#" + email;
                        }
                        else
                        {
                            result = "1:#" + account + "#" + uid;
                        }

                    }
                }
                catch
                {
                    result = "0:登录失败";
                }
                finally
                {
                    if (db != null)
                        db.Dispose();
                }
            }
        }
        /// <summary>
        /// Mails a fresh activation link to account after checking the same-day token. On success,
        /// result keeps the mail service's own "1..." return.
        /// </summary>
        private void CFYJ(string token, string uid, string account)
        {
            string day = System.DateTime.Now.ToShortDateString();
            if (token != StringUtils.MD5Encode(uid + verifyKey + day))
            {
                result = "0:发送邮件失败！数据校验失败";
            }
            else
            {
                try
                {
                    //成功
                    SendEmailWS.sendemail_ws wsObj = new SendEmailWS.sendemail_ws();
                    wsObj.Url = System.Configuration.ConfigurationManager.AppSettings["EmailUrl"].ToString();
                    string url = System.Configuration.ConfigurationManager.AppSettings["SitePath"] +
                        "registerActivity.aspx?uid=" + uid + "&token=" + StringUtils.MD5Encode(uid + verifyKey + day);
                    String str = formatActivityString(account, url);
                    result = wsObj.SentMail("激活地址", str, account, "MAIL_SERVICE_KEY_PLACEHOLDER");
                    // The empty branch leaves the service's return as the response.
                    if (result.Substring(0, 1) == "1")
                    {
                    }
                    else
                    {
                        result = "0:无效邮箱地址";
                        return;
                    }
                }
                catch
                {
                    result = "0:发送邮件失败";
                    return;
                }
                finally
                {
                }
            }
        }
        /// <summary>
        /// Looks up the user's email by uid and mails a same-day activation link. The incoming
        /// token is checked without a date.
        /// </summary>
        private void CFJHYJ(string token, string uid)
        {
            if (token != StringUtils.MD5Encode(uid + verifyKey))
            {
                result = "0:发送邮件失败！数据校验失败";
            }
            else
            {
                OracleDB db = null;
                try
                {
                    db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                    string sql = "select email from e_user where user_id='" + escapeSql(uid) + "'";
                    // A uid with no user throws on Rows[0], and the catch reports it as a mail
                    // failure.
                    string account = db.RunSqlGetDataTable(sql).Rows[0][0].ToString();
                    //成功
                    SendEmailWS.sendemail_ws wsObj = new SendEmailWS.sendemail_ws();
                    wsObj.Url = System.Configuration.ConfigurationManager.AppSettings["EmailUrl"].ToString();
                    string day = System.DateTime.Now.ToShortDateString();
                    string url = System.Configuration.ConfigurationManager.AppSettings["SitePath"] +
                        "registerActivity.aspx?uid=" + uid + "&token=" + StringUtils.MD5Encode(uid + verifyKey + day);
                    String str = formatActivityString(account, url);
                    result = wsObj.SentMail("激活地址", str, account, "MAIL_SERVICE_KEY_PLACEHOLDER");
                    if (result.Substring(0, 1) == "1")
                    {
                    }
                    else
                    {
                        result = "0:无效邮箱地址";
                        return;
                    }
                }
                catch
                {
                    result = "0:发送邮件失败";
                }
                finally
                {
                    if (db != null)
                        db.Dispose();
                }
            }
        }
        /// <summary>
        /// 邮箱注册
        /// </summary>
        private void YXZC(string account, string pwd, string verifyCode)
        {
            // Registers an email account after checking the session captcha. It refuses an
            // existing user name or email, takes a new id from the sequence, inserts the row and
            // mails an activation link. The success result joins the mail service's return, the
            // email and a RegisterOk URL.
            if (Session["verifyCode"] == null || verifyCode != Session["verifyCode"].ToString())
            {
                result = "0:验证码输入不正确，请重新输入！";
            }
            else
            {
                OracleDB db = null;
                try
                {
                    db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                    string sql = "";
                    string email = PrivateFun.Filter(account);
                    // The same address is checked against both user_name and email.
                    sql = "select * from e_user where user_name='" + escapeSql(email) + "' or email='" + escapeSql(email) + "'";
                    if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                    {
                        result = "0:帐号已经存在";
                        return;
                    }
                    string uid = "";
                    // The new user id comes from the Oracle sequence, so it is allocated before
                    // the insert.
                    sql = "select seq_espace_uid.nextval from dual";
                    uid = db.RunSqlGetDataTable(sql).Rows[0][0].ToString();
                    string _pwd = pwd.ToUpper();
                    // user_name is stored empty and the password is stored upper-cased.
                    sql = "insert into e_user(user_id,user_name,user_pwd,email,soft_type) values('" + escapeSql(uid) + "','','" + escapeSql(_pwd) + "','" + escapeSql(account) + "','EXT')";
                    db.RunSql(sql);

                    string day = System.DateTime.Now.ToShortDateString();
                    string returnUrl = "RegisterOk.aspx?";
                    returnUrl += "uid=" + uid;
                    returnUrl += "&account=" + account;
                    // The token equals MD5(uid + verifyKey + day), the same form CFYJ checks.
                    returnUrl += "&token=" + StringUtils.MD5Encode(uid + verifyKey + day);

                    try
                    {
                        //成功
                        SendEmailWS.sendemail_ws wsObj = new SendEmailWS.sendemail_ws();
                        wsObj.Url = System.Configuration.ConfigurationManager.AppSettings["EmailUrl"].ToString();
                        string url = System.Configuration.ConfigurationManager.AppSettings["SitePath"] +
                            "registerActivity.aspx?uid=" + uid + "&token=" + StringUtils.MD5Encode(uid + verifyKey + day);
                        String str = formatActivityString(account, url);
                        result = wsObj.SentMail("激活地址", str, account, "MAIL_SERVICE_KEY_PLACEHOLDER");
                        if (result.Substring(0, 1) == "1")
                        {
                            // For example, a service return of "1" becomes "1email:account" here
                            // and then "1email:accounturl:RegisterOk.aspx?..." below.
                            result = result + "email:" + account;
                        }
                        else
                        {
                            result = "0:无效邮箱地址";
                            return;
                        }
                    }
                    catch
                    {
                        result = "0:发送邮件失败";
                        return;
                    }
                    // This line is reached only after a successful send, because every failure
                    // above returns early.
                    result = result + "url:" + returnUrl;
                }
                catch (Exception ex)
                {
                    result = "0:" + ex.Message;
                }
                finally
                {
                    if (db != null)
                        db.Dispose();
                }
            }
        }
        /// <summary>
        /// 手机注册
        /// </summary>
        private void SJZC(string token, string verifyCode, string phone, string pwd)
        {
            // The SMS registration code is checked before the captcha, so a wrong SMS code is
            // reported first.
            if (!JYYZM_REG(phone, token))
            {
                result = "0:手机验证码错误。";
            }
            else
            {
                if (Session["verifyCode"] == null || verifyCode != Session["verifyCode"].ToString())
                {
                    result = "0:验证码输入不正确，请重新输入！";
                }
                else
                {
                    string _pwd = pwd.ToUpper();
                    OracleDB db = null;
                    try
                    {
                        db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                        string sql = "select * from e_user where phone ='" + escapeSql(phone) + "'";
                        if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                        {
                            result = "0:账户已经存在";
                            return;
                        }
                        string uid = "";
                        sql = "select seq_espace_uid.nextval from dual";
                        uid = db.RunSqlGetDataTable(sql).Rows[0][0].ToString();
                        // The row is written with status '1', which YHDL's status checks let
                        // through.
                        sql = "insert into e_user(user_id,phone,user_pwd,reg_ip,reg_sign,status) values ('"
                            + escapeSql(uid) + "','" + escapeSql(phone) + "','" + escapeSql(_pwd) + "','" + escapeSql(getIP()) + "','1','1')";
                        db.BeginTransaction();
                        db.RunSql(sql);
                        db.Commit();
                        result = "1:注册成功,点击确定跳转到登录页面";
                    }
                    catch (Exception ex)
                    {
                        result = "0:" + ex.Message;
                        db.RollBack();
                    }
                    finally
                    {
                        if (db != null)
                            db.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Resends the reset mail when ekey equals the same-day MD5(email + verifyKey + day) that
        /// forgetPassword returned. The new link carries a verify value dated today.
        /// </summary>
        private void CFFJMMYJ(string email, string ekey)
        {
            string day = System.DateTime.Now.ToShortDateString();
            if (ekey != StringUtils.MD5Encode(email + verifyKey + day))
            {
                result = "0:发送邮件失败,数据校验失败";
            }
            else
            {
                OracleDB db = null;
                try
                {
                    db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);

                    string sql = "select user_id from e_user where email = '" + escapeSql(email) + "'";
                    // An unknown email throws on Rows[0], and an empty user_id throws explicitly.
                    // Both end in the catch's mail-failure message.
                    string uid = db.RunSqlGetDataTable(sql).Rows[0][0].ToString();
                    if (uid == "")
                    {
                        throw new Exception("找不到该邮箱");
                    }
                    SendEmailWS.sendemail_ws wsObj = new SendEmailWS.sendemail_ws();
                    wsObj.Url = System.Configuration.ConfigurationManager.AppSettings["EmailUrl"].ToString();
                    string forgetPwdUrl = System.Configuration.ConfigurationManager.AppSettings["SitePath"] +
                        "resetpassword.aspx?uid=" + uid + "&verify=" + StringUtils.MD5Encode(uid + verifyKey + day);
                    String forgetPwdStr = formatForgetPwdString(email, forgetPwdUrl);

                    result = wsObj.SentMail("重置密码", forgetPwdStr, email, "MAIL_SERVICE_KEY_PLACEHOLDER");
                    if (result.Substring(0, 1) == "1")
                    {
                    }
                    else
                    {
                        result = "0:无效邮箱地址";
                        return;
                    }
                }
                catch
                {
                    result = "0:发送邮件失败";
                }
                finally
                {
                    if (db != null)
                        db.Dispose();
                }
            }
        }

        /// <summary>
        /// 发送短信验证码
        /// </summary>
        private void FSDX(string phone, string requestType)
        {

            // Sends an SMS code and records it. The steps are to pick the text by requestType,
            // refuse registration codes for numbers already taken, refuse a second send of the
            // same type within one minute, call the SMS service, then update or insert the
            // ph_vercode row for that type inside a transaction.
            SendMessage.WSIF wsObj = null;
            OracleDB db = null;

            try
            {
                wsObj = new SendMessage.WSIF();
                wsObj.Url = System.Configuration.ConfigurationManager.AppSettings["smsUrl"].ToString();
                db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                string content = "";
                // The code is generated before any check, so a rejected request simply discards
                // it.
                string code = StringUtils.GetRandomNumberString(4);
                if (requestType == "1")
                {
                    content = "“我的幸福相馆”提醒您：您的手机注册验证码为：" + code + "，请在注册页面填写短信验证码完成注册。";
                }
                else if (requestType == "2")
                {
                    content = "“我的幸福相馆”提醒您：您的手机找回密码验证码为：" + code + "，请填写短信验证码完成密码找回。";
                }
                else if (requestType == "3")
                {
                    content = "“我的幸福相馆”提醒您：您正在修改手机号码，短信验证码为：" + code + "，请填写短信验证码完成修改。";
                }
                else
                {
                    result = "0:无效的请求类型";
                    return;
                }
                //正式的短信接口
                string message = "<?xml version='1.0' encoding='utf-8' ?><request><head><type>send_sms</type></head><body><phone_num>" + phone + "</phone_num><msg>" + content + "</msg><sms_type>YPCZ</sms_type></body></request>";

                // Only registration codes are refused for a number that is already registered.
                if (requestType == "1")
                {
                    //检验重复
                    string sql = "select * from e_user where phone = '" + escapeSql(phone) + "'";
                    if (db.RunSqlGetDataTable(sql).Rows.Count > 0)
                    {
                        result = "0:帐号已经被注册";
                        return;
                    }
                }
                // Reads all three send times so that the check below uses only the column for this
                // request type.
                string sql2 = "select reg_time,forget_time,mod_time from ph_vercode where phone='" + escapeSql(phone) + "'";
                DataTable dt = db.RunSqlGetDataTable(sql2);
                if (dt.Rows.Count > 0)
                {
                    string regTime = dt.Rows[0][0].ToString();
                    string forgetTime = dt.Rows[0][1].ToString();
                    string modifyTime = dt.Rows[0][2].ToString();

                    string oldTime = "";
                    if (requestType == "1")
                    {
                        oldTime = regTime;
                    }
                    else if (requestType == "2")
                    {
                        oldTime = forgetTime;
                    }
                    else if (requestType == "3")
                    {
                        oldTime = modifyTime;
                    }
                    if (oldTime != "")
                    {
                        // inTime compares the absolute difference, so a stored time less than 60
                        // seconds from now in either direction blocks the send. A stored time that
                        // cannot be parsed throws and ends in the catch.
                        if (inTime(oldTime, 1))
                        {
                            result = "0:请不要多次请求发送手机验证码";
                            return;
                        }
                    }
                }

                // Success is recognised only by the text <code>1</code> in the reply. On any other
                // reply nothing is stored.
                string listResult = wsObj.GetResult(message, null, "SMS_SERVICE_KEY_PLACEHOLDER");
                if (listResult.IndexOf("<code>1</code>") < 0)
                {
                    result = "0:发送失败";
                    return;
                }

                // An existing row keeps its other code columns and changes only this type's code
                // and time. A new row fills only this type's columns.
                if (dt.Rows.Count > 0)
                {
                    if (requestType == "1")
                    {
                        sql2 = "update ph_vercode set reg_code='" + escapeSql(code) + "',reg_time=sysdate where phone='" + escapeSql(phone) + "'";
                    }
                    else if (requestType == "2")
                    {
                        sql2 = "update ph_vercode set forget_code='" + escapeSql(code) + "',forget_time=sysdate where phone='" + escapeSql(phone) + "'";
                    }
                    else if (requestType == "3")
                    {
                        sql2 = "update ph_vercode set mod_code='" + escapeSql(code) + "',mod_time=sysdate where phone='" + escapeSql(phone) + "'";
                    }
                }
                else
                {
                    if (requestType == "1")
                    {
                        sql2 = "insert into ph_vercode(phone,reg_code,reg_time) values('" + escapeSql(phone) + "','" + escapeSql(code) + "',sysdate)";
                    }
                    else if (requestType == "2")
                    {
                        sql2 = "insert into ph_vercode(phone,forget_code,forget_time) values('" + escapeSql(phone) + "','" + escapeSql(code) + "',sysdate)";
                    }
                    else if (requestType == "3")
                    {
                        sql2 = "insert into ph_vercode(phone,mod_code,mod_time) values('" + escapeSql(phone) + "','" + escapeSql(code) + "',sysdate)";
                    }
                }
                // The code is written only after the SMS service reports success, so a stored code
                // is one the service accepted for sending.
                db.BeginTransaction();
                db.RunSql(sql2);
                db.Commit();
                result = "1:发送成功";
            }
            catch (Exception ex)
            {
                result = "0:" + ex.Message;
                db.RollBack();
            }
            finally
            {
                if (wsObj != null) wsObj.Dispose();
                if (db != null)
                    db.Dispose();
            }
        }
        /// <summary>
        /// Returns whether time lies within min minutes of now, in either direction. For example,
        /// with a stored 10:00:00, a current 10:04:30 and min 5, 270 seconds is at most 300, so it
        /// returns true. DateTime.Parse throws on empty or unparseable text.
        /// </summary>
        private bool inTime(string time, int min)
        {
            DateTime oldDatetime = DateTime.Parse(time);
            System.TimeSpan st1 = new TimeSpan(oldDatetime.Ticks);
            System.TimeSpan st2 = new TimeSpan(System.DateTime.Now.Ticks);//获取系统的当前时间

            //st前的时间 st2后的时间
            System.TimeSpan st = st2.Subtract(st1).Duration();
            // The boundary is inclusive, so exactly min minutes still counts as in time.
            if (st.TotalSeconds <= min * 60)
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Returns "" if reading the request's host address throws.
        /// </summary>
        private string getIP()
        {
            string regIp = "";
            try
            {
                regIp = Context.Request.UserHostAddress;
            }
            catch { }
            return regIp;
        }
        /// <summary>
        /// 意见反馈
        /// </summary>
        private void YJFK(string email, string phone, string text)
        {
            // Stores feedback only when text is present and at least one of email or phone is
            // given. Otherwise it returns the same thank-you result without storing anything.
            OracleDB db = null;
            try
            {
                string _email = PrivateFun.Filter(email);
                string _phone = PrivateFun.Filter(phone);
                // Requests that fail this check still get a "1:" reply, so a caller cannot tell
                // whether the feedback was stored.
                if ((_email == "" && _phone == "") || text == "")
                {
                    result = "1:感谢您的宝贵意见";
                    return;
                }
                db = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                string sql = "insert into feedheadback(id,leave_message,Phonenum,E_mail,type) values({0},'{1}','{2}','{3}','{4}')";
                // The {0} slot receives the sequence expression unquoted, so Oracle evaluates
                // nextval for the id. The other values are quoted and escaped.
                sql = String.Format(sql, "bzztcEZ.nextval", escapeSql(text), escapeSql(phone), escapeSql(email), "3");
                db.RunSql(sql);
                result = "1:感谢您的宝贵意见";
            }
            catch (Exception ex)
            {
                result = "0:" + ex.Message;
            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }
        }
    }
}
