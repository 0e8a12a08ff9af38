// Stand-in for the Alipay SDK classes (alipay.AlipayConfig, alipay.AlipayNotify); Alipay is a
// billing service. Mysign is the real MD5 signature of the returned parameters; ResponseTxt is
// what the gateway named by the setting AlipayGateway (a stand-in on this machine) answers.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace alipay
{
    public class AlipayConfig
    {
        public string Input_charset { get { return "utf-8"; } }
        public string Sign_type { get { return "MD5"; } }
        public string Transport { get { return "http"; } }
    }

    public class AlipayNotify
    {
        public string Mysign { get; private set; }
        public string ResponseTxt { get; private set; }

        public AlipayNotify(SortedDictionary<string, string> parameters, string notify_id, string partner, string key,
            string input_charset, string sign_type, string transport)
        {
            string text = string.Join("&", parameters.Where(p => p.Key != "sign" && p.Key != "sign_type" && !string.IsNullOrEmpty(p.Value))
                .Select(p => p.Key + "=" + p.Value));
            using (MD5 md5 = MD5.Create())
                Mysign = string.Concat(md5.ComputeHash(Encoding.GetEncoding(input_charset).GetBytes(text + key)).Select(b => b.ToString("x2")));
            try
            {
                using (WebClient wc = new WebClient())
                    ResponseTxt = wc.DownloadString(ConfigurationManager.AppSettings["AlipayGateway"] + "?service=notify_verify&partner="
                        + Uri.EscapeDataString(partner) + "&notify_id=" + Uri.EscapeDataString(notify_id ?? ""));
            }
            catch (Exception ex)
            {
                ResponseTxt = "Error:" + ex.Message;
            }
        }
    }
}
