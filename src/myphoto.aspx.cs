/*
 * Member page that shows two counts for the signed-in user: originals in the photo gallery whose
 * upload passed checking, and saved certificate photos. A visitor with an empty uid is sent to
 * choosecertificate.aspx by a script and the response ends. The counts stay in public string
 * fields for the markup and keep "0" if a query fails.
 */
using System;
using System.Data;

namespace XF_Web_Concise
{
    public class myphoto : basepage
    {
        public string ytCount = "0";
        public string zjzCount = "0";

        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // uid comes from basepage, and this check runs only after base.Page_Load has finished.
            if (uid == "")
            {
                Response.Write("<script type='text/javascript'>window.location='choosecertificate.aspx';</script>");
                Response.End();
            }
            else
                loadInfo();
        }

        private void loadInfo()
        {
            string sql = "";
            SolaUtils.OracleDB db = null;
            DataTable dt = null;

            try
            {
                string safeUid = uid == null ? null : uid.Replace("'", "''");
                // An original counts when check_result is 合格, when a pre-check passed with
                // check_mode 1, or when checked is 1 with any other check mode.
                sql = "select count(*) from torlatec_original_photo_gallery o,u_upload_auto u where o.user_id='" + safeUid + "' and o.picture_id=u.picture_id and ((u.check_result='合格') or (u.check_result='预审合格' and u.check_mode='1') or (u.checked='1' and u.check_mode!='1'))";
                db = new SolaUtils.OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);

                dt = db.RunSqlGetDataTable(sql);
                ytCount = dt.Rows[0][0].ToString();

                sql = "select count(*) from torlatec_certificate_photo_gallery where  user_id='" + safeUid + "'";
                dt = db.RunSqlGetDataTable(sql);
                zjzCount = dt.Rows[0][0].ToString();
            }
            catch
            {

            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }
        }
    }
}
