/*
 * Builds the order confirmation page. ParamsCheck requires `paysign` and then calls LoadOrderInfo.
 * LoadOrderInfo gets prices from TORLATECPrice and photo ids from PrivateFun.LoadPicCookies. It
 * takes the express fee from an XML file under the interface path and the user's preferred
 * delivery address from the database. It then gathers one database row per photo, looking in
 * u_upload_auto first and falling back to u_check_info and a month-suffixed table in XFBUDB.
 * PrivateFun.GetTableHTML renders those rows through GetRowData, which also builds up the print
 * fee and switches the form to delivery mode.
 */
using System;
using System.Web;
using System.Data;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml;
using SolaUtils;
using System.Collections.Generic;
using System.Net.Mail;

namespace XF_Web_Concise
{
    public partial class submitorder : basepage
    {
        /// <summary>
        /// Starts as the first child of the expressfee node in expfee.xml. It is replaced when a
        /// later node's name matches the saved address's province.
        /// </summary>
        public int EXPFEE = 0;
        /// <summary>
        /// 支付标志：collection样片采集费，s_print_deal简洗冲印，only_print模板冲印
        /// </summary>
        public string paysign = "";
        /// <summary>
        /// 简洗冲印的冲印方式0自取，1回递
        /// </summary>
        public string dealtype = "";
        //样片总采集费
        public double colFee = 0;
        //冲印总价
        public double prFee = 0;
        //快递费
        public double expFee = 0;
        //支付总价
        public double totalFee = 0;
        /// <summary>
        /// Used as CSS display values by the markup. GetRowData flips all three, plus formtype, the
        /// first time a photo has a print count above zero.
        /// </summary>
        public string email_visible = "block";
        public string receiver_visible = "none";
        public string expbox_visible = "none";

        //默认栏目
        public string formtype = "email";

        public string tableHtml = "";
        //收件人HTML
        public string receiveHTML = "";

        //其他快递地址HTML
        public string otherAdHTML = "";

        public string defemail = "";

        /// <summary>
        /// Placeholder values that LoadOrderInfo overwrites with the user's prices from
        /// TORLATECPrice before any fee is computed.
        /// </summary>
        public double handlingFee = 8;
        public double printFee = 5;
        public double addFee = 2;

        public string interfacePath = "";

        /// <summary>
        /// Equals addFee only for s_print_deal with dealtype 1; otherwise it stays 0.
        /// </summary>
        public double DEALINGFEE = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            ParamsCheck();
        }

        private void ParamsCheck()
        {
            // An empty or missing paysign redirects. Response.Redirect already ends the request,
            // so the End and return after it are not reached.
            paysign = Request.Params["paysign"] != null ? Request.Params["paysign"] : "";
            //判断
            if (paysign == "")
            {
                Response.Redirect("~/choosecertificate.aspx");
                Response.End();
                return;
            }

            LoadOrderInfo();
        }

        private void LoadOrderInfo()
        {
            TORLATECPrice price = new TORLATECPrice(uid);
            handlingFee = price.handlingFee;
            printFee = price.printFee;
            addFee = price.addFee;
            interfacePath = ConfigurationManager.AppSettings["InterFaceWebPath"];
            //判断pidCookie是否存在
            Dictionary<string, string> infoList = PrivateFun.LoadPicCookies(this, paysign, "");
            // No photo ids in the cookies means nothing to order.
            if (infoList.Count <= 0)
            {
                Response.Redirect("~/choosecertificate.aspx");
                return;
            }

            if (paysign == "collection")
            {
                // The handling fee is charged per photo, so 3 photos at a handlingFee of 8 give a
                // colFee of 24.
                colFee = handlingFee * infoList.Count;
            }

            //只有简洗冲印模式才用到， 同时只有当简洗冲印的冲印方式为回递时才使用addFee
            if (paysign == "s_print_deal" && Request.Params["dealtype"] == "1")
            {
                dealtype = Request.Params["dealtype"];
                // colFee here is a single addFee for the whole order, not multiplied by the photo
                // count.
                colFee = addFee;
                DEALINGFEE = addFee;
            }

            string[] keys = new string[infoList.Count];
            infoList.Keys.CopyTo(keys, 0);

            // `sqlKeys` runs parallel to `keys`, so index i names the same photo in both. Each
            // entry has its single quotes doubled, and the entries are joined into an IN list: ids
            // A1 and B2 give `in ('A1','B2')`.
            string[] sqlKeys = new string[keys.Length];
            for (int k = 0; k < keys.Length; k++)
            {
                sqlKeys[k] = keys[k].Replace("'", "''");
            }

            //Search SQL
            string sql_where = "in ('" + string.Join("','", sqlKeys) + "')";

            XmlDocument xmlDoc = new XmlDocument();
            // This runs before the try, so a missing file or a non-integer value is not handled by
            // the alert below.
            xmlDoc.Load(interfacePath + "resources/configfiles/expfee.xml");
            XmlNode root = xmlDoc.SelectSingleNode("//expressfee");
            EXPFEE = int.Parse(root.ChildNodes[0].Attributes["value"].Value);

            OracleDB db = null;
            OracleDB xpdb = null;
            DataTable dt = null;
            string strSQL = "";

            try
            {
                db = new OracleDB(ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);

                // The address lookup happens only for a signed-in user. Otherwise receiveHTML and
                // defemail stay empty.
                if (uid != "" && uid != null)
                {
                    // The inner query orders by defad descending, then seq_id ascending, and
                    // rownum=1 keeps the first row: the highest default flag, with ties going to
                    // the lowest seq_id.
                    strSQL = "select * from(select * from e_exp_address where user_id=" + uid + " order by defad desc,seq_id asc) where rownum=1";
                    dt = db.RunSqlGetDataTable(strSQL);
                    if (dt.Rows.Count <= 0)
                    {
                        // Without a saved address, the HTML keeps the same element ids as the
                        // filled version but leaves them empty. The email comes from e_user
                        // instead, and a missing user row throws into the alert handler.
                        receiveHTML = "<div id='seq' value=''><p><span id='receiverSpan'></span>，<span id='provinceSpan'></span>，<span id='citySpan'></span>，<span id='addressSpan'></span>，<span id='postcodeSpan'></span></p><p><span id='phoneSpan'></span>，<span id='emailSpan'></span></p></div>";

                        strSQL = "select email from e_user where user_id='" + uid + "'";
                        defemail = db.RunSqlGetDataTable(strSQL).Rows[0][0].ToString();
                    }
                    else
                    {
                        defemail = dt.Rows[0]["email"].ToString();
                        //Get EXPFEE
                        string province = "";
                        // Every child of expressfee is compared by its `name` attribute with the
                        // address province, and the first match wins. With no match, EXPFEE keeps
                        // the default value.
                        foreach (XmlNode node in xmlDoc.SelectSingleNode("//expressfee"))
                        {
                            province = node.Attributes["name"].Value;
                            if (province == dt.Rows[0]["province"].ToString())
                            {
                                EXPFEE = int.Parse(node.Attributes["value"].Value);
                                break;
                            }
                        }

                        // Placeholder {7} puts seq_id in the value attribute, and {0} to {6} fill
                        // the spans in order. The values are inserted as they are.
                        receiveHTML = string.Format("<div id='seq' value='{7}'><p><span id='receiverSpan'>{0}</span>，<span id='provinceSpan'>{1}</span>，<span id='citySpan'>{2}</span>，<span id='addressSpan'>{3}</span>，<span id='postcodeSpan'>{4}</span></p><p><span id='phoneSpan'>{5}</span>，<span id='emailSpan'>{6}</span></p></div>"
                            , dt.Rows[0]["receiver"].ToString()
                            , dt.Rows[0]["province"].ToString()
                            , dt.Rows[0]["city"].ToString()
                            , dt.Rows[0]["address"].ToString()
                            , dt.Rows[0]["postcode"].ToString()
                            , dt.Rows[0]["phone"].ToString()
                            , dt.Rows[0]["email"].ToString()
                            , dt.Rows[0]["seq_id"].ToString());
                    }
                }

                // The empty placeholder columns fix the column positions that GetRowData switches
                // on: 0 is the image, 1 the certificate type, 2 the service fee, 3 the print
                // checkbox, 4 the count, 5 delete, 6 the subtotal and 7 the id.
                strSQL = "select '' as 相片信息,c.mc as 证件类型,'' as 采集服务费,'' as 冲印服务费,'' as 冲印数量,'' as 操作,'' as 小计,u.picture_id as 图像号 from u_upload_auto u,u_cert_type c where u.zjlx=c.dm  and u.picture_id " + sql_where + " order by upload_time asc";
                dt = db.RunSqlGetDataTable(strSQL);

                // Fewer rows than ids means some photos are not in u_upload_auto. Only those
                // photos are searched for. For example, with 3 ids and 2 rows found, only the
                // third id is looked up.
                if (dt.Rows.Count < keys.Length)
                {
                    xpdb = new OracleDB(ConfigurationManager.ConnectionStrings["XFBUDB"].ConnectionString);

                    DataTable dt2 = null;
                    bool hasPhoto = false;
                    for (int i = 0; i < keys.Length; i++)
                    {
                        hasPhoto = false;
                        for (int n = 0; n < dt.Rows.Count; n++)
                        {
                            if (dt.Rows[n]["图像号"].ToString() == keys[i])
                            {
                                hasPhoto = true;
                                break;
                            }
                        }

                        if (!hasPhoto)
                        {
                            //先从主库查
                            strSQL = "select '' as 相片信息,c.mc as 证件类型,'' as 采集服务费,'' as 冲印服务费,'' as 冲印数量,'' as 操作,'' as 小计,u.picture_id as 图像号 from u_check_info u,u_cert_type c where u.zjlx=c.dm and u.picture_id ='" + sqlKeys[i] + "' order by upload_time asc";
                            dt2 = db.RunSqlGetDataTable(strSQL);

                            if (dt2.Rows.Count <= 0)
                            {
                                strSQL = "select '' as 相片信息,c.mc as 证件类型,'' as 采集服务费,'' as 冲印服务费,'' as 冲印数量,'' as 操作,'' as 小计,u.picture_id as 图像号 from u_check_info_" + PrivateFun.GetPictureMonth(keys[i]) + " u,u_cert_type c where u.zjlx=c.dm and u.picture_id ='" + sqlKeys[i] + "' order by upload_time asc";
                                try
                                {
                                    dt2 = xpdb.RunSqlGetDataTable(strSQL);
                                }
                                catch
                                {
                                    // A failing query on a month table is treated as "not found",
                                    // so that photo simply has no row.
                                    dt2 = new DataTable();
                                }
                            }
                            // dt2 has the same column names as dt, so Merge appends its rows after
                            // the u_upload_auto rows.
                            dt.Merge(dt2);
                        }
                    }
                }

                // GetRowData is called as each row is rendered. That is how prFee, expFee and the
                // form-mode fields get their values.
                tableHtml = PrivateFun.GetTableHTML(dt, new PrivateFun.dlgGetRowHTML(GetRowData), true, "图像号", true, true, 5);
                // The total must be computed after the table is rendered, because that rendering
                // is what sets prFee and expFee.
                totalFee = colFee + prFee + expFee;
            }
            catch (Exception ee)
            {
                // The message is JavaScript-string encoded, shown in an alert, and the browser is
                // sent back to choosecertificate.aspx.
                Response.Write("<script type='text/javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ee.Message) + "');window.location='choosecertificate.aspx';</script>");
            }
            finally
            {
                if (dt != null)
                    dt.Dispose();
                if (db != null)
                    db.Dispose();
                if (xpdb != null)
                    xpdb.Dispose();
            }
        }

        /// <summary>
        /// Returns the `&lt;td&gt;` cells for one photo row. As side effects it adds to prFee and
        /// may switch the page to delivery mode.
        /// </summary>
        private string GetRowData(DataRow dr)
        {
            string returnHTML = "";
            string cellHTML = "";
            double pnum = 0;
            double subFee = 0;
            string photo_id = dr["图像号"].ToString();
            // vcode is the MD5 of the photo id plus a fixed suffix, and it is appended to each
            // image URL for this photo.
            string vcode = StringUtils.MD5Encode(photo_id + "PHOTO_RECEIPT_KEY_PLACEHOLDER");
            //从cookie中读取刚上传的用户照片冲印信息
            if (paysign == "collection" || paysign == "s_print_deal")
            {
                // The print count comes from cookie "numlist" plus the photo id, URL-decoded and
                // parsed as an int, and is 0 when the cookie is absent. For only_print the count
                // is fixed at 1 below.
                pnum = Request.Cookies["numlist" + photo_id] != null ? int.Parse(Server.UrlDecode(Request.Cookies["numlist" + photo_id].Value)) : 0;
            }
            if (paysign == "only_print")
            {
                pnum = 1;
            }

            // With 2 prints at a printFee of 5, this row adds 10 to prFee.
            prFee += pnum * printFee;
            // The check on receiver_visible makes this switch happen once. expFee is therefore
            // charged once per order, no matter how many photos are printed.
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
                if (i == 0) //图片样图 + 大图放大
                {
                    cellHTML = "<img url='" + interfacePath + "showtemplate.aspx?pid=" + photo_id + "&vcode=" + vcode + "&width=55&height=40' src='' />";
                    // Ids not starting with "ZH" get an extra thumbnail image placed in front.
                    // Substring(0, 2) requires the id to have at least two characters.
                    if (photo_id.Substring(0, 2) != "ZH")
                    {
                        //销毁预览图时，改为获取灰指
                        cellHTML = "<img url='" + interfacePath + "huizhithumbnail.aspx?pid=" + photo_id + "&vcode=" + vcode + "&width=55&height=35&nopid=yes' src='' />" + cellHTML;
                    }

                    // The src attributes are left empty and the real addresses sit in `url`
                    // attributes, both on the images and on the cell.
                    returnHTML += "<td onmouseover='javascript:showPicTip(\"" + photo_id + "\",this);' onmouseout='javascript:hidePicTip();' url='" + interfacePath + "showphoto.aspx?pid=" + photo_id + "&vcode=" + vcode + "&ptype=getphoto' style='padding-left:10px;'>" + cellHTML + "</td>";
                }
                else if (i == 2)//服务费
                {
                    cellHTML = "-";
                    if (paysign == "collection")
                    {
                        // A handlingFee of exactly 8 shows an extra label. A dealtype of 1 then
                        // replaces the cell with addFee for any paysign.
                        if (handlingFee == 8)
                            cellHTML = "&yen;" + handlingFee.ToString() + "<p style='font-size:12px;'>（老用户优惠价）</p>";
                        else
                            cellHTML = "&yen;" + handlingFee.ToString();
                    }

                    if (Request.Params["dealtype"] == "1")
                    {
                        cellHTML = "&yen;" + addFee.ToString();
                    }

                    returnHTML += "<td>" + cellHTML + "</td>";
                }
                else if (i == 3)//回递
                {
                    cellHTML = "";
                    // The checkbox is pre-checked whenever this photo has a print count.
                    if (pnum != 0)
                    {
                        cellHTML = " checked='checked'";
                    }
                    returnHTML += "<td><input autocomplete='off' type='checkbox'" + cellHTML + " onclick='javascript:PrintChecked(this,\"" + photo_id + "\");' />&yen;" + printFee + "</td>";
                }
                else if (i == 4)//件数
                {
                    cellHTML = "-";
                    if (pnum != 0)
                    {
                        cellHTML = "<a class='reducebtn' href='javascript:ReduceNum(\"" + photo_id + "\");'></a><input autocomplete='off' type='text' class='txtform printtxt' id='" + photo_id + "Txt' disabled='disabled' value='" + pnum + "'/><a class='addbtn' href='javascript:AddNum(\"" + photo_id + "\");'></a>";
                    }
                    returnHTML += "<td id='cytd" + photo_id + "'>" + cellHTML + "<span class='hidespan' id='on" + photo_id + "'>" + pnum + "</span></td>";
                }
                else if (i == 5)//删除
                {
                    returnHTML += "<td id='deltd" + photo_id + "'><a href='javascript:DelOrderInfo(\"" + photo_id + "\");'>删除</a></td>";
                }
                else if (i == 6)//小计
                {
                    // For collection with 2 prints, a printFee of 5 and a handlingFee of 8, the
                    // subtotal is 2 × 5 + 8 = 18.
                    subFee = pnum * printFee;
                    if (paysign == "collection")
                    {
                        subFee += handlingFee;
                    }

                    if (paysign == "s_print_deal" && Request.Params["dealtype"] == "1")
                    {
                        subFee += addFee;// 当简洗冲印的取样方式为回递时才使用
                    }

                    returnHTML += "<td>&yen;<span id='sub" + photo_id + "'>" + subFee + "</span></td>";
                }
                else if (i == 7)//大图的证据ID
                {
                    returnHTML += "<td class='pidtd'>" + photo_id + "</td>";
                }
                else
                {
                    // Reached only for column 1, the certificate type name, which is written as it
                    // is.
                    returnHTML += "<td>" + dr[i] + "</td>";
                }
            }

            return returnHTML;
        }
    }
}
