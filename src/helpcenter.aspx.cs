/*
 * Page code-behind whose load handler is empty, so it adds no server-side behavior of its own.
 */
using System;
using System.Web;
using System.Web.UI;

namespace XF_Web_Concise
{
    public partial class helpcenter : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
