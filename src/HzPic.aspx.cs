/*
 * Renders a picture id's record as a PNG built from an XML layout. The stored photo and its
 * check-info fields are read from XFDB or, when absent there, from month-suffixed tables on
 * XFBUDB. Page_Load picks the first page element in huizhi.xml whose pidRegex matches the id and
 * draws that element's text, img, line, rect and pic children in document order onto a 780 by 520
 * canvas. Text placeholders are filled from the database and, through GetZjtypeName, from
 * zjlx.xml, and the canvas may be rescaled before output. ResizeImageFile separately shrinks image
 * bytes to fit a box while keeping their proportions.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Web.SessionState;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolaUtils;
using Bzztc.PictureIdFunc;

namespace XF_Web_Concise
{
    public partial class HzPic : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Without a pid the handler returns without writing any image.
            if (Request.QueryString["pid"] == null || Request.QueryString["pid"] == "") return;

            int resizew = 0;
            int resizeh = 0;
            // w and h stay 0 when absent; Convert.ToInt32 throws FormatException for non-numeric
            // values.
            if (Request.QueryString["w"] != null && Request.QueryString["w"] != "")
            {
                resizew = Convert.ToInt32(Request.QueryString["w"]);
            }
            if (Request.QueryString["h"] != null && Request.QueryString["h"] != "")
            {
                resizeh = Convert.ToInt32(Request.QueryString["h"]);
            }

            // Every lookup and regex match below uses this filtered, upper-cased id.
            string picture_id = PrivateFun.ReplaceSpecialChar(Request.QueryString["pid"]).ToUpper();
            byte[] imgdata;

            string zjhm = "";
            string czdz = "";
            string zjtype = "";
            string date = "";
            string xpbz = "";
            string picTableName = "u_xp";
            // A digit in the second character selects u_hzxp. An id starting 53 has '3' there and
            // uses u_hzxp, while one starting ZCA has 'C' and keeps u_xp; the chosen name also
            // prefixes the monthly fallback table.
            if (picture_id[1] >= '0' && picture_id[1] <= '9')
            {
                picTableName = "u_hzxp";
            }

            string sql = "";
            // db stays open for the whole request because text nodes query it again while drawing;
            // xpdb is opened only when a fallback table is needed.
            OracleDB db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
            OracleDB xpdb = null;
            DataTable dt = null;

            //标准照特殊处理
            if (picture_id.Substring(0, 3) == "ZCA")
            {
                // Ids beginning ZCA take the identity number from u_jsrinfo; with no row, Rows[0]
                // throws and zjhm stays empty.
                try
                {
                    sql = "select sfzh from u_jsrinfo where picture_id='" + SqlText(picture_id) + "'";
                    zjhm = db.RunSqlGetDataTable(sql).Rows[0][0].ToString();
                }
                catch { }
            }
            // Ids beginning 53 take the identity number from u_sfzh instead.
            if (picture_id.Substring(0, 2) == "53")
            {
                try
                {
                    sql = "select sfzh from u_sfzh where picture_id='" + SqlText(picture_id) + "'";
                    zjhm = db.RunSqlGetDataTable(sql).Rows[0][0].ToString();
                }
                catch { }
            }
            // A leading non-digit character is dropped, so A123 becomes 123; an empty value is
            // left unchanged.
            if (zjhm.Length > 0 && (zjhm[0] < '0' || zjhm[0] > '9'))
            {
                zjhm = zjhm.Substring(1);
            }

            // The photo is joined to u_check_info on picture_id, so a photo with no check row is
            // not found. cjsj comes back as yyyy-mm-dd hh24:mi:ss text.
            sql = "select x.xp,c.zjlx,c.czdz,to_char(c.check_time,'yyyy-mm-dd hh24:mi:ss') as cjsj,c.xpbz from "
                + picTableName + " x,u_check_info c where x.picture_id=c.picture_Id and "
                + " x.picture_id='" + SqlText(picture_id) + "'";
            try
            {
                dt = db.RunSqlGetDataTable(sql);
                // With no row in XFDB, the same join runs on XFBUDB against both tables suffixed
                // with the id's GetPictureMonth value. If that query throws, dt stays the earlier
                // empty table and the response ends below.
                if (dt.Rows.Count <= 0)
                {
                    xpdb = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);
                    sql = "select x.xp,c.zjlx,c.czdz,to_char(c.check_time,'yyyy-mm-dd hh24:mi:ss') as cjsj,c.xpbz from "
                    + picTableName + "_" + PrivateFun.GetPictureMonth(picture_id) 
                    + " x,u_check_info_" + PrivateFun.GetPictureMonth(picture_id) + " c where x.picture_id=c.picture_Id and "
                    + " x.picture_id='" + SqlText(picture_id) + "'";
                    try
                    {
                        dt = xpdb.RunSqlGetDataTable(sql);
                    }
                    catch { }
                }

                if (dt.Rows.Count > 0)
                {
                    // Layout coordinates in huizhi.xml are pixel positions on this fixed 780 by
                    // 520 canvas.
                    Bitmap templateJPG = new Bitmap(780, 520);
                    Graphics templateG = Graphics.FromImage(templateJPG);
                    templateG.FillRectangle(new SolidBrush(System.Drawing.Color.White), 0, 0, 780, 510);

                    imgdata = (byte[])dt.Rows[0]["xp"];
                    czdz = dt.Rows[0]["czdz"].ToString();
                    // The zjlx code becomes a display name through zjlx.xml; an unknown code
                    // yields an empty string.
                    zjtype = GetZjtypeName(dt.Rows[0]["zjlx"].ToString());
                    date = dt.Rows[0]["cjsj"].ToString();
                    xpbz = dt.Rows[0]["xpbz"].ToString();
                    // The stream stays open until the cleanup below, since GDI+ requires the
                    // source stream to live as long as a Bitmap created from it.
                    MemoryStream stream = new MemoryStream(imgdata);
                    Bitmap imgpic = (Bitmap)Bitmap.FromStream(stream);
                    SolidBrush brush = new SolidBrush(System.Drawing.Color.Black);
                    // The layout file and all img files are resolved under App_data.
                    string dir = Server.MapPath("~/App_data/");
                    Dictionary<string, Font> dicFonts = new Dictionary<string, Font>();
                    string curFont = "";
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(dir + "huizhi.xml");
                    //整理字体
                    foreach (XmlNode fontNode in xmldoc.SelectNodes("//fontGroup/font"))
                    {
                        // Each font element becomes a Font keyed by its name attribute; a repeated
                        // name makes Dictionary.Add throw. font-style is parsed ignoring case, so
                        // bold gives FontStyle.Bold.
                        dicFonts.Add(fontNode.Attributes["name"].Value, new Font(fontNode.Attributes["font-family"].Value,
                            (float)Convert.ToDouble(fontNode.Attributes["font-size"].Value),
                            (FontStyle)Enum.Parse(typeof(FontStyle),
                            fontNode.Attributes["font-style"].Value, true)));
                    }
                    //默认字体
                    curFont = xmldoc.SelectSingleNode("//page").Attributes["font"].Value;

                    //temptext
                    string temptext = "";

                    //temptextfont
                    string temptextfont = "";

                    //匹配pageconfig
                    XmlNode usePageConfig = null;
                    Regex re = null;
                    // The first page in document order whose pidRegex matches is used, so narrower
                    // patterns must precede broader ones. The default font above was read from the
                    // first page element, whichever page matches.
                    foreach (XmlNode pageConfig in xmldoc.SelectNodes("//page"))
                    {
                        re = new Regex(pageConfig.Attributes["pidRegex"].Value);
                        if (re.IsMatch(picture_id))
                        {
                            usePageConfig = pageConfig;
                            break;
                        }
                    }
                    if (usePageConfig == null)
                    {
                        // An id matched by no page aborts rendering with an exception.
                        throw new Exception("没有找到图像号对应的回执");
                    }

                    //浏览命令集
                    foreach (XmlNode node in usePageConfig.ChildNodes)
                    {
                        //绘制文字
                        if (node.Name == "text")
                        {
                            // Text nodes draw their inner text at x,y. Element names are compared
                            // exactly, so a child with any other name is skipped.
                            float x = 0;
                            float y = 0;
                            temptext = node.InnerText;

                            // Only text nodes carrying an info attribute get placeholder
                            // substitution; all others are drawn verbatim.
                            if (node.Attributes["info"] != null)
                            {
                                string shown_id = picture_id;//只遮住显示的图像号，后面的查询仍用原图像号
                                // When the referring URL's last segment is resultveiwing.aspx,
                                // $pid$ is shown as asterisks, while the queries below still use
                                // the real id.
                                if (Request.UrlReferrer!=null && Request.UrlReferrer.ToString().Substring(Request.UrlReferrer.ToString().LastIndexOf("/") + 1)== "resultveiwing.aspx")
                                {
                                    shown_id = "******************";
                                }
                                // Each placeholder is a plain string replacement; placeholders
                                // missing from the text leave it unchanged.
                                temptext = temptext.Replace("$pid$", shown_id).Replace("$zjlx$", zjtype).Replace("$hkd$", czdz)
                                    .Replace("$cjsj$", date).Replace("$sfzmhm$", zjhm);
                                // For xpbz values 3, 4, 5, 7 and 9, the unit, phone and ZA04
                                // placeholders are left in the text as written.
                                if (xpbz != "3" && xpbz != "4" && xpbz != "5" && xpbz!="7" && xpbz!="9")
                                {
                                    // user_id is read from u_check_info on XFDB first, then from
                                    // its monthly table on XFBUDB; xpdb is reused if the photo
                                    // fallback already opened it.
                                    sql = "select user_id from u_check_info where picture_id='"+SqlText(picture_id)+"'";
                                    DataTable dtunitinfo = db.RunSqlGetDataTable(sql);
                                    if (dtunitinfo.Rows.Count <= 0)
                                    {
                                        if (xpdb == null)
                                        {
                                            xpdb = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);
                                        }
                                        sql = "select user_id from u_check_info_" + PrivateFun.GetPictureMonth(picture_id)
                                    + " where picture_id='" + SqlText(picture_id) + "'";
                                        try
                                        {
                                            dtunitinfo = xpdb.RunSqlGetDataTable(sql);
                                        }
                                        catch { }
                                    }
                                    // Both values read xxxxxxx when no check row or user row is
                                    // found.
                                    string tel = "xxxxxxx";
                                    string unit = "xxxxxxx";
                                    if (dtunitinfo.Rows.Count > 0)
                                    {
                                        // The user_id leads to u_user, which supplies the phone
                                        // number and unit name.
                                        sql = "select tel_num,unit_name from u_user where user_id='" + SqlText(dtunitinfo.Rows[0]["user_id"].ToString()) + "'";
                                        dtunitinfo = db.RunSqlGetDataTable(sql);
                                        if (dtunitinfo.Rows.Count > 0)
                                        {
                                            tel = dtunitinfo.Rows[0]["tel_num"].ToString();
                                            unit = dtunitinfo.Rows[0]["unit_name"].ToString();
                                        }
                                    }
                                    temptext = temptext.Replace("$unit_name$", unit).Replace("$tel_num$", tel);


                                    // Ids starting ZA04 also fill $zzd$ and $lxdh$ from u_hbrk,
                                    // with the same xxxxxxx defaults if the row is missing or the
                                    // query throws.
                                    if (picture_id.Substring(0, 4) == "ZA04")
                                    {
                                        string _zzdz = "xxxxxxx";
                                        string _lxdh = "xxxxxxx";
                                        sql = "select lxfs,zzdz from u_hbrk where picture_id='" + SqlText(picture_id) + "'";
                                        try
                                        {
                                            dtunitinfo = db.RunSqlGetDataTable(sql);
                                            if (dtunitinfo.Rows.Count > 0)
                                            {
                                                _zzdz = dtunitinfo.Rows[0]["zzdz"].ToString();
                                                _lxdh = dtunitinfo.Rows[0]["lxfs"].ToString();
                                            }
                                        }
                                        catch { }
                                        temptext = temptext.Replace("$zzd$", _zzdz).Replace("$lxdh$", _lxdh);
                                    }

                                    if (dtunitinfo != null) dtunitinfo.Dispose();
                                }
                            }


                            // A text node's font attribute overrides the page default. The name
                            // must be declared in fontGroup, or the dictionary lookup throws
                            // KeyNotFoundException.
                            if (node.Attributes["font"] != null)
                            {
                                temptextfont = node.Attributes["font"].Value;
                            }
                            else
                            {
                                temptextfont = curFont;
                            }
                            x = (float)Convert.ToDouble(node.Attributes["x"].Value);
                            y = (float)Convert.ToDouble(node.Attributes["y"].Value);
                            templateG.DrawString(temptext, dicFonts[temptextfont], brush, x, y);
                        }
                        //绘制图像
                        else if (node.Name == "img")
                        {
                            float x = 0;
                            float y = 0;

                            // Image.FromFile holds the file until disposed, so the image is copied
                            // into a new Bitmap and the file image released before drawing at its
                            // natural size.
                            System.Drawing.Image file = System.Drawing.Image.FromFile(dir + node.InnerText);
                            Bitmap img = new Bitmap(file);
                            file.Dispose();

                            x = (float)Convert.ToDouble(node.Attributes["x"].Value);
                            y = (float)Convert.ToDouble(node.Attributes["y"].Value);
                            templateG.DrawImage(img, x, y);
                            img.Dispose();
                        }
                        //绘制直线
                        else if (node.Name == "line")
                        {
                            float x1 = (float)Convert.ToDouble(node.Attributes["x1"].Value);
                            float y1 = (float)Convert.ToDouble(node.Attributes["y1"].Value);
                            float x2 = (float)Convert.ToDouble(node.Attributes["x2"].Value);
                            float y2 = (float)Convert.ToDouble(node.Attributes["y2"].Value);

                            // Lines and rectangles use a black pen of the given pen-width, with
                            // dash-style parsed ignoring case, so dash gives DashStyle.Dash.
                            Pen pen = new Pen(brush, (float)Convert.ToDouble(node.Attributes["pen-width"].Value));
                            pen.DashStyle = (System.Drawing.Drawing2D.DashStyle)Enum.Parse(enumType: typeof(DashStyle), value: node.Attributes["dash-style"].Value, ignoreCase: true);
                            templateG.DrawLine(pen, x1, y1, x2, y2);
                            pen.Dispose();
                        }
                        else if (node.Name == "rect")
                        {
                            float x = (float)Convert.ToDouble(node.Attributes["x"].Value);
                            float y = (float)Convert.ToDouble(node.Attributes["y"].Value);
                            float w = (float)Convert.ToDouble(node.Attributes["w"].Value);
                            float h = (float)Convert.ToDouble(node.Attributes["h"].Value);

                            Pen pen = new Pen(brush, (float)Convert.ToDouble(node.Attributes["pen-width"].Value));
                            pen.DashStyle = (System.Drawing.Drawing2D.DashStyle)Enum.Parse(enumType: typeof(DashStyle), value: node.Attributes["dash-style"].Value, ignoreCase: true);
                            templateG.DrawRectangle(pen, x, y, w, h);
                            pen.Dispose();
                        }
                        else if (node.Name == "pic")
                        {
                            // pic nodes draw the stored photo stretched to exactly w by h at x,y
                            // without keeping its proportions. These four values must be integers,
                            // since Convert.ToInt32 rejects 10.5.
                            int x = System.Convert.ToInt32(node.Attributes["x"].Value);
                            int y = System.Convert.ToInt32(node.Attributes["y"].Value);
                            int w = System.Convert.ToInt32(node.Attributes["w"].Value);
                            int h = System.Convert.ToInt32(node.Attributes["h"].Value);
                            Bitmap imgResize = new Bitmap(imgpic, w, h);
                            templateG.DrawImage(imgResize, x, y);
                            imgResize.Dispose();
                        }
                    }


                    // Resizing happens only when both w and h are non-zero, and the whole canvas
                    // is stretched to that size. For example, w=390 and h=260 halves each side of
                    // 780 by 520.
                    Bitmap useBitmap = templateJPG;
                    //检查是否需要缩放
                    if (resizew != 0 && resizeh != 0)
                    {
                        useBitmap = new Bitmap(resizew, resizeh);
                        Graphics g = Graphics.FromImage(useBitmap);
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        g.DrawImage(templateJPG, new Rectangle(0, 0, useBitmap.Width, useBitmap.Height), new Rectangle(0, 0, templateJPG.Width, templateJPG.Height),
                            GraphicsUnit.Pixel);
                        g.Dispose();
                    }
                    // The final bitmap is encoded to PNG in memory before any drawing object is
                    // released.
                    MemoryStream ms = new MemoryStream();
                    useBitmap.Save(ms, ImageFormat.Png);
                    byte[] pngdata = ms.ToArray();
                    // The resized copy is disposed here only when it is a separate bitmap;
                    // templateJPG itself is disposed a few lines below.
                    if (useBitmap != templateJPG) useBitmap.Dispose();
                    foreach (Font font in dicFonts.Values) font.Dispose();
                    brush.Dispose();
                    imgpic.Dispose();
                    stream.Dispose();
                    templateG.Dispose();
                    templateJPG.Dispose();
                    Response.ContentType = "image/png";
                    Response.OutputStream.Write(pngdata, 0, pngdata.Length);
                }
                else
                {
                    // No row in either database, so the response ends with no image.
                    Response.End();
                }
            }
            finally
            {
                // Data tables and both connections are released even when drawing throws.
                if (dt != null) dt.Dispose();
                if (xpdb != null) xpdb.Dispose();
                if (db != null) db.Dispose();
            }
        }
        /// <summary>
        /// Reloads zjlx.xml on every call and returns the name attribute of the item whose value
        /// equals the code, or an empty string when no item matches.
        /// </summary>
        public static string GetZjtypeName(string ZjtypeID)
        {
            string strZjtype = "";
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(HttpContext.Current.Server.MapPath("~/App_Data/zjlx.xml"));
            XmlNode node = xmldoc.SelectSingleNode("//item[@value='" + ZjtypeID + "']");
            if (node != null)
            {
                strZjtype = node.Attributes["name"].Value;
            }
            return strZjtype;
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal and turns null into an empty
        /// string.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Shrinks image bytes to fit inside targetSizeW by targetSizeH while keeping proportions,
        /// re-encoding the result as JPEG. An image already within both limits is returned as the
        /// same byte array.
        /// </summary>
        public static byte[] ResizeImageFile(byte[] imageFile, int targetSizeW, int targetSizeH)
        {
            System.Drawing.Image oldImage = System.Drawing.Image.FromStream(new MemoryStream(imageFile));

            int maxW;
            int maxH;

            maxW = targetSizeW;
            // Width is fitted first: a 1000 by 500 image in a 200 by 200 box gives 200 by 100.
            maxH = (int)(oldImage.Height * ((float)targetSizeW / oldImage.Width));

            // If the fitted height overflows, height is fixed instead. For a 500 by 1000 image,
            // maxH would be 400, so the result becomes 100 by 200.
            if (maxH > targetSizeH)
            {
                maxH = targetSizeH;
                maxW = (int)(oldImage.Width * ((float)targetSizeH / oldImage.Height));
            }


            // Scaling runs only when the box is smaller than the image on at least one side.
            if (targetSizeW < oldImage.Width || targetSizeH < oldImage.Height)
            {
                System.Drawing.Image initImage = System.Drawing.Image.FromStream(new MemoryStream(imageFile));

                //原始图片写到画布上
                Bitmap newImage = new Bitmap(maxW, maxH, PixelFormat.Format24bppRgb);
                // The canvas is 24-bit RGB at 72 dpi, so any transparency in the source is
                // dropped.
                newImage.SetResolution(72, 72);
                Graphics canvas = Graphics.FromImage(newImage);
                canvas.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                canvas.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                canvas.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                canvas.DrawImage(initImage, new Rectangle(0, 0, maxW, maxH), 0, 0, oldImage.Width, oldImage.Height, GraphicsUnit.Pixel);

                //save
                MemoryStream ms = new MemoryStream();
                // The output is JPEG whatever format the input bytes had.
                newImage.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

                oldImage.Dispose();
                initImage.Dispose();
                newImage.Dispose();
                canvas.Dispose();

                return ms.ToArray();
            }
            else
            {
                oldImage.Dispose();
                return imageFile;
            }
        }
    }
}
