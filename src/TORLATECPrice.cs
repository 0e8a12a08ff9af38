/*
 * Holds four prices, each read from appSettings under the field's own name. A key that is missing
 * or empty keeps the value the field starts with.
 */
using System;
using System.Configuration;

namespace XF_Web_Concise
{
    /// <summary>
    /// 价格：技术服务费、冲印费、添加费和免费冲印版数（Web.config的appSettings）
    /// </summary>
    public class TORLATECPrice
    {
        public double handlingFee = 8;
        public double printFee = 5;
        public double addFee = 2;
        public double printFreeCount = 1;

        public TORLATECPrice(string uid)
        {
            handlingFee = Read("handlingFee", handlingFee);
            printFee = Read("printFee", printFee);
            addFee = Read("addFee", addFee);
            printFreeCount = Read("printFreeCount", printFreeCount);
        }

        private static double Read(string key, double defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? defaultValue : Convert.ToDouble(value);
        }
    }
}
