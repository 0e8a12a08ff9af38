/*
 * Takes the raw body of a callback request, prefixes it with the current local time and " data:",
 * and overwrites one fixed text file with the result. It also writes the same text to the execute
 * log and replies "success". On any exception, only the message is logged and no "success" text is
 * sent.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Text;
using SolaUtils;
using System.Data;

namespace XF_Web_Concise
{
    public partial class Callback : System.Web.UI.Page
    {
        private static readonly object fileLock = new object();//同时到达的回调依次写文件
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                Byte[] inputdata = new Byte[Request.InputStream.Length];
                Request.InputStream.Read(inputdata, 0, inputdata.Length);
                string stringReceived = Encoding.UTF8.GetString(inputdata);
                string bz = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +" data:"+ stringReceived;
                lock (fileLock) File.WriteAllText(@"E:\1.txt", bz, Encoding.UTF8);
                IOUtils.WriteOPLog(IOUtils.LogType.ExecuteLog, bz);
                Response.Write("success");
            }
            catch (Exception ex) {
                IOUtils.WriteOPLog(IOUtils.LogType.ExecuteLog, ex.Message);

            }
        }
    }
}
