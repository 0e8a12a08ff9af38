/*
 * Shows the result for one uploaded picture alongside an editable order table of the pictures kept
 * in cookies. ParamsCheck requires pid, computes its vcode and hides the receipt section for ZH
 * ids. LoadData then reads the picture's city, certificate type and, for some certificate codes,
 * an ID number. After that, LoadOrderInfo loads the user's prices and lists the cookie pictures
 * with table fallbacks. Each row passes through GetRowData, which adds to printCalFee, so
 * totalCalFee is summed after the table is built. Database errors raise an alert and send the
 * browser back to choosecertificate.aspx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data;
using System.Text;

using SolaUtils;
namespace XF_Web_Concise
{
    public partial class resultveiwing : basepage
    {
        /// <summary>
        /// Fee totals for the order table; printCalFee grows in GetRowData as rows are rendered.
        /// </summary>
        public double colCalFee = 0;
        public double printCalFee = 0;
        public double totalCalFee = 0;
        public string pid = "";
        public string emailfill = "";
        public string certype = "";
        public string city = "";
        public string province = "";
        public string idnum = "";
        public string tableHtml = "";
        /// <summary>
        /// The order section stays hidden until LoadOrderInfo finds at least one picture.
        /// </summary>
        public string orderdisplay = "display:none;";
        public string vcode = "";
        public string interfacePath = "";
        /// <summary>
        /// hzdisplay hides the receipt section for ZH ids; hzworddisplay is shown once any listed
        /// picture is not a ZH id.
        /// </summary>
        public string hzdisplay = "";
        public string hzworddisplay = "display:none";
        /// <summary>
        /// Defaults only; LoadOrderInfo replaces all four with the TORLATECPrice values for the
        /// current uid.
        /// </summary>
        public double handlingFee = 8;
        public double printFee = 5;
        public double addFee = 2;
        public double printFreeCount = 1;
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            ParamsCheck();
        }

        /// <summary>
        /// Doubles single quotes for use inside quoted SQL literals; null becomes an empty string.
        /// </summary>
        private static string SqlEsc(string s)
        {
            return s == null ? "" : s.Replace("'", "''");
        }

        private void ParamsCheck()
        {
            pid = Request.Params["pid"] != null ? Request["pid"] : "";
            emailfill = Request.Params["emailfill"] != null ? Request["emailfill"] : "";
            // With no pid, the page writes a script redirect and returns, so none of the data
            // fields are filled for this response.
            if (pid == "")
            {
                Response.Write("<script type='text/javascript'>window.location='choosecertificate.aspx';</script>");
                return;
            }
            interfacePath = System.Configuration.ConfigurationManager.AppSettings["InterFaceWebPath"];
            // The same MD5 of the id plus a fixed key that the image URLs carry.
            vcode = StringUtils.MD5Encode(pid + "PHOTO_RECEIPT_KEY_PLACEHOLDER");
            // The ZH prefix test here ignores case.
            if (pid.ToUpper().StartsWith("ZH"))
            {
                hzdisplay = "display:none";
            }
            LoadData();
        }

        private void LoadData()
        {
            OracleDB odb_XFDB = null;
            DataTable dt = null;
            try
            {
                province = PrivateFun.GetProvince(pid);


                odb_XFDB = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                string sqlStr = "select u.czdz as 城市, c.mc as 证件类型,u.zjlx as 证件代码  from  u_upload_auto u,u_cert_type c where u.zjlx=c.dm and  u.picture_id='" + SqlEsc(pid) + "'";
                dt = odb_XFDB.RunSqlGetDataTable(sqlStr);
                if (dt.Rows.Count > 0)
                {
                    city = Convert.ToString(dt.Rows[0]["城市"]);
                    // City is cleared when it is the same text as the province.
                    if (city == province) city = "";
                    certype = Convert.ToString(dt.Rows[0]["证件类型"]);
                    string idtable = "";

                    // Chooses where the ID number lives: codes 41 and 42 use u_jsrinfo, codes
                    // starting with 1 use u_sfzh only when the province is 云南省, and any other code
                    // skips the lookup.
                    if (Convert.ToString(dt.Rows[0]["证件代码"]) == "41" || Convert.ToString(dt.Rows[0]["证件代码"]) == "42")
                    {
                        idtable = "u_jsrinfo";
                    }
                    else if (Convert.ToString(dt.Rows[0]["证件代码"]).Substring(0, 1) == "1" && province == "云南省")
                    {
                        idtable = "u_sfzh";
                    }
                    if (idtable != "")
                    {
                        // idtable is always one of the two fixed names above, so only pid needs
                        // SqlEsc.
                        sqlStr = "select sfzh as 身份证号 from " + idtable + " where picture_id='" + SqlEsc(pid) + "'";
                        dt = odb_XFDB.RunSqlGetDataTable(sqlStr);
                        if (dt.Rows.Count > 0)
                        {
                            idnum = Convert.ToString(dt.Rows[0]["身份证号"]);
                            if (idnum.Length > 0)
                            {
                                // A leading letter from C to G, in either case, is stripped, e.g.
                                // d4401 becomes 4401.
                                string firstLetter = idnum.Substring(0, 1).ToUpper();
                                if (firstLetter == "C" || firstLetter == "D" || firstLetter == "E" || firstLetter == "F" || firstLetter == "G")
                                    idnum = idnum.Substring(1);
                            }
                        }
                    }



                }
                // The order table is built from the cookies whether or not the lookup above found
                // a row.
                Dictionary<string, string> picInfoDic = PrivateFun.LoadPicCookies(this, "collection", "piduploadlist");
                LoadOrderInfo(picInfoDic);

            }
            catch (Exception ex)
            {
                Response.Write("<script type='text/javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');window.location='choosecertificate.aspx';</script>");
            }
            finally
            {
                if (dt != null) dt.Dispose();
                if (odb_XFDB != null) odb_XFDB.Dispose();
            }
        }

        private void LoadOrderInfo(Dictionary<string, string> picInfoDic)
        {
            TORLATECPrice price = new TORLATECPrice(uid);
            handlingFee = price.handlingFee;
            printFee = price.printFee;
            addFee = price.addFee;
            printFreeCount = price.printFreeCount;
            // With no pictures, only the header row is emitted, the order section stays hidden and
            // every fee stays at 0.
            if (picInfoDic.Count <= 0)
            {
                tableHtml = "<div id='dyTableBox'><div id='tableInnerBox'><table style='display:block' class='dyTableClass' id='dyTable1'>" +
                            "<tr id='dyTalbeHeader'><th class='dyTh1'>全选</th><th class='dyTh2'>相片信息</th><th class='dyTh3'>技术服务费(张)</th>" +
                            "<th class='dyTh4'>冲印服务</th><th class='dyTh5'>冲印服务费(版)</th><th class='dyTh6'>小计</th><th class='dyTh7'>操作</th></tr>" +
                            "</table></div></div>";
                return;
            }
            orderdisplay = "display:inline-block";
            // e.g. 4 pictures at handlingFee 8 give colCalFee 32.
            colCalFee = handlingFee * picInfoDic.Count;


            string[] picInfoArr = new string[picInfoDic.Count];
            picInfoDic.Keys.CopyTo(picInfoArr, 0);
            string picInfoStr = "in ('" + string.Join("','", picInfoArr.Select(k => SqlEsc(k))) + "')";

            OracleDB odb_XFDB = null, odb_XFBUDB = null;
            try
            {
                odb_XFDB = new OracleDB(System.Configuration.ConfigurationManager.ConnectionStrings["XFDB"].ConnectionString);
                // The seven aliases fix the column positions 0 to 6 that GetRowData writes; 操作
                // carries the certificate name shown beside the images.
                string sqlStr = "select '' as 全选,u.picture_id as 相片信息,'' as \"技术服务费(张)\",'' as 冲印服务,'' as \"冲印服务费(版)\",'' as 小计,c.mc as 操作 from u_upload_auto u,u_cert_type c where u.zjlx=c.dm   and u.picture_id " + picInfoStr + " order by upload_time asc";
                DataTable dt = odb_XFDB.RunSqlGetDataTable(sqlStr);
                // Missing ids are searched one by one in u_check_info, then in a per-month table
                // on XFBUDB; an error in that per-month query is not caught here and ends the
                // whole table.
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
                            sqlStr = "select '' as 全选,u.picture_id as 相片信息,'' as \"技术服务费(张)\",'' as 冲印服务,'' as \"冲印服务费(版)\",'' as 小计,c.mc as 操作 from u_check_info u,u_cert_type c where u.zjlx=c.dm and u.picture_id ='" + SqlEsc(p) + "' order by upload_time asc";
                            tmpdt = odb_XFDB.RunSqlGetDataTable(sqlStr);

                            if (tmpdt.Rows.Count <= 0)
                            {
                                sqlStr = "select '' as 全选,u.picture_id as 相片信息,'' as \"技术服务费(张)\",'' as 冲印服务,'' as \"冲印服务费(版)\",'' as 小计,c.mc as 操作 from u_check_info_" + PrivateFun.GetPictureMonth(p) + " u,u_cert_type c where u.zjlx=c.dm and u.picture_id ='" + SqlEsc(p) + "' order by upload_time asc";
                                tmpdt = odb_XFBUDB.RunSqlGetDataTable(sqlStr);
                            }
                            // Appends the rows found for the missing id; an empty result adds
                            // none.
                            dt.Merge(tmpdt);
                        }
                    }
                }
                // GetRowData runs per row here and adds each row's print cost to printCalFee, so
                // totalCalFee is summed afterwards.
                tableHtml = HTMLTable.CreateHTMLTable(dt, new HTMLTable.RowHTMLDelegate(GetRowData), 1000, false, 1000, false, true, "相片信息");
                totalCalFee = colCalFee + printCalFee;
            }
            catch (Exception ex)
            {
                // Any error becomes an alert followed by a script redirect to
                // choosecertificate.aspx.
                Response.Write("<script type='text/javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');window.location='choosecertificate.aspx';</script>");
            }
            finally
            {
                if (odb_XFDB != null) odb_XFDB.Dispose();
                if (odb_XFBUDB != null) odb_XFBUDB.Dispose();
            }
        }

        /// <summary>
        /// Renders one row's cells by position: 0 selection checkbox, 1 images and certificate
        /// name, 2 handling fee, 3 print count control, 4 price per edition, 5 subtotal, 6 delete
        /// link. Each call adds to printCalFee, so it must run once per row.
        /// </summary>
        private string GetRowData(DataRow dr, Object[] paramsList)
        {
            string phtml = "";
            string picid = dr["相片信息"].ToString();
            string vcode = StringUtils.MD5Encode(dr["相片信息"] + "PHOTO_RECEIPT_KEY_PLACEHOLDER");
            StringBuilder strSB = new StringBuilder();
            // The count comes from the cookie "numlist" plus the id, URL-decoded and parsed as an
            // integer, and is 0 when absent; a non-numeric value throws.
            int pnum = Request.Cookies["numlist" + picid] != null ? int.Parse(Server.UrlDecode(Request.Cookies["numlist" + picid].Value)) : 0;
            double prFee = 0;
            // Only prints past the free count are charged, e.g. 3 prints with 1 free and printFee
            // 5 give 10.
            if (pnum > 0 && pnum >= printFreeCount) prFee = (pnum - printFreeCount) * printFee;
            else if ((pnum > 0 && pnum < printFreeCount) || pnum <= 0) prFee = 0;
            printCalFee = printCalFee + prFee;
            for (int i = 0; i < dr.ItemArray.Length; i++)
            {
                if (i == 0)
                {
                    strSB.Append("<td><input autocomplete='off' checked='checked' type='checkbox' id='" + picid + "s_com' class='goodscheckbox' onclick='javascript:SelectGoods(\"" + picid + "\",true);' /></td>");
                    continue;
                }
                if (i == 1)
                {


                    // Non-ZH ids add a clickable receipt thumbnail and make the receipt text
                    // visible; Substring needs at least two characters.
                    if (picid.Substring(0, 2) != "ZH")
                    {
                        hzworddisplay = "display:inline-block";
                        phtml = "<img alt='' src='" + interfacePath + "huizhithumbnail.aspx?pid=" + picid + "&vcode=" + vcode + "&width=55&height=35&nopid=yes' onclick='showPictureView(\"" + picid + "\",\"" + vcode + "\",\"hz\")'/>";
                    }
                    phtml = phtml + "<img alt='' src='" + interfacePath + "showtemplate.aspx?pid=" + picid + "&vcode=" + vcode + "&width=55&height=40' onclick='showPictureView(\"" + picid + "\",\"" + vcode + "\",\"mb\")'/>";

                    phtml = phtml + "<span>" + dr["操作"].ToString() + "</span>";

                    strSB.Append("<td style='text-align:left;padding-left:10px;'><div style='display:inline-block;' onmouseover='javascript:showPicTip(\"" + picid + "\",this);' onmouseout='javascript:hidePicTip();' url='" + interfacePath + "showphoto.aspx?pid=" + picid + "&vcode=" + vcode + "&ptype=getphoto'>" + phtml + "</div></td>");
                    continue;
                }
                if (i == 2)
                {
                    // A handling fee of exactly 8 adds a second note line under the price.
                    if (handlingFee == 8) strSB.Append("<td id='hprice_td" + picid + "'>&yen;" + handlingFee.ToString("0.00") + "<p style='font-size:12px;font-weight:normal;'>（老用户优惠价）</p></td>");
                    else
                        strSB.Append("<td id='hprice_td" + picid + "'>&yen;" + handlingFee.ToString("0.00") + "</td>");
                    continue;
                }
                if (i == 3)
                {
                    // A picture with prints gets minus and plus links around a read-only count
                    // box; otherwise it gets a checkbox to start printing. Ids embed the picture
                    // id to stay distinct per row.
                    if (pnum > 0)
                    {
                        strSB.Append("<td id='pnumTD" + picid + "'><a href='javascript:ReduceNum(\"" + picid + "\");' class='reducebtn'></a><input autocomplete='off' type='text' readonly='readonly' id='" + picid + "txt' class='txtform printtxt' value='" + pnum + "'/><a href='javascript:AddNum(\"" + picid + "\");' class='addbtn'></a></td>");
                    }
                    else
                    {
                        strSB.Append("<td id='pnumTD" + picid + "'><input autocomplete='off' id='cb" + picid + "' type='checkbox' onclick='javascript:PrintChecked(\"" + picid + "\");' /></td>");
                    }
                    continue;
                }
                if (i == 4)
                {
                    phtml = "-";
                    // Shows "-" with no prints, 0.00 when all prints are free, and otherwise one
                    // printFee per edition.
                    if (pnum > 0 && pnum - printFreeCount <= 0) phtml = "&yen;0.00";
                    else if (pnum > 0 && pnum - printFreeCount > 0) phtml = "&yen;" + printFee.ToString("0.00");
                    strSB.Append("<td id='" + picid + "pprice_td'>" + phtml + "</td>");
                    continue;
                }
                if (i == 5)
                {
                    // The subtotal always includes the handling fee, e.g. prFee 10 with
                    // handlingFee 8 shows 18.00.
                    strSB.Append("<td id='subprice" + picid + "' class='red_w'>&yen;" + (prFee + handlingFee).ToString("0.00") + "</td>");
                    continue;
                }
                if (i == 6)
                {
                    strSB.Append("<td><a href='javascript:DelOrderInfo(\"" + picid + "\");'>删除</a></td>");
                }
            }
            return strSB.ToString();
        }
    }
}
