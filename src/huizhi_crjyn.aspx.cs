/*
 * Adds identity details to the receipt page. After the base check, expiry test and lookup, for
 * picture numbers starting with "53" it reads sfzh from u_sfzh and puts it into the confirmation
 * text and an extra paragraph. Otherwise the default confirmation text is kept.
 */
using System;
using System.Data;
using System.Configuration;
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
    public class huizhi_crjyn : huizhiM
    {
        public string sfzmhm = "我已核实基本信息无误 <br />并且相片为我本人<br /><br />";
        public string sfxx = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            
            // This runs only when the base Page_Load did not end the response.
            if (pid.Substring(0, 2) == "53") {
                OracleDB db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                DataTable dt = new DataTable();
                string sql = "";
                try {
                    sql = "select sfzh from u_sfzh where picture_id='" + pid.Replace("'", "''") + "'";
                    dt = db.RunSqlGetDataTable(sql);
                    string sfzh = dt.Rows[0][0].ToString();
                    // A leading letter from C to G is dropped when more follows, so "D123" becomes
                    // "123".
                    if (sfzh.Length > 1 && sfzh[0] >= 'C' && sfzh[0] <= 'G') {
                        sfzh = sfzh.Substring(1);
                    }
                    if (dt.Rows.Count > 0) {
                        sfzmhm = "我已核实身份证明信息（" + sfzh + "）无误并且相片为我本人<br/>";
                        sfxx = "<p>身份证明号码：" + sfzh + "</p>";
                    }
                } catch { } finally {
                    dt.Dispose();
                    db.Dispose();
                }
            }
        }
    }
}
