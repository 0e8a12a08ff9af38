/*
 * Static helpers for the Tenpay integration: URL encoding and decoding with a named charset, a
 * Unix timestamp, and a random digit string of a requested length.
 */
using System.Web;
using System.Text;
using System;

namespace tenpay
{
    public class TenpayUtil
    {
        public TenpayUtil()
        {
        }

        /** 对字符串进行URL编码
        */
        public static string UrlEncode(string instr, string charset)
        {
            // Null, empty or whitespace-only input returns an empty string. If
            // Encoding.GetEncoding rejects the charset name, GB2312 is used instead.
            if (instr == null || instr.Trim() == "")
            {
                return "";
            }
            else
            {
                string res="";

                try
                {
                    res = HttpUtility.UrlEncode(instr, Encoding.GetEncoding(charset));
                }
                catch
                {
                    res = HttpUtility.UrlEncode(instr, Encoding.GetEncoding("GB2312"));
                }
                
                return res;
            }
        }

        /** 对字符串进行URL解码
        */
        public static string UrlDecode(string instr, string charset)
        {
            // This follows the same rules as UrlEncode: blank input returns an empty string, and
            // an unusable charset falls back to GB2312.
            if (instr == null || instr.Trim() == "")
            {
                return "";
            }
            else
            {
                string res="";

                try
                {
                    res = HttpUtility.UrlDecode(instr, Encoding.GetEncoding(charset));
                }
                catch
                {
                    res = HttpUtility.UrlDecode(instr, Encoding.GetEncoding("GB2312"));
                }

                return res;
            }
        }

        /*取Unix时间戳，时间从1970年1月1日0点0分0秒开始每过1秒，Unix时间戳就加1
        */
        public static uint UnixStamp()
        {
            // The epoch is passed through TimeZone.CurrentTimeZone.ToLocalTime before it is
            // subtracted from local DateTime.Now. Convert.ToUInt32 rounds the fractional seconds
            // to the nearest whole number.
            return Convert.ToUInt32(
                (DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(
                new System.DateTime(1970, 1, 1))).TotalSeconds);
        }

        /**生成指定长度的随机字符串
        */
        public static string BuildRandomStr(int length)
        {
            Random rand = new Random();

            int num = rand.Next();

            string str = num.ToString();

            // The digits of one Random.Next value are cut down, or padded on the left with random
            // digits, to reach the requested length. For example, a request for 12 characters with
            // a 9-digit value gets three random digits prepended.
            if (str.Length > length)
            {
                str = str.Substring(0, length);
            }
            else if (str.Length < length)
            {
                int n = length - str.Length;
                while (n > 0)
                {
                    str = str.Insert(0, rand.Next(10).ToString());
                    n--;
                }
            }

            return str;
        }
    }
}
