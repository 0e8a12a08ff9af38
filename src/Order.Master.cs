/*
 * On each load, copies the session values uid and uname into public fields for the master markup,
 * using empty strings when either is missing.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;




namespace XF_Web_Concise
{
    public partial class Order : System.Web.UI.MasterPage
    {
        public string uid = "";
        public string username = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            uid = this.Session["uid"] != null ? this.Session["uid"].ToString() : "";
            username = this.Session["uname"] != null ? this.Session["uname"].ToString() : "";
        }


    }


}
