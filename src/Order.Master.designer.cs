namespace XF_Web_Concise
{
    public partial class Order
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder oTitle;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder oHead;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder oBody;
    }
}
