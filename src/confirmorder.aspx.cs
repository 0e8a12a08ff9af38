/*
 * Builds the order confirmation view for the pictures kept in cookies. Page_Load runs the basepage
 * load, then ParamsCheck requires paysign and calls LoadOrderInfo. LoadOrderInfo fetches the
 * user's prices, the default delivery address or email, and the express fee for that address's
 * province, then queries one row per picture, falling back to older tables. Each row is rendered
 * through GetRowData, which adds to prFee and may switch the page from the email form to the
 * receiver form and set expFee. Because of this, totalFee can only be summed after the table is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Text;
using System.Data;

using SolaUtils;

namespace XF_Web_Concise
{
    public partial class confirmorder : basepage
    {
        /// <summary>
        /// Starts as the value of the first entry in expfee.xml, then is replaced by the entry
        /// matching the address province; it reaches expFee only once a row has prints.
        /// </summary>
        public int EXPFEE = 0;
        /// <summary>
        /// Compared against "collection", "s_print_deal" and "only_print" to choose which fees
        /// apply; an empty value sends the user back to choosecertificate.aspx.
        /// </summary>
        public string paysign = "";
        public string dealtype = "";
        public double colFee = 0;
        public double prFee = 0;
        public double expFee = 0;
        public double totalFee = 0;

        /// <summary>
        /// These markup strings start on the email form; GetRowData flips them to the receiver form
        /// at the first row with prints.
        /// </summary>
        public string email_visible = "block";
        public string receiver_visible = "none";
        public string expbox_visible = "none";
        public string shoppingSign = "";
        public string formtype = "email";

        public string tableHtml = "";
        public string receiveHTML = "";
        public string otherAdHTML = "";
        public string defemail = "";

        public string interfacePath = "";

        /// <summary>
        /// Defaults only; LoadOrderInfo overwrites all four with the TORLATECPrice values for the
        /// current uid.
        /// </summary>
        public double handlingFee = 8;
        public double printFee = 5;
        public double addFee = 2;
        public double printFreeCount = 1; 
        public string interFaceWebPath = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            ParamsCheck();
        }

        /// <summary>
        /// Doubles single quotes so a value fits inside a quoted SQL literal, e.g. O'Neil becomes
        /// O''Neil; null gives an empty string.
        /// </summary>
        private static string SqlEsc(string s)
        {
            return s == null ? "" : s.Replace("'", "''");
        }

        private void ParamsCheck()
        {
            paysign = Request.Params["paysign"] != null ? Request.Params["paysign"] : "";
            if (paysign == "")
            {
                Response.Redirect("~/choosecertificate.aspx");
                Response.End();
            }
            LoadOrderInfo();
        }

        private void LoadOrderInfo()
        {
            TORLATECPrice price = new TORLATECPrice(uid);
            handlingFee = price.handlingFee;
            printFee = price.printFee;
            addFee = price.addFee;
            printFreeCount = price.printFreeCount;
            interFaceWebPath = System.Configuration.ConfigurationManager.AppSettings["InterFaceWebPath"];


            Dictionary<string, string> picInfoDic = PrivateFun.LoadPicCookies(this, paysign, "");
            // With no pictures in the cookies, Response.Redirect ends the response here, so
            // nothing below runs.
            if (picInfoDic.Count <= 0) Response.Redirect("~/choosecertificate.aspx");
            // Collection charges the handling fee per picture, e.g. 3 pictures at 8 give colFee
            // 24.
            if (paysign == "collection") colFee = handlingFee * picInfoDic.Count;
            // A print deal with dealtype 1 charges one flat addFee whatever the picture count;
            // other paysigns leave colFee at 0.
            if (paysign == "s_print_deal" && Request.Params["dealtype"] == "1")
            {
                dealtype = Request.Params["dealtype"];
                colFee = addFee;
            }
            interfacePath = System.Configuration.ConfigurationManager.AppSettings["InterFaceWebPath"];
            //加载地址和价钱
            String[] picInfoArr = new String[picInfoDic.Count];
            picInfoDic.Keys.CopyTo(picInfoArr, 0);
            // Builds an IN clause from the escaped cookie keys, e.g. keys A1 and B2 give in
            // ('A1','B2').
            String picInfoStr = "in ('" + String.Join("','", picInfoArr.Select(k => SqlEsc(k))) + "')";
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            xmldoc.Load(interFaceWebPath + "resources/configfiles/expfee.xml");
            System.Xml.XmlNode expressFeeNode = xmldoc.SelectSingleNode("//expressfee");
            // The default express fee is the value attribute of the first child of the expressfee
            // node.
            EXPFEE = int.Parse(expressFeeNode.ChildNodes[0].Attributes["value"].Value);
            OracleDB odb_XFDB = null, odb_XFBUDB = null;
            DataTable dt = null;
            string sqlStr = "";
            try
            {
                odb_XFDB = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                //加载收件人信息
                if (uid != "" && uid != null)
                {
                    // The inner ordering puts the highest defad first and then the lowest seq_id;
                    // rownum=1 keeps that single row as the default address.
                    sqlStr = "select * from(select * from e_exp_address where user_id='" + SqlEsc(uid) + "' order by defad desc,seq_id asc) where rownum=1";
                    dt = odb_XFDB.RunSqlGetDataTable(sqlStr);

                    if (dt.Rows.Count <= 0)
                    {
                        // With no saved address, the same span ids are written empty and the email
                        // comes from e_user; a missing user row makes Rows[0] throw into the catch
                        // below.
                        receiveHTML = "<div id='seq' value=''><p><span id='receiverSpan'></span>，<span id='provinceSpan'></span>，<span id='citySpan'></span>，<span id='addressSpan'></span>，<span id='postcodeSpan'></span></p><p><span id='phoneSpan'></span>，<span id='emailSpan'></span></p></div>";
                        sqlStr = "select email from e_user where user_id='" + SqlEsc(uid) + "'";
                        defemail = odb_XFDB.RunSqlGetDataTable(sqlStr).Rows[0][0].ToString();
                    }
                    else
                    {
                        defemail = dt.Rows[0]["email"].ToString();
                        string province = "";
                        // Scans the expressfee entries for a name equal to the address province;
                        // with no match, EXPFEE keeps the first entry's value.
                        foreach (System.Xml.XmlNode node in xmldoc.SelectSingleNode("//expressfee"))
                        {
                            province = node.Attributes["name"].Value;
                            if (province == dt.Rows[0]["province"].ToString())
                            {
                                EXPFEE = int.Parse(node.Attributes["value"].Value);
                                break;
                            }
                        }
                        // Fills the spans from the address row; seq_id goes into the value
                        // attribute of the seq div.
                        receiveHTML = String.Format("<div id='seq' value='{7}'><p><span id='receiverSpan'>{0}</span>，<span id='provinceSpan'>{1}</span>，<span id='citySpan'>{2}</span>，<span id='addressSpan'>{3}</span>，<span id='postcodeSpan'>{4}</span></p><p><span id='phoneSpan'>{5}</span>，<span id='emailSpan'>{6}</span></p></div>",
                        dt.Rows[0]["receiver"].ToString(),
                        dt.Rows[0]["province"].ToString(),
                        dt.Rows[0]["city"].ToString(),
                        dt.Rows[0]["address"].ToString(),
                        dt.Rows[0]["postcode"].ToString(),
                        dt.Rows[0]["phone"].ToString(),
                        dt.Rows[0]["email"].ToString(),
                        dt.Rows[0]["seq_id"].ToString());
                    }
                }
                string uemail = Request.Params["upload_email"] != null ? Request.Params["upload_email"] : "";
                String pattern = "^[0-9\\-._a-zA-Z]{1,}@[0-9\\-._a-zA-Z]{1,}\\.[0-9\\-._a-zA-Z]{1,}$";
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(pattern);
                if (uemail != "" && reg.IsMatch(uemail)) defemail = uemail;
                //获取详细信息
                sqlStr = "select u.picture_id as 相片信息,c.mc as \"技术服务费(张)\",'' as \"冲印服务费(版)\",'' as 冲印数量,'' as 小计 from u_upload_auto u,u_cert_type c where u.zjlx=c.dm  and u.picture_id " + picInfoStr + " order by upload_time asc";
                dt = odb_XFDB.RunSqlGetDataTable(sqlStr);
                // Fewer rows than pictures means some ids are not in u_upload_auto, so each
                // missing id is searched one at a time.
                if (dt.Rows.Count < picInfoArr.Length)
                {
                    odb_XFBUDB = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);
                    DataTable tmpdt = null;
                    bool found = false;
                    foreach (string p in picInfoArr)
                    {
                        found = false;
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (dt.Rows[i]["相片信息"].ToString() == p)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            sqlStr = "select u.picture_id as 相片信息,c.mc as \"技术服务费(张)\",'' as \"冲印服务费(版)\",'' as 冲印数量,'' as 小计 from u_check_info u,u_cert_type c where u.zjlx=c.dm and u.picture_id ='" + SqlEsc(p) + "' order by upload_time asc";
                            tmpdt = odb_XFDB.RunSqlGetDataTable(sqlStr);

                            if (tmpdt.Rows.Count <= 0)
                            {
                                // The second fallback is a per-month table on XFBUDB, suffixed
                                // with GetPictureMonth of the id; any error there yields an empty
                                // table, leaving that picture out.
                                sqlStr = "select u.picture_id as 相片信息,c.mc as \"技术服务费(张)\",'' as \"冲印服务费(版)\",'' as 冲印数量,'' as 小计 from u_check_info_" + PrivateFun.GetPictureMonth(p) + " u,u_cert_type c where u.zjlx=c.dm and u.picture_id ='" + SqlEsc(p) + "' order by upload_time asc";
                                try
                                {
                                    tmpdt = odb_XFBUDB.RunSqlGetDataTable(sqlStr);
                                }
                                catch
                                {
                                    tmpdt = new DataTable();
                                }
                            }
                            // Merge appends the rows found, which use the same aliases; an empty
                            // tmpdt adds nothing.
                            dt.Merge(tmpdt);
                        }
                    }
                }
                // GetRowData runs per row during this call and changes prFee, expFee and the form
                // flags, so totalFee must be summed after it.
                tableHtml = PrivateFun.GetTableHTML(dt, GetRowData, true, "相片信息", true, true, 5);
                // e.g. colFee 24, prFee 10 and expFee 12 give 46.
                totalFee = colFee + prFee + expFee;
            }
            catch (Exception ex)
            {
                // Errors appear as a browser alert; JavaScriptStringEncode keeps quotes in the
                // message from ending the script string.
                Response.Write("<script type='text/javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
            }
            finally
            {
                // Only the table dt last refers to is disposed here.
                if (dt != null) dt.Dispose();
                if (odb_XFDB != null) odb_XFDB.Dispose();
                if (odb_XFBUDB != null) odb_XFBUDB.Dispose();
            }
        }

        /// <summary>
        /// Renders one row's cells by column position: 0 images and certificate name, 1 handling
        /// fee, 2 price per edition, 3 print count, 4 subtotal. It also adds to prFee and may
        /// switch the form, so it must run only once per row.
        /// </summary>
        private string GetRowData(DataRow dr)
        {
            StringBuilder strSB = new StringBuilder();

            string phtml = "";

            double pnum = 0;
            string picid = dr["相片信息"].ToString();
            // An MD5 of the id plus a fixed key, passed with every image URL below.
            string vcode = StringUtils.MD5Encode(picid + "PHOTO_RECEIPT_KEY_PLACEHOLDER");
            // The count comes from the cookie "numlist" plus the id, URL-decoded and parsed as an
            // integer, and is 0 when absent; only_print always counts one print.
            if (paysign == "collection" || paysign == "s_print_deal") pnum = Request.Cookies["numlist" + picid] != null ? int.Parse(Server.UrlDecode(Request.Cookies["numlist" + picid].Value)) : 0;
            if (paysign == "only_print") pnum = 1;


            // Only prints beyond the free count cost money, e.g. 3 prints with 1 free and printFee
            // 5 add 10; 1 print adds 0.
            if (pnum > 0 && pnum >= printFreeCount) prFee += (pnum - printFreeCount) * printFee;
            // The first row with prints swaps to the receiver form and charges the express fee;
            // the receiver_visible check keeps this to once per page.
            if (pnum > 0 && receiver_visible == "none")
            {
                receiver_visible = "block";
                email_visible = "none";
                expbox_visible = "block";
                formtype = "receiver";
                expFee = EXPFEE;
            }


            for (int i = 0; i < dr.ItemArray.Length; i++)
            {
                if (i == 0)
                {
                    // Ids not starting with ZH also get a receipt thumbnail; Substring needs at
                    // least two characters.
                    if (picid.Substring(0, 2) != "ZH")
                    {
                        phtml = "<img alt='' src='" + interfacePath + "huizhithumbnail.aspx?pid=" + picid + "&vcode=" + vcode + "&width=55&height=35&nopid=yes' />";
                    }
                    phtml = phtml + "<img alt='' src='" + interfacePath + "showtemplate.aspx?pid=" + picid + "&vcode=" + vcode + "&width=55&height=40' />";
                    // dr[1] is the certificate name from u_cert_type, shown under the images.
                    phtml = phtml + "<span style='margin-top:8px;'>" + dr[1].ToString() + "</span>";

                    strSB.Append("<td style='padding-left:15px;text-align:left;' onmouseover='javascript:showPicTip(\"" + picid + "\",this);' onmouseout='javascript:hidePicTip();' url='" + interfacePath + "showphoto.aspx?pid=" + picid + "&vcode=" + vcode + "&ptype=getphoto'><div style='display:inline-block;'>" + phtml + "</div></td>");
                    continue;
                }

                if (i == 1)
                {
                    if (paysign == "collection")
                    {
                        // A fee of exactly 8 adds a second note line under the price.
                        if (handlingFee == 8)
                            strSB.Append("<td>&yen;" + handlingFee.ToString("0.00") + "<p style='font-size:12px;'>（老用户优惠价）</p></td>");
                        else
                            strSB.Append("<td>&yen;" + handlingFee.ToString("0.00") + "</td>");
                    }
                    else
                    {
                        strSB.Append("<td>-</td>");
                    }
                }
                if (i == 2)
                {
                    phtml = "-";
                    // Shows "-" with no prints, 0.00 when all prints fall within the free count,
                    // and otherwise printFee, e.g. 1 print with 1 free shows 0.00.
                    if (pnum > 0 && pnum - printFreeCount <= 0) phtml = "&yen;0.00";
                    else if (pnum > 0 && pnum - printFreeCount > 0) phtml = "&yen;" + printFee.ToString("0.00");
                    strSB.Append("<td id='" + picid + "pprice_td'>" + phtml + "</td>");
                    continue;
                }
                if (i == 3)
                {
                    if (pnum > 0) strSB.Append("<td>" + pnum + "</td>");
                    else
                        strSB.Append("<td>-</td>");
                    continue;
                }
                if (i == 4)
                {


                    double nowFee = 0;
                    // Paid prints plus, for collection, the handling fee, e.g. 3 prints, 1 free,
                    // printFee 5 and handlingFee 8 give 18.00.
                    if (pnum > 0 && pnum >= printFreeCount) nowFee = (pnum - printFreeCount) * printFee;
                    else if ((pnum > 0 && pnum < printFreeCount) || pnum <= 0) nowFee = 0;
                    if (paysign == "collection") nowFee += handlingFee;
                    strSB.Append("<td>&yen;" + nowFee.ToString("0.00") + "</td>");
                }
            }

            return strSB.ToString();
        }

    }
}
