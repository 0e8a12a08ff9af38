/*
 * Reads the request values pid and pcode, empty when absent, and joins them as "pid=X&pcode=Y"
 * into pcodeStr for the page markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace XF_Web_Concise
{
    public partial class printhuizhi : System.Web.UI.Page
    {
        public string pcodeStr = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            string pid = Request["pid"] != null ? Request["pid"] : "";
            string pcode = Request["pcode"] != null ? Request["pcode"] : "";
            pcodeStr = "pid=" + pid + "&pcode=" + pcode;


        }
    }
}
