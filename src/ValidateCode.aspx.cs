/*
 * Serves a PNG captcha. A fresh four-digit code goes into the session under verifyCode and is
 * drawn onto an 80×30 image, so each request for this page replaces the code the session held
 * before.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace XF_Web_Concise
{
    /// <summary>
    /// 图片验证码：随机4位数字画成图片，保存在Session["verifyCode"]
    /// </summary>
    public partial class ValidateCode : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string code = PrivateFun.GetRandomNumberString(4);
            Session["verifyCode"] = code;

            Random r = new Random();
            using (Bitmap bmp = new Bitmap(80, 30))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font("WenQuanYi Zen Hei", 16, FontStyle.Bold))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.White);
                // Six silver lines with random end points, drawn under the digits as noise.
                for (int i = 0; i < 6; i++)
                    g.DrawLine(Pens.Silver, r.Next(80), r.Next(30), r.Next(80), r.Next(30));
                for (int i = 0; i < code.Length; i++)
                    g.DrawString(code[i].ToString(), font, Brushes.DarkBlue, 6 + i * 18, r.Next(0, 6));
                bmp.Save(ms, ImageFormat.Png);
                Response.ContentType = "image/png";
                Response.BinaryWrite(ms.ToArray());
            }
        }
    }
}
