/*
 * Checks a picture number against its check code on the first request and, if they match, builds
 * two links into the site named by the InterFaceWebPath setting: a 750 by 500 preview and a
 * download.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using SolaUtils;
using Bzztc.PictureIdFunc;


namespace XF_Web_Concise
{
    public class PrintTemplate : System.Web.UI.Page
    {
        public string loadingStr = PrivateFun.str_loading;
        public string smallPath="";
        public string originalPath = "";
        public string pid = "",vcode="";

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack) {
                pid = Request["pid"] ?? "";
                vcode = Request["vcode"] ?? "";

                // A missing value or a code that differs from the hash of pid plus the fixed
                // suffix ends the response with an empty body, and both links stay empty.
                if (pid == "" || vcode == "" || vcode.ToUpper() != StringUtils.MD5Encode(pid + "PHOTO_RECEIPT_KEY")) {
                    Response.Clear();
                    Response.End();
                } else {
                    string InterfaceWebPath=ConfigurationManager.AppSettings["InterFaceWebPath"];
                    // pid and vcode go into both links exactly as received.
                    smallPath = InterfaceWebPath + "showtemplate.aspx?pid=" + pid + "&vcode=" + vcode + "&width=750&height=500";
                    originalPath = InterfaceWebPath + "downloadtemplate.aspx?pid=" + pid + "&vcode=" + vcode;
                }
            }
        }
    }
}
