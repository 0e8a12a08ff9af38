/*
 * Registration page whose Page_Load only defers to basepage; sermsg is a public string the page
 * markup can read.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SolaUtils;

namespace XF_Web_Concise
{
    public partial class register : basepage
    {
        const String RegPW = "REG_PASSWORD_PLACEHOLDER";
        public string sermsg = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public void onRegister(object sender, EventArgs e)
        {
        }
    }
}
