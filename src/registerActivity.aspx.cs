/*
 * Activates an account from a link. When no error parameter is present, the token must equal an
 * MD5 of uid, a fixed key and today's short date string. A match sets the user's e_user STATUS to
 * '1' inside a transaction. The outcome becomes a numeric code hashed with a second key, and a
 * script sends the parent window back to this page carrying that code, where the non-empty error
 * parameter skips all the work.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using SolaUtils;
namespace XF_Web_Concise
{
    public partial class registerActivity : System.Web.UI.Page
    {
        private const string verifyKey = "VERIFY_KEY_PLACEHOLDER";
        private const string resultKey = "result@token.verifyfail";

        protected void Page_Load(object sender, EventArgs e)
        {
            // The redirect below adds an error parameter, so the page it reloads skips this whole
            // block instead of activating again.
            if (Request.QueryString["error"] == "" || Request.QueryString["error"] == null)
            {
                string token;
                string uid;
                string datestr;
                string error;

                token = Request.QueryString["token"];
                uid = Request.QueryString["uid"];
                // The short date follows the server culture, so a token matches only on the same
                // server date and in the same format it was hashed with.
                datestr = DateTime.Now.ToShortDateString();
                error = "";

                if (token != SolaUtils.StringUtils.MD5Encode(uid + verifyKey + datestr))  //检验随机序列号
                {
                    // Code 1 means the token did not match; codes 0 and 2 below mean activated and
                    // failed.
                    error = SolaUtils.StringUtils.MD5Encode("1"+resultKey);
                }
                else
                {
                    if (uid == "")
                    {
                        error = SolaUtils.StringUtils.MD5Encode("2" + resultKey);
                        return;
                    }
                    using (OracleDB db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString))
                    {
                        //激活账号 email
                        string sql = "update e_user set STATUS ='1' where user_id='"+(uid ?? "").Replace("'", "''")+"'";
                        try
                        {
                            // The update runs in a transaction; any exception rolls it back and
                            // reports code 2.
                            db.BeginTransaction();
                            db.RunSql(sql);
                            db.Commit();
                            error = SolaUtils.StringUtils.MD5Encode("0" + resultKey);
                        }
                        catch
                        {
                            error = SolaUtils.StringUtils.MD5Encode("2" + resultKey);
                            db.RollBack();
                        }
                    }

                    
                }
                string url;
                // The target is this page in the current request's folder on the Host header, over
                // http. verify hashes uid with the key but without the date.
                url = "http://" + Request.Headers["Host"]
                    + Request.Path.Substring(0, Request.Path.LastIndexOf("/") + 1)
                    + "registerActivity.aspx?"
                    + "uid=" + uid
                    + "&token=" + HttpUtility.UrlEncode(token)
                    + "&verify=" + SolaUtils.StringUtils.MD5Encode(uid + verifyKey)
                    + "&error=" + error;
                // JavaScriptStringEncode keeps the URL from breaking out of the single-quoted
                // script string.
                error = "<script language='javascript'>window.parent.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';</script>";
                Response.Write(error);
                // Ending here sends only the script, without rendering the page markup.
                Response.End();
            }
        }
    }
}
