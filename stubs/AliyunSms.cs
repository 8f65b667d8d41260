// 替身（stand-in）：代替阿里云短信网关（此处无法访问的外部服务），不发送短信，只把每条短信记录到 WebRoot 下的 App_Data/sms_outbox.txt
using System;
using System.IO;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.UsOBasic
{
    /// <summary>
    /// 阿里云短信网关的替身:不发送任何短信,
    /// 只把每条短信(号码、签名、验证码)追加一行到 WebRoot 下的 App_Data/sms_outbox.txt
    /// </summary>
    public static class AliyunSms
    {
        private static readonly object oLock = new object();

        /// <summary>
        /// 发送短信(写入发件箱)
        /// </summary>
        public static void SendSms(string sTel, string sSignName, string sCode)
        {
            string sPath = UsKMapPath.UsPath("/App_Data/sms_outbox.txt");
            lock (oLock)
            {
                UsKDirTools.UsKDirCheck_FilePath(sPath, true);
                File.AppendAllText(sPath, sTel + "\t" + sSignName + "\t" + sCode + Environment.NewLine);
            }
        }
    }
}
