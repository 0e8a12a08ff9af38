namespace XF_Web_Concise
{
    public partial class printhuizhi
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
