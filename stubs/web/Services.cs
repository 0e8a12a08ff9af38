// Stand-ins for the company's services that are not on this machine, served over SOAP
// (namespace http://tempuri.org/): the interface service torlatec_ws (GenerateOrder), the mail
// service sendemail_ws, the SMS service WSIF and the photo service Entrance (SetPayStatus); and
// the Alipay gateway's notify check; and the interface site's picture pages. Mail and text messages
// are delivered into the outbox folder (setting Outbox), one file a message.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Xml;
using MySqlConnector;
using SolaUtils;

namespace Stubs
{
    internal static class Common
    {
        public static void Deliver(string to, string title, string body)
        {
            string dir = HttpContext.Current.Server.MapPath(ConfigurationManager.AppSettings["Outbox"]);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N") + ".txt"),
                "To: " + to + "\nSubject: " + title + "\n\n" + body, Encoding.UTF8);
        }

        public static MySqlConnection Open()
        {
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
            conn.Open();
            return conn;
        }

        public static object Scalar(MySqlConnection conn, MySqlTransaction tran, string sql, params object[] values)
        {
            using (MySqlCommand cmd = Command(conn, tran, sql, values))
                return cmd.ExecuteScalar();
        }

        public static MySqlCommand Command(MySqlConnection conn, MySqlTransaction tran, string sql, params object[] values)
        {
            MySqlCommand cmd = new MySqlCommand(sql, conn, tran);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return cmd;
        }

        public static string Answer(string code, string result, string body)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\" ?><response><head><code>" + code + "</code><result>"
                + System.Security.SecurityElement.Escape(result) + "</result></head><body>" + body + "</body></response>";
        }

        public static string Text(XmlDocument doc, string path)
        {
            XmlNode node = doc.SelectSingleNode(path);
            return node == null ? "" : node.InnerText;
        }
    }

    [WebService(Namespace = "http://tempuri.org/")]
    public class torlatec_ws : WebService
    {
        [WebMethod]
        public string SoftwareInterface(string strRequest)
        {
            try
            {
                XmlDocument req = new XmlDocument();
                req.LoadXml(strRequest);
                string type = Common.Text(req, "//head/type");
                if (type != "GenerateOrder")
                    return Common.Answer("0", "不支持的请求类型：" + type, "");
                if (Common.Text(req, "//head/info") != StringUtils.MD5Encode(type + ConfigurationManager.AppSettings["VerifyCodeKey"] + Common.Text(req, "//body/checkcode")))
                    return Common.Answer("0", "校验码错误", "");
                XmlNodeList pictures = req.SelectNodes("//body/picturelist/picture");
                if (pictures.Count == 0)
                    return Common.Answer("0", "没有图像", "");
                string paysign = Common.Text(req, "//body/paysign");
                string sertype = paysign == "collection" ? "01" : paysign == "only_print" ? "04" : "02";
                double total = Convert.ToDouble(Common.Text(req, "//body/total_money"));
                string userId = Common.Text(req, "//body/user_id");
                using (MySqlConnection conn = Common.Open())
                using (MySqlTransaction tran = conn.BeginTransaction())
                {
                    string orderNo = "DG" + DateTime.Now.ToString("yyyyMMdd") + ((long)Common.Scalar(conn, tran, "select nextval(seq_espace_ddid)") + 100000000).ToString().Substring(1);
                    string payNo = Common.Text(req, "//body/preorderid") + DateTime.Now.ToString("yyMMdd") + ((long)Common.Scalar(conn, tran, "select nextval(edz_order_id)") + 100000000).ToString().Substring(1);
                    Common.Command(conn, tran, "insert into x_kddd(order_number,order_type,user_id,email,phone,receiver,to_area,to_address,ismail,postcode,mailfee,remarks,total_money,vip_discount,actual_money,order_status,pay_number,soft_type,order_time) values(@p0,'01',@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,100,@p11,'0',@p12,@p13,now())",
                        orderNo, userId == "" ? null : userId, Common.Text(req, "//body/email"), Common.Text(req, "//body/phone"), Common.Text(req, "//body/receiver"),
                        Common.Text(req, "//body/to_area"), Common.Text(req, "//body/to_address"), Common.Text(req, "//body/ismail"), Common.Text(req, "//body/postcode"),
                        Convert.ToDouble(Common.Text(req, "//body/mailfee")), Common.Text(req, "//body/remarks"), total, payNo, Common.Text(req, "//body/clientname")).ExecuteNonQuery();
                    foreach (XmlNode picture in pictures)
                    {
                        int number = Convert.ToInt32(picture.Attributes["number"].Value);
                        Common.Command(conn, tran, "insert into x_ddxq(order_number,picture_id,quantity,unit_price,unit_printfee,printfee,addfee,subtotal,printfreecount,sertype) values(@p0,@p1,@p2,@p3,5,@p4,2,@p5,0,@p6)",
                            orderNo, picture.InnerText, number, sertype == "01" ? 8 : 0, number * 5, total / pictures.Count, sertype).ExecuteNonQuery();
                    }
                    Common.Command(conn, tran, "insert into e_pay_order(amount,orderno,ordertime,yyid,user_id,order_type,status) values(@p0,@p1,now(),@p2,@p3,'p','0')",
                        total, payNo, orderNo, userId == "" ? null : userId).ExecuteNonQuery();
                    tran.Commit();
                    return Common.Answer("1", "下单成功", "<order_no>" + orderNo + "</order_no><pay_no>" + payNo + "</pay_no>");
                }
            }
            catch (Exception ex)
            {
                return Common.Answer("0", ex.Message, "");
            }
        }
    }

    [WebService(Namespace = "http://tempuri.org/")]
    public class sendemail_ws : WebService
    {
        [WebMethod]
        public string SentMail(string title, string body, string toEmailAddress, string key)
        {
            if (string.IsNullOrEmpty(toEmailAddress) || !toEmailAddress.Contains("@"))
                return "0:无效邮箱地址";
            Common.Deliver(toEmailAddress, title, body);
            return "1:发送成功";
        }

        [WebMethod]
        public string SendSubmitOrderEmail(string orderno, string email)
        {
            using (MySqlConnection conn = Common.Open())
            {
                StringBuilder body = new StringBuilder();
                using (MySqlDataReader r = Common.Command(conn, null, "select email,actual_money from x_kddd where order_number=@p0", orderno).ExecuteReader())
                {
                    if (!r.Read())
                        return "0:订单不存在";
                    if (string.IsNullOrEmpty(email))
                        email = r.IsDBNull(0) ? "" : r.GetString(0);
                    body.Append("<p>您的订单" + orderno + "已提交，订单金额：" + r.GetValue(1) + "元</p>");
                }
                using (MySqlDataReader r = Common.Command(conn, null, "select picture_id,quantity from x_ddxq where order_number=@p0", orderno).ExecuteReader())
                    while (r.Read())
                        body.Append("<p>图像号：" + r.GetString(0) + "，冲印数量：" + r.GetValue(1) + "</p>");
                return SentMail("订单提交成功", body.ToString(), email, "");
            }
        }
    }

    [WebService(Namespace = "http://tempuri.org/")]
    public class WSIF : WebService
    {
        [WebMethod]
        public string GetResult(string strRequest, byte[] fileData, string key)
        {
            XmlDocument req = new XmlDocument();
            req.LoadXml(strRequest);
            string phone = Common.Text(req, "//body/phone_num");
            if (Common.Text(req, "//head/type") != "send_sms" || phone == "")
                return Common.Answer("0", "请求无效", "");
            Common.Deliver(phone, "短信", Common.Text(req, "//body/msg"));
            return Common.Answer("1", "发送成功", "");
        }
    }

    [WebService(Namespace = "http://tempuri.org/")]
    public class Entrance : WebService
    {
        [WebMethod]
        public string Call(string strRequest)
        {
            XmlDocument req = new XmlDocument();
            req.LoadXml(strRequest);
            if (Common.Text(req, "//head/type") != "SetPayStatus")
                return Common.Answer("0", "不支持的请求类型", "");
            string key = ConfigurationManager.AppSettings["WsAuthKey"] + DateTime.Now.ToString("yyyyMMdd");
            if (Common.Text(req, "//head/sign") != StringUtils.MD5Encode(key + Common.Text(req, "//head/user"))
                || Common.Text(req, "//body/sign") != StringUtils.MD5Encode(key + Common.Text(req, "//body/id")))
                return Common.Answer("0", "签名错误", "");
            return Common.Answer("1", "设置成功", "<id>" + Common.Text(req, "//body/id") + "</id><tag>" + Common.Text(req, "//body/tag") + "</tag>");
        }
    }

    /// <summary>
    /// The Alipay gateway's notify check: "true" only for a notify id that a test registered
    /// (?register=ID), "false" (unpaid) for every other.
    /// </summary>
    public class AlipayGateway : IHttpHandler
    {
        private static readonly HashSet<string> registered = new HashSet<string>();

        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            string id = context.Request["register"];
            lock (registered)
            {
                if (id != null)
                    registered.Add(id);
                // The partner argument the caller sends is never read here, and the register field
                // exists only in this stub. Alipay's gateway judges a notify id together with the
                // partner it was issued for and offers no way to register one.
                context.Response.Write(id != null ? "ok" : registered.Contains(context.Request["notify_id"] ?? "") ? "true" : "false");
            }
        }
    }

    /// <summary>
    /// The interface site's picture pages (showphoto.aspx, showtemplate.aspx, …): each checks the link's code, the MD5
    /// of the picture id and one of the keys the site signs these links with (setting PhotoKeys), and answers the
    /// picture that the site's own page draws (setting SitePath) at the link's width and height. A wrong code gets none.
    /// </summary>
    public class InterfacePicture : System.Web.UI.Page
    {
        /// <param name="code">the query field that holds the link's code</param>
        /// <param name="page">the site's page that draws the picture</param>
        /// <param name="pcodeKey">the setting that holds the key of the site page's own pcode, for a download</param>
        protected void HandOn(string code, string page, string pcodeKey)
        {
            string pid = Request["pid"] ?? "";
            if (!ConfigurationManager.AppSettings["PhotoKeys"].Split(',').Any(k => StringUtils.MD5Encode(pid + k) == (Request[code] ?? "").ToUpper()))
            {
                Response.StatusCode = 403;
                Response.End();
            }
            string url = ConfigurationManager.AppSettings["SitePath"] + page + (page.Contains("?") ? "&" : "?") + "pid=" + HttpUtility.UrlEncode(pid)
                + "&w=" + HttpUtility.UrlEncode(Request["width"]) + "&h=" + HttpUtility.UrlEncode(Request["height"])
                + (pcodeKey == null ? "" : "&pcode=" + StringUtils.MD5Encode(pid + ConfigurationManager.AppSettings[pcodeKey]));
            using (WebClient site = new WebClient())
            {
                byte[] picture = site.DownloadData(url);
                Response.ContentType = site.ResponseHeaders["Content-Type"];
                if (pcodeKey != null && site.ResponseHeaders["Content-Disposition"] != null)
                    Response.AppendHeader("Content-Disposition", site.ResponseHeaders["Content-Disposition"]);
                Response.BinaryWrite(picture);
            }
            Response.End();
        }
    }
}
