/*
 * Page deriving from huizhiM whose load handler simply forwards to the base handler.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace XF_Web_Concise
{
    public partial class huizhi_crjamhxz : huizhiM
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
