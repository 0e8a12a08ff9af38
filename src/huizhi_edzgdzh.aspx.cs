/*
 * Local receipt page reached when the dispatcher picks the edzgdzh flag, for example a pid
 * starting with C followed by a letter. Its load handler only delegates to huizhiM.
 */
using System;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace XF_Web_Concise
{
    public partial class huizhi_edzgdzh : huizhiM
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
