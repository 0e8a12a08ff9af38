/*
 * A page that only runs the basepage Page_Load, with no extra logic.
 */
using System;

namespace XF_Web_Concise
{
    public partial class qt : basepage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
