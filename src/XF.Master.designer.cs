namespace XF_Web_Concise
{
    public partial class XF
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead mResetPasswordHead1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder mResetPasswordTitle;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder mResetPasswordHead;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder mResetPasswordBody;

        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder mTitle;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder mHead;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder mBody;
    }
}
