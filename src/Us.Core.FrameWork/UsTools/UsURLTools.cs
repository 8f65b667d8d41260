/*
 * Holds the current request's User-Agent, classifies it as mobile or not, and wraps URL encoding
 * and decoding.
 */
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

namespace Us.Core.FrameWork.UsTools
{
    /// <summary>
    /// URL 工具
    /// </summary>
    public static class UsURLTools
    {
        /// <summary>
        /// AsyncLocal keeps a separate value for each async flow, so concurrent requests don't see
        /// each other's User-Agent.
        /// </summary>
        private static readonly AsyncLocal<string> _userAgent = new AsyncLocal<string>();

        /// <summary>
        /// 当前请求的 User-Agent(由 Web 层设置)
        /// </summary>
        public static string sUserAgent
        {
            get { return _userAgent.Value; }
            set { _userAgent.Value = value; }
        }

        /// <summary>
        /// 当前请求是否为手机浏览器
        /// </summary>
        public static bool UsService_IsMobileBrowser()
        {
            // A missing User-Agent counts as not mobile. Otherwise any listed token anywhere in
            // the string, in any case, counts as mobile.
            return Regex.IsMatch(sUserAgent ?? "", "Mobile|Android|iPhone|iPad|iPod|Windows Phone", RegexOptions.IgnoreCase);
        }

        public static string UsURLDecode(string sURL)
        {
            return WebUtility.UrlDecode(sURL);
        }

        public static string UsURLEncode(string sURL)
        {
            return WebUtility.UrlEncode(sURL);
        }
    }
}
