/*
 * Base page class whose load handler copies the session uid and uname into public fields, each
 * defaulting to an empty string when missing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace XF_Web_Concise
{
    public partial class basepage : System.Web.UI.Page
    {
        public string uid = "";
        public string username = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            uid = Session["uid"] != null ? Session["uid"].ToString() : "";
            username = Session["uname"] != null ? Session["uname"].ToString() : "";
        }
    }
}
