/*
 * Builds a JPEG print sheet from a stored photo and an XML-described template, then sends it as a
 * download. getimg(pid, mb, empty) takes the first model in mb.xml whose pidRegex matches the
 * photo id. It loads the photo bytes through a fallback chain of Oracle tables and pastes the
 * photo at each img position the model lists. getimg1 does the same from picmodel.xml, but lays
 * the photo out on a regular grid and adds one scaled, rotated small copy. Either result can be
 * shrunk with ResizeImageFile. Page_Load reads pid, w and h from the query string, decides from
 * pcode whether a full-size sheet may be served, and writes the bytes as an attachment.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SolaUtils;
using System.Drawing;
using System.IO; 
using System.Drawing.Imaging;
using System.Xml;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Data; 

namespace XF_Web_Concise
{
    public partial class PicDownload : System.Web.UI.Page
    {
        /// <summary>
        /// Picks a template, fetches the photo and composes the sheet; with empty set to true no
        /// photo is pasted, so the result is the template background alone at the template
        /// resolution, though the photo must still exist. The photo is decoded once and reused for
        /// every slot. Failure to find a template or a photo is reported by throwing, so a normal
        /// return always carries bytes.
        /// </summary>
        public static byte[] getimg(string pid, string mb, bool empty)
        {
            // The template code is upper-cased before it goes into the XPath attribute test, so
            // the mb attributes in the XML must be upper-case to match.
            mb = mb.ToUpper();
            byte[] ret = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(HttpContext.Current.Server.MapPath("~/App_Data/mb.xml"));
            XmlNode xn = null;

            XmlNodeList xnl = null;
            // An empty code makes every model a candidate in document order; otherwise only models
            // whose mb attribute equals the code are tried.
            if (mb == "")
            {
                xnl = doc.SelectNodes("//model");
            }
            else
            {
                xnl = doc.SelectNodes("//model[@mb=\"" + mb + "\"]");
            }
            Regex reg = null;
            // The first model whose pattern matches wins, so the order of models in mb.xml settles
            // overlaps. Regex.IsMatch is unanchored, so a pattern without ^ and $ matches anywhere
            // inside pid.
            foreach (XmlNode n in xnl)
            {
                reg = new Regex(n.Attributes["pidRegex"].Value);
                if (reg.IsMatch(pid))
                {
                    xn = n;
                    break;
                }
            }
            if (xn == null)
                throw new Exception("没有找到图像号对应的冲印模板");

            // file names an image under ~/App_Data/mb/; rsl is the DPI given to both the photo and
            // the sheet.
            string bg_fn = xn.SelectSingleNode("file").InnerText;
            int resolution = Convert.ToInt32(xn.SelectSingleNode("rsl").InnerText);

            int pic_x = 0;
            int pic_y = 0;
            int iw = 0;
            int ih = 0;
            // rft is rebuilt for every img node below, so a value from one slot never carries over
            // to the next.
            RotateFlipType rft = RotateFlipType.RotateNoneFlipNone;
            //连接数据库读取数据
            string tableName = "u_xp";
            string sql = "";
            OracleDB db = null;
            DataTable dt = new DataTable();
            try
            {
                // The photo is looked up in order: u_xp on XFDB, then e_xp_storage on the same
                // connection, then on XFBUDB a table named u_xp_ followed by
                // PrivateFun.GetPictureMonth(pid). The first query that returns rows wins, and
                // only its first row is used.
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                // Single quotes in pid are doubled so the id stays inside the SQL string literal.
                sql = "select xp from " + tableName + " where picture_id='" + pid.Replace("'", "''") + "'";
                dt = db.RunSqlGetDataTable(sql);
                if (dt.Rows.Count <= 0)
                {
                    sql = "select xp from e_xp_storage where picture_id='" + pid.Replace("'", "''") + "'";
                    // Errors from the fallback queries are swallowed, and dt keeps its previous
                    // empty result, so the chain moves on.
                    try
                    { dt = db.RunSqlGetDataTable(sql); } catch { }
                }
                if (dt.Rows.Count <= 0)
                {
                    // The first connection is disposed before db is reassigned; the finally block
                    // only sees the last connection.
                    db.Dispose();
                    db = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);
                    sql = "select xp from " + tableName + "_" + PrivateFun.GetPictureMonth(pid) + " where picture_id='" + pid.Replace("'", "''") + "'";
                    try
                    { dt = db.RunSqlGetDataTable(sql); }
                    catch { }
                }
                if (dt.Rows.Count > 0)
                {
                    // The xp column must come back as a byte array for this cast to succeed.
                    byte[] buffer = (byte[])dt.Rows[0]["xp"];
                    Stream stream = new MemoryStream(buffer);
                    // GDI+ needs the source stream open for as long as the decoded bitmap lives,
                    // which is why stream is disposed only after pic.
                    Bitmap pic = (Bitmap)System.Drawing.Image.FromStream(stream);
                    // Photo and sheet share one DPI because DrawImage with a Point scales by the
                    // ratio of the two resolutions; matching them draws the photo at its own pixel
                    // size.
                    pic.SetResolution(resolution, resolution);

                    System.Drawing.Image bgImg = System.Drawing.Image.FromFile(HttpContext.Current.Server.MapPath("~/App_Data/mb/" + bg_fn));
                    // Copying into a new Bitmap lets bgImg be disposed at once, releasing the file
                    // that Image.FromFile keeps open. It also gives a non-indexed pixel format,
                    // which Graphics.FromImage requires.
                    Bitmap sheetImg = new Bitmap(bgImg);
                    sheetImg.SetResolution(resolution, resolution);
                    bgImg.Dispose();
                    Graphics g = Graphics.FromImage(sheetImg);

                    if (!empty)
                    {
                        foreach (XmlNode n in xn.SelectNodes("img"))
                        {
                            // x and y are the top-left corner of the slot in sheet pixels; missing
                            // attributes throw here.
                            pic_x = Convert.ToInt32(n.Attributes["x"].Value);
                            pic_y = Convert.ToInt32(n.Attributes["y"].Value);
                            // A size is applied only when both w and h are present and non-empty;
                            // with either missing, both fall back to 0, meaning the photo's own
                            // size.
                            if (n.Attributes["w"] != null && n.Attributes["w"].Value != "" && n.Attributes["h"] != null && n.Attributes["h"].Value != "")
                            {
                                iw = Convert.ToInt32(n.Attributes["w"].Value);
                                ih = Convert.ToInt32(n.Attributes["h"].Value);
                            }
                            else
                            {
                                iw = 0;
                                ih = 0;
                            }
                            if (n.Attributes["rft"] != null && n.Attributes["rft"].Value != "")
                            {
                                // The rft attribute supplies only the angle, parsed
                                // case-insensitively; for example rft="90" becomes
                                // "Rotate90FlipNone" and rft="270" becomes Rotate270FlipNone.
                                rft = (RotateFlipType)Enum.Parse(typeof(RotateFlipType), "Rotate" + n.Attributes["rft"].Value + "FlipNone", true);
                            }
                            else
                            {
                                rft = RotateFlipType.RotateNoneFlipNone;
                            }
                            //加载（及旋转）图片
                            Bitmap placedPic = null;
                            // With no resize and no rotation the shared photo is drawn directly,
                            // with no copy made.
                            if (iw == 0 && ih == 0 && rft == RotateFlipType.RotateNoneFlipNone)
                            {
                                placedPic = pic;
                            }
                            else
                            {
                                // new Bitmap(pic, iw, ih) stretches to exactly iw by ih without
                                // keeping the aspect ratio.
                                if (iw != 0)
                                    placedPic = new Bitmap(pic, iw, ih);
                                else
                                {
                                    placedPic = new Bitmap(pic);
                                }
                                // The copy gets the default resolution rather than the template's,
                                // so it is reset before drawing. RotateFlip changes the copy in
                                // place; for 90 or 270 it swaps width and height.
                                placedPic.SetResolution(resolution, resolution);
                                placedPic.RotateFlip(rft);
                            }

                            //叠加图片
                            g.DrawImage(placedPic, new Point(pic_x, pic_y));
                            // Only copies are disposed; pic is shared by every slot and is freed
                            // after the loop.
                            if (placedPic != pic) placedPic.Dispose();
                        }
                    }
                    MemoryStream ms = new MemoryStream();
                    // The sheet is encoded with the default JPEG encoder settings.
                    sheetImg.Save(ms, ImageFormat.Jpeg);
                    ret = ms.ToArray();
                    g.Dispose();
                    sheetImg.Dispose();
                    pic.Dispose();
                    stream.Dispose();
                }
                else throw new Exception("照片不存在");
            }
            finally
            {
                // Runs on every path, including the thrown "photo missing" exception, so the
                // connection and table are always released.
                if (db != null)
                    db.Dispose();
                dt.Dispose();
            }

            return ret;
        }
          
        /// <summary>
        /// Same as the three-argument form with the photo pasted into every slot.
        /// </summary>
        public static byte[] getimg(string pid, string mb)
        {
            return getimg(pid, mb, false);
        }

        /// <summary>
        /// Uses whichever template matches pid first in mb.xml, then shrinks the sheet only when
        /// both iw and ih are non-zero. If either is 0, the full-size sheet is returned.
        /// </summary>
        public static byte[] getimg(string pid, int iw, int ih)
        {
            byte[] ret = getimg(pid, "");
            if (iw != 0 && ih != 0)
            {
                ret = ResizeImageFile(ret, iw, ih);
            }
            return ret;
        }
        /// <summary>
        /// Composes a grid sheet from picmodel.xml. Every element read below must exist, because
        /// SelectSingleNode returns null for a missing one and the read then throws. The background
        /// file lives directly under ~/App_Data/, not under mb/. The optional resize runs inside
        /// the try, so the connection is released after it.
        /// </summary>
        public static byte[] getimg1(string pid, int iw, int ih)
        {
            byte[] ret = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(HttpContext.Current.Server.MapPath("~/App_Data/picmodel.xml"));
            XmlNode xn = null;
            Regex reg = null;
            //根据pid寻找相应配置
            foreach (XmlNode n in doc.SelectNodes("//model"))
            {
                reg = new Regex(n.Attributes["pidRegex"].Value);
                if (reg.IsMatch(pid))
                {
                    xn = n;
                    break;
                }
            }
            if (xn == null)
                throw new Exception("没有找到图像号对应的冲印模板" + pid);

            string bg_fn = xn.SelectSingleNode("file").InnerText;
            // imgWidth and imgHeight only set the spacing of the grid; the photo itself is drawn
            // at its own pixel size.
            int resolution = Convert.ToInt32(xn.SelectSingleNode("resolution").InnerText);
            int startX = Convert.ToInt32(xn.SelectSingleNode("startX").InnerText);
            int startY = Convert.ToInt32(xn.SelectSingleNode("startY").InnerText);
            int spanX = Convert.ToInt32(xn.SelectSingleNode("spanX").InnerText);
            int spanY = Convert.ToInt32(xn.SelectSingleNode("spanY").InnerText);
            int imgWidth = Convert.ToInt32(xn.SelectSingleNode("imgWidth").InnerText);
            int imgHeight = Convert.ToInt32(xn.SelectSingleNode("imgHeight").InnerText);
            int sltX = Convert.ToInt32(xn.SelectSingleNode("sltX").InnerText);
            int sltY = Convert.ToInt32(xn.SelectSingleNode("sltY").InnerText);
            int sltWidth = Convert.ToInt32(xn.SelectSingleNode("sltWidth").InnerText);
            int sltHeight = Convert.ToInt32(xn.SelectSingleNode("sltHeight").InnerText);
            int countY = Convert.ToInt32(xn.SelectSingleNode("countY").InnerText);
            int countX = Convert.ToInt32(xn.SelectSingleNode("countX").InnerText);
            // sltRFT must be a full RotateFlipType name such as Rotate90FlipNone, matched
            // case-insensitively.
            RotateFlipType sltRFT = (RotateFlipType)Enum.Parse(typeof(RotateFlipType), xn.SelectSingleNode("sltRFT").InnerText, true);
            //连接数据库读取数据
            string tableName = "u_xp";
            string sql = "";
            OracleDB db = null;
            DataTable dt = new DataTable();
            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                sql = "select xp from " + tableName + " where picture_id='" + pid.Replace("'", "''") + "'";
                dt = db.RunSqlGetDataTable(sql);
                if (dt.Rows.Count <= 0)
                {
                    sql = "select xp from e_xp_storage where picture_id='" + pid.Replace("'", "''") + "'";
                    try
                    { dt = db.RunSqlGetDataTable(sql); } catch { }
                }
                if (dt.Rows.Count <= 0)
                {
                    db.Dispose();
                    db = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);
                    sql = "select xp from " + tableName + "_" + PrivateFun.GetPictureMonth(pid) + " where picture_id='" + pid.Replace("'", "''") + "'";
                    try
                    { dt = db.RunSqlGetDataTable(sql); }
                    catch { }
                }
                if (dt.Rows.Count > 0)
                {
                    byte[] buffer = (byte[])dt.Rows[0]["xp"];
                    Stream stream = new MemoryStream(buffer);
                    Bitmap pic = (Bitmap)System.Drawing.Image.FromStream(stream);
                    pic.SetResolution(resolution, resolution);
                    System.Drawing.Image mb = System.Drawing.Image.FromFile(HttpContext.Current.Server.MapPath("~/App_Data/" + bg_fn));
                    Bitmap sheetImg = new Bitmap(mb);
                    sheetImg.SetResolution(resolution, resolution);
                    mb.Dispose();
                    Graphics g = Graphics.FromImage(sheetImg);
                    // Cell (i, j) sits at startX + (imgWidth + spanX) * i and startY + (imgHeight
                    // + spanY) * j. For example, startX 10, imgWidth 300 and spanX 20 give columns
                    // at x = 10, 330 and 650.
                    for (int i = 0; i < countX; i++)
                    {
                        for (int j = 0; j < countY; j++)
                        {
                            g.DrawImage(pic, new Point(startX + (imgWidth + spanX) * i, startY + (imgHeight + spanY) * j));
                        }
                    }
                    // The small copy is stretched to sltWidth by sltHeight, rotated, then drawn
                    // once at sltX, sltY on top of the grid.
                    Bitmap subPic = new Bitmap(pic, sltWidth, sltHeight);
                    subPic.SetResolution(resolution, resolution);
                    subPic.RotateFlip(sltRFT);
                    g.DrawImage(subPic, new Point(sltX, sltY));
                    MemoryStream ms = new MemoryStream();
                    sheetImg.Save(ms, ImageFormat.Jpeg);
                    ret = ms.ToArray();
                    subPic.Dispose();
                    g.Dispose();
                    sheetImg.Dispose();
                    pic.Dispose();
                    stream.Dispose();
                    if (iw != 0 && ih != 0)
                    {
                        ret = ResizeImageFile(ret, iw, ih);
                    }
                }
                else throw new Exception("照片不存在");
            }
            finally
            {
                if (db != null)
                    db.Dispose();
                dt.Dispose();
            }
            
            return ret;
        }
 
        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing or empty pid ends the request before any work is done, because
            // Response.End stops page processing.
            if (Request.QueryString["pid"] == null || Request.QueryString["pid"] == "")
            {
                Response.End();
            }
            // The upper-cased pid is used for the signature check, the template lookup and the
            // download file name.
            string pid = PrivateFun.ReplaceSpecialChar(Request.QueryString["pid"]).ToUpper();
            int sizeW = 0, sizeH = 0;
            byte[] sheet = null;//未指定访问密钥时已画好的原图
            //确认图片尺寸
            if (Request.QueryString["w"] != null && Request.QueryString["w"] != "")
            {
                // A non-numeric w or h makes Convert.ToInt32 throw, so the request fails.
                sizeW = Convert.ToInt32(Request.QueryString["w"]);
            }
            if (Request.QueryString["h"] != null && Request.QueryString["h"] != "")
            {
                sizeH = Convert.ToInt32(Request.QueryString["h"]);
            }
            //防止黑客枚举猜下载地址
            if (Request.QueryString["pcode"] == null || Request.QueryString["pcode"] == "")
            {//未指定访问密钥
                // Without pcode, both sizes must be given. The sheet is rendered once here and
                // refused only when neither requested dimension is smaller than the sheet. For
                // example, a 1200x1800 sheet with w=600 and h=2000 passes because 600 < 1200, and
                // is resized to 600x900.
                if (sizeW != 0 && sizeH != 0)
                {//访问缩放后的图片不必输入访问密钥，但尺寸须小于原图，否则得到的就是原图
                    sheet = getimg(pid, "");
                    using (System.Drawing.Image original = System.Drawing.Image.FromStream(new MemoryStream(sheet)))
                    {
                        if (sizeW >= original.Width && sizeH >= original.Height)
                            Response.End();
                    }
                }
                else
                {
                    Response.End();
                }
            }
            else
            {//根据访问密钥是否正确判断是否下载原始图片
                // The expected code is the MD5 of pid plus a fixed suffix; both sides are
                // upper-cased, so the hex digits compare case-insensitively.
                if (StringUtils.MD5Encode(pid + "YOUR_SIGN_KEY").ToUpper() != Request.QueryString["pcode"].ToUpper())
                {
                    Response.End();
                }
            }


            Response.AppendHeader("Content-Disposition", "attachment;filename=" + pid + "_4R.jpg");
            Response.ContentType = "image/JPEG";
            // A sheet rendered in the unsigned branch is reused rather than drawn twice. On the
            // signed path, w or h of 0 yields the full-size sheet.
            byte[] img = sheet != null ? ResizeImageFile(sheet, sizeW, sizeH) : getimg(pid, sizeW, sizeH);
            Response.OutputStream.Write(img, 0, img.Length);
        }
        
        /// <summary>
        /// 压缩图片
        /// </summary>
        public static byte[] ResizeImageFile(byte[] imageFile, int targetSizeW, int targetSizeH)
        {
            // Fits the image inside targetSizeW by targetSizeH while keeping its aspect ratio. It
            // first fits the width; if the height then overflows, it fits the height instead. For
            // example, 1200x1800 into 400x400 gives a height of 600 > 400, so the result is
            // 266x400 after integer truncation.
            System.Drawing.Image original = System.Drawing.Image.FromStream(new MemoryStream(imageFile));

            int targetH, targetW;
            targetW = targetSizeW;
            targetH = (int)(original.Height * ((float)targetSizeW / original.Width));
            if (targetH > targetSizeH)
            {
                targetH = targetSizeH;
                targetW = (int)(original.Width * ((float)targetSizeH / original.Height));
            }

            // Only shrinks. If the box is at least as large as the image in both dimensions, the
            // same byte array is returned without re-encoding.
            if (targetSizeW < original.Width || targetSizeH < original.Height)
            {
                System.Drawing.Image imgToResize = System.Drawing.Image.FromStream(new MemoryStream(imageFile));
                // The output is always 24-bit RGB at 72 DPI, whatever the source format and
                // resolution were.
                Bitmap btm = new Bitmap(targetW, targetH, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                btm.SetResolution(72, 72);
                System.Drawing.Graphics graphic = System.Drawing.Graphics.FromImage(btm);
                graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphic.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                graphic.DrawImage(imgToResize, new Rectangle(0, 0, targetW, targetH), 0, 0, original.Width, original.Height, System.Drawing.GraphicsUnit.Pixel);
               
                MemoryStream imgStream = new MemoryStream();
                btm.Save(imgStream, System.Drawing.Imaging.ImageFormat.Jpeg);

                original.Dispose();
                imgToResize.Dispose();
                btm.Dispose();
                graphic.Dispose();
               return imgStream.ToArray();
            }
            else
            {
                return imageFile;
            }
        }
         
    }
}
