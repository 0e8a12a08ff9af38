/*
 * Serves a stored photo as a JPEG image. Page_Load reads the pid and rtype query values, and
 * GetPhoto maps rtype to a source table and a target size. GetPhotoDataTable then looks the
 * picture up through a chain of fallback queries. The blob in the first returned row is decoded
 * and re-encoded as JPEG. It is then returned at its own size, scaled to cover a box by
 * ResizeImageFileToCover, or passed to HzPic.ResizeImageFile; when no row is found the response
 * ends with no image.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Configuration;
using System.Data;

namespace XF_Web_Concise
{
    public partial class Photo : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both query values are required; a request missing either one gets an empty response.
            if (string.IsNullOrEmpty(Request.QueryString["pid"]) || string.IsNullOrEmpty(Request.QueryString["rtype"]))
                return;
            // The values are upper-cased after PrivateFun.ReplaceSpecialChar, so the rtype
            // comparisons below match whatever casing the caller used.
            string pid = PrivateFun.ReplaceSpecialChar(Request.QueryString["pid"]).ToUpper();
            string rtype = PrivateFun.ReplaceSpecialChar(Request.QueryString["rtype"]).ToUpper();

            GetPhoto(pid, rtype);
        }

        private void GetPhoto(string pid, string rtype)
        {
            int height = 0;
            int width = 0;
            // This is the default table, and only YTK and YTLL switch to u_xp_auto. A dimension
            // left at 0 is meant to be derived later from the image's aspect ratio.
            string tablename = "u_xp";
            if (rtype == "YTK")
            {
                tablename = "u_xp_auto";
                height = 144;
                width = 216;
            }
            else if (rtype == "YTLL")
            {
                tablename = "u_xp_auto";
                height = 600;
                width = 900;
            }
            else if (rtype == "ZJZXP")
            {
                // Only the height is fixed here; the width is computed from the source aspect
                // ratio further down.
                height = 100;
            }
            else if (rtype == "ZJZXPDT")
            {
            }

            DataTable dt = new DataTable();
            // GetPhotoDataTable replaces dt with the result of each lookup it runs. If the very
            // first query throws, dt keeps this empty table, so the row check below falls through
            // to Response.End.
            GetPhotoDataTable(ref dt, tablename, pid);

            if (dt.Rows.Count > 0)
            {
                Byte[] b_xp = (Byte[])dt.Rows[0]["xp"];
                System.IO.Stream stream = new System.IO.MemoryStream(b_xp);
                // The blob is decoded only to re-encode it as JPEG and to read its pixel size for
                // the ratio calculations.
                Bitmap thumbmap = (Bitmap)System.Drawing.Image.FromStream(stream);

                MemoryStream stream1 = new MemoryStream();
                thumbmap.Save(stream1, System.Drawing.Imaging.ImageFormat.Jpeg);
                byte[] bt = stream1.ToArray();
                stream1.Dispose();

                if (height == 0)
                {
                    // None of the rtype branches sets a width without a height, so this only runs
                    // when width is also 0 and yields 0.
                    height = (int)Math.Floor(width * thumbmap.Height * 1.0 / thumbmap.Width);
                }

                if (width == 0)
                {
                    // For ZJZXP the width follows the aspect ratio: height 100 with a 300x400
                    // source gives floor(100*300/400) = 75.
                    width = (int)Math.Floor(height * thumbmap.Width * 1.0 / thumbmap.Height);
                }

                // ZJZXPDT keeps the re-encoded JPEG at its original size. YTK is scaled to cover
                // its box, and every other rtype goes through HzPic.ResizeImageFile with the
                // computed box.
                if (rtype == "ZJZXPDT")
                {
                }
                else if (rtype == "YTK")
                {
                    bt = ResizeImageFileToCover(bt, width, height);
                }
                else
                {
                    bt = HzPic.ResizeImageFile(bt, width, height);
                }
                thumbmap.Dispose();
                stream.Dispose();
                Response.ContentType = "image/JPEG";
                // The response body is the raw JPEG bytes, written straight to the output stream.
                Response.OutputStream.Write(bt, 0, bt.Length);
            }
            else
            {
                // No source returned a row, so the response is ended without any image content.
                Response.End();
            }
        }

        /// <summary>
        /// 直接截小不放大,
        /// </summary>
        /// <param name="imageFile">图片Stream</param>
        /// <param name="targetSizeW">长图目标宽度</param>
        /// <param name="targetSizeH">宽图目标高度</param>
        /// <returns>缩略图的Stream</returns>
        public static byte[] ResizeImageFileToCover(byte[] imageFile, int targetSizeW, int targetSizeH)
        {
            // This first decode is used only to read the source dimensions; a separate decode
            // below is the one that gets drawn.
            System.Drawing.Image source = System.Drawing.Image.FromStream(new MemoryStream(imageFile));
            int targetSizeovW = targetSizeW, targetSizeovH;

            // The image is scaled to the target width first; if the resulting height is short of
            // the target height, it is scaled to the target height instead, so both sides reach at
            // least the box. Example: a 1000x500 source into 216x144 gives a height of 108, which
            // is below 144, so the output becomes 288x144.
            targetSizeovH = (int)(source.Height * ((float)targetSizeW / source.Width));
            if (targetSizeovH < targetSizeH)
            {
                targetSizeovH = targetSizeH;
                targetSizeovW = (int)(source.Width * ((float)targetSizeH / source.Height));
            }

            // The image is only ever shrunk: a source that already fits inside the box on both
            // sides is returned as the original bytes.
            if (targetSizeW < source.Width || targetSizeH < source.Height)
            {
                System.Drawing.Image sourceshow = System.Drawing.Image.FromStream(new MemoryStream(imageFile));

                // The canvas takes the cover size rather than the target box, so one side of the
                // result can exceed the requested size.
                Bitmap thumbnailimg = new Bitmap(targetSizeovW, targetSizeovH, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                thumbnailimg.SetResolution(72, 72);
                Graphics g = Graphics.FromImage(thumbnailimg);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // The whole source rectangle is drawn into the whole canvas, which keeps the
                // aspect ratio because the canvas was sized proportionally.
                g.DrawImage(sourceshow, new Rectangle(0, 0, targetSizeovW, targetSizeovH), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel);

                MemoryStream memoryStream = new MemoryStream();
                thumbnailimg.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);

                source.Dispose();
                sourceshow.Dispose();
                thumbnailimg.Dispose();
                g.Dispose();
                return memoryStream.ToArray();
            }
            else
            {
                source.Dispose();
                return imageFile;
            }
        }

        /// <summary>
        /// Looks the picture up in up to four places, in order, and each later query runs only
        /// while no row has been found. The order is the given table, e_xp_storage, a
        /// month-suffixed copy of the table in XFBUDB, and then u_xp_preview back in XFDB. Each
        /// fallback swallows its own exception and moves on. An exception in the first query or in
        /// opening a connection skips all the remaining lookups.
        /// </summary>
        private void GetPhotoDataTable(ref DataTable dt, string table, string pid)
        {
            // Single quotes are doubled because pid is placed inside a quoted SQL literal.
            string safePid = pid.Replace("'", "''");
            string sql = "select xp from " + table + " where picture_id='" + safePid + "'";
            SolaUtils.OracleDB oracleDB = null;
            try
            {
                //分表
                oracleDB = new SolaUtils.OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                dt = oracleDB.RunSqlGetDataTable(sql);

                if (dt.Rows.Count <= 0)
                {
                    sql = "select xp from e_xp_storage where picture_id='" + safePid + "'";
                    try
                    {
                        dt = oracleDB.RunSqlGetDataTable(sql);
                    }
                    catch
                    {
                    }
                }

                if (dt.Rows.Count <= 0)
                {
                    // The current connection is disposed before oracleDB is reassigned, since the
                    // finally block disposes only the last one.
                    oracleDB.Dispose();
                    oracleDB = new SolaUtils.OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);

                    // The suffix comes from PrivateFun.GetPictureMonth applied to the picture id
                    // itself.
                    sql = "select xp from " + table + "_" + PrivateFun.GetPictureMonth(pid) + " where picture_id='" + safePid + "'";
                    try
                    {
                        dt = oracleDB.RunSqlGetDataTable(sql);
                    }
                    catch
                    {
                    }
                }

                if (dt.Rows.Count <= 0)
                {
                    oracleDB.Dispose();
                    oracleDB = new SolaUtils.OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);

                    sql = "select xp from u_xp_preview where picture_id='" + safePid + "'";
                    try
                    {
                        dt = oracleDB.RunSqlGetDataTable(sql);
                    }
                    catch
                    {
                    }
                }
            }
            catch { }
            finally
            {
                if (oracleDB != null) oracleDB.Dispose();
            }
        }
    }
}
