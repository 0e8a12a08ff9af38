/*
 * Reuses the base receipt page without changes: its Page_Load only runs the base pid check, expiry
 * test and lookup.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using SolaUtils;
using Bzztc.PictureIdFunc;

namespace XF_Web_Concise
{
    public class huizhi_shbzk : huizhiM
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
