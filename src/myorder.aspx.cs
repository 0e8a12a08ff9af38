/*
 * Order page code-behind that exposes the page's base URL, a loading string and an optional search
 * pid as public fields.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SolaUtils;
namespace XF_Web_Concise
{
    public partial class myorder : basepage
    {
        public string loadingStr = PrivateFun.str_loading;
        public string urlbase = "";
        public string searchPid = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // The URL is kept up to and including its last slash, so …/app/myorder.aspx gives
            // …/app/.
            urlbase = Request.Url.AbsoluteUri.Substring(0, Request.Url.AbsoluteUri.LastIndexOf("/") + 1);
            base.Page_Load(sender, e);

            // A missing searchpid becomes an empty string, never null.
            searchPid = Request["searchpid"] != null ? Request["searchpid"] : "";
        }
    }
}
