/*
 * Sends a stored photo back as a JPEG image. Page_Load needs both `pid` and `rtype` in the query
 * string and passes them through PrivateFun.ReplaceSpecialChar. The value PHOTOCUT sends the photo
 * through a native routine that works on temporary files. Any other value picks a source table and
 * a target size. Both paths load the image bytes through GetPhotoDataTable, which tries three
 * places in turn: the given table in the XFDB database, then e_xp_storage, then a month-suffixed
 * table in the XFBUDB database. When no row is found the response is ended with no body.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using SolaUtils;

namespace XF_Web_Concise
{
    public partial class ShowPhoto : System.Web.UI.Page
    {
        /// <summary>
        /// Native routine that takes a source file path and a result file path. PhotoCut judges its
        /// success only by whether the result file exists afterwards.
        /// </summary>
        [DllImport("DllDrawManContour.dll")]
        private static extern void ContourDraw(string src, string re);

        protected void Page_Load(object sender, EventArgs e)
        {
            // If either parameter is missing, no image is written and the page renders normally.
            if (string.IsNullOrEmpty(Request.QueryString["pid"]) || string.IsNullOrEmpty(Request.QueryString["rtype"]))
                return;

            // Both values are upper-cased, so `rtype=hz` matches the "HZ" branch. The pid used in
            // every SQL lookup is the upper-cased form.
            string pid = PrivateFun.ReplaceSpecialChar(Request.QueryString["pid"]).ToUpper();
            String rtype = PrivateFun.ReplaceSpecialChar(Request.QueryString["rtype"]).ToUpper();

            switch (rtype)
            {
                // This path always reads from u_xp_auto and always outputs a 280 by 240 image,
                // whatever the other parameters are.
                case "PHOTOCUT":
                    PhotoCut(pid); 
                    break;
                default:
                    GetPhoto(pid, rtype);
                    break;
            }
        
        }

        /// <summary>
        /// Writes the photo to disk, runs ContourDraw on it, then reads back the result file,
        /// resizes it and streams it as JPEG. The temporary directory is removed on both the
        /// success path and the no-result path.
        /// </summary>
        private void PhotoCut(string pid)
        {
            DataTable dt = new DataTable();
            GetPhotoDataTable(ref dt, "u_xp_auto", pid);

            if (dt.Rows.Count > 0)                 
            {
                try
                {
                    byte[] buffer = (byte[])dt.Rows[0]["xp"];
                    System.Drawing.Image bitmap = System.Drawing.Image.FromStream(new MemoryStream(buffer));

                    // The GUID "N" format is 32 hex digits with no hyphens. Two requests for the
                    // same pid therefore never share raw or cut files.
                    string tempDir = AppDomain.CurrentDomain.BaseDirectory + @"PhotoCut\" + pid + "_" + Guid.NewGuid().ToString("N") + @"\";//每次请求各用一个目录
                    string rawPic = tempDir + @"RAW_" + pid + ".jpg";
                    string pcutPic = tempDir + @"CUT_" + pid + ".jpg";

                    if (!Directory.Exists(tempDir))
                    {
                        Directory.CreateDirectory(tempDir);
                    }

                    // The decoded image is written as a JPEG file because the native routine works
                    // on paths, not bytes. It is disposed before the call.
                    bitmap.Save(rawPic, System.Drawing.Imaging.ImageFormat.Jpeg);
                    bitmap.Dispose();
                    ContourDraw(rawPic, pcutPic);

                    if (System.IO.File.Exists(pcutPic))
                    {
                        // The cut file is decoded, re-encoded as JPEG in memory and resized to 280
                        // by 240. The file stream must be closed before Directory.Delete, since an
                        // open handle on the file would make the delete fail.
                        FileStream fs = new FileStream(pcutPic, FileMode.Open, FileAccess.Read);
                        Bitmap p = (Bitmap)Bitmap.FromStream(fs);
                        MemoryStream ms = new MemoryStream();

                        p.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                        byte[] picData = ms.ToArray();
                        picData = HzPic.ResizeImageFile(picData, 280, 240);
                        ms.Dispose();
                        p.Dispose();
                        fs.Dispose();
                        Directory.Delete(tempDir, true);

                        Response.ContentType = "image/JPEG";
                        Response.OutputStream.Write(picData, 0, picData.Length);
                    }
                    else
                    {
                        // When the routine produced no output, the directory is still removed and
                        // the response ends empty.
                        Directory.Delete(tempDir, true);
                        Response.End();
                    }
                }
                catch
                {
                    // Any failure in this path ends the response with no image: an unreadable
                    // blob, a file error, or an error from the native call.
                    Response.End();
                    return;
                }
            }
            else
            {
                Response.End();
                return;
            }
        }

        /// <summary>
        /// Defaults to u_xp at 280 wide by 240 high, and each recognised rtype overrides the table,
        /// the size or both. For example, "YT2" reads u_xp_auto at 75 by 110, and "PAYOK" keeps
        /// u_xp at 95 by 140. An unrecognised rtype keeps the defaults.
        /// </summary>
        private void GetPhoto(string pid, String rtype)
        {
            int height = 240;
            int width  = 280;
            string table = "u_xp";

            if (rtype == "HZ") //底片库灰指
            {
                table = "u_hzxp";
            }
            else if (rtype == "YT") //预审图压缩
            {
                table = "u_xp_auto";
            }
            else if (rtype == "YT2") //预审图压缩
            {
                width = 75;
                height = 110;
                table = "u_xp_auto";
            }
            else if (rtype == "PAYOK") //支付成功
            {
                width = 95;
                height = 140;
            }
            else if (rtype == "EMAILPHOTO") //发送邮件
            {
                width = 165;
                height = 110;
            }
            else if (rtype == "SEARCH") //我的照片搜索结果
            {
                width = 105;
                height = 140;
            }
            else if (rtype == "ORDER") //我的订单图片
            {
                width = 30;
                height = 45;
            }
            else if (rtype == "MYOEDER")
            {
                width = 100;
                height = 150;
            }
            DataTable dt = new DataTable();
            GetPhotoDataTable(ref dt, table, pid);

            if (dt.Rows.Count > 0)
            {
                // Only the first row is used. There is no catch in this method, so a null blob or
                // undecodable bytes raise out of Page_Load.
                byte[] buffer = (byte[])dt.Rows[0]["xp"];
                Stream stream = new MemoryStream(buffer);
                Bitmap p = (Bitmap)Bitmap.FromStream(stream);                               
                MemoryStream ms = new MemoryStream();
                
                // The photo is always re-encoded as JPEG before HzPic.ResizeImageFile, whatever
                // format it was stored in, which matches the content type set below.
                p.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                byte[] picData = ms.ToArray();
                picData = HzPic.ResizeImageFile(picData, width, height);
                ms.Dispose();
                p.Dispose();
                stream.Dispose();

                Response.ContentType = "image/JPEG";
                Response.OutputStream.Write(picData, 0, picData.Length);                 
            }
            else
            {
                Response.End();
            }
        }

        /// <summary>
        /// `dt` is passed by reference because each fallback query replaces the table. On an error,
        /// the caller keeps whatever table was last assigned, which starts as the caller's empty
        /// one, so it sees zero rows.
        /// </summary>
        private void GetPhotoDataTable(ref DataTable dt, String table, String pid)
        {
            // Single quotes are doubled for the SQL literal, so `A'B` becomes `A''B`. The table
            // name is not escaped: it comes only from the fixed names chosen in GetPhoto and
            // PhotoCut.
            string sqlPid = pid.Replace("'", "''");
            string sql = "select xp from " + table + " where picture_id='" + sqlPid + "'";
            OracleDB db = null;

            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                dt = db.RunSqlGetDataTable(sql);

                // Second attempt is e_xp_storage in the same database. An error there is ignored
                // and leaves the empty result in place.
                if (dt.Rows.Count <= 0)
                {
                    //从非统一格式中convert
                    sql = "select xp from e_xp_storage where picture_id='" + sqlPid + "'";
                    try
                    {
                        dt = db.RunSqlGetDataTable(sql);
                    }
                    catch
                    {
                        //ignore
                    }
                }

                // The XFDB connection is disposed before XFBUDB replaces it, so the finally block
                // only has to dispose the current one. That query targets the table name plus "_"
                // plus PrivateFun.GetPictureMonth(pid).
                if (dt.Rows.Count <= 0)
                {
                    db.Dispose();
                    //穿透分库
                    db = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);
                    sql = "select xp from " + table + "_" + PrivateFun.GetPictureMonth(pid) + " where picture_id='" + sqlPid + "'";
                    try
                    {
                        dt = db.RunSqlGetDataTable(sql);
                    }
                    catch
                    {
                        //ignore
                    }
                }
            }
            catch
            {
                //ignore
            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }
        }
    }
}
