/*
 * Handles the return from Alipay. All query values are gathered into a sorted dictionary and
 * passed, with the partner, key and config settings, to AlipayNotify, which supplies a remote
 * verification reply and a locally computed signature. PrivateFun.payResult records the payment
 * only when both checks pass and the trade status is TRADE_FINISHED or TRADE_SUCCESS. The public
 * fields jg, fee, orderno and msg carry the outcome to the markup.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Specialized;
using System.Security;

namespace XF_Web_Concise
{
    public partial class pay_result_alipay : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;

        /// <summary>
        /// jg starts as cg and changes to sb only on failure. A verified return with a non-final
        /// trade status keeps cg and puts that status into msg.
        /// </summary>
        public string jg = "cg", fee = "0", orderno = "", msg = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            //过滤参数
            SortedDictionary<string, string> sPara = GetRequestGet();

            alipay.AlipayConfig config = new alipay.AlipayConfig();

            //判断是否有带返回参数
            if (sPara.Count > 0)
            {
                string partner = "ALIPAY_PARTNER_ID";
                string key = "ALIPAY_KEY";
                string input_charset = config.Input_charset;
                string sign_type = config.Sign_type;
                string transport = config.Transport;
                alipay.AlipayNotify aliNotify = new alipay.AlipayNotify(sPara, Request.QueryString["notify_id"],
                    partner, key, input_charset, sign_type, transport);

                //获取验证消息的返回结果
                string responseTxt = aliNotify.ResponseTxt;

                //获取签名字符串
                string sign = Request.QueryString["sign"];

                //获取本地计算的签名
                string mysign = aliNotify.Mysign;

                //验证签名结果(通过url验证)与验证消息的返回结果(通过POST过来数据在服务器中验证)
                if (responseTxt == "true" && sign == mysign)
                {
                    string pay_id = Request.QueryString["trade_no"];
                    //商户订单号
                    string outtradeno = Request.QueryString["out_trade_no"];
                    string total_fee = Request.QueryString["total_fee"];

                    // The displayed order number prefers the one held in Session pr_orderno over
                    // out_trade_no from the return.
                    orderno = Session["pr_orderno"] != null ? Session["pr_orderno"].ToString() : outtradeno; //原来的订单定单
                    fee = total_fee;

                    if (Request.QueryString["trade_status"] == "TRADE_FINISHED" || Request.QueryString["trade_status"] == "TRADE_SUCCESS")
                    {
                        string userid = Session["uid"] != null ? Session["uid"].ToString() : "";
                        // payResult returns a string whose first character is 1 on success.
                        // Otherwise the text from index 2 onward becomes the error message.
                        string result = PrivateFun.payResult(outtradeno, fee, "01", pay_id, userid);
                        if (result[0] == '1')
                        {
                        }
                        else//插入错误
                        {
                            jg = "sb";
                            msg = result.Substring(2);
                        }
                    }
                    else
                    {
                        msg = Request.QueryString["trade_status"];  // "支付状态为等待买方付款";
                    }
                }
                else
                {
                    jg = "sb";
                    msg = "验证失败";
                }
            }
            else
            {
                jg = "sb";
                msg = "缺少参数";
            }
        }

        /// <summary>
        /// 获取支付宝返回的参数
        /// </summary>
        /// <returns>支付宝返回的所有参数</returns>
        public SortedDictionary<string, string> GetRequestGet()
        {
            int i = 0;
            SortedDictionary<string, string> sArray = new SortedDictionary<string, string>();
            NameValueCollection coll;
            coll = Request.QueryString;
            String[] requestItem = coll.AllKeys;

            // Every query key is copied, including sign and notify_id, and the dictionary keeps
            // the keys sorted by the default string comparer.
            for (i = 0; i < requestItem.Length; i++)
            {
                sArray.Add(requestItem[i], Request.QueryString[requestItem[i]]);
            }
            return sArray;
        }
    }
}
