/*
 * Shared helpers built around settings read from appsettings.json. The file is read lazily once
 * and cached; it supplies the connection string, the feature switches and the web root. Virtual
 * paths are mapped onto that root, so path mapping depends on the cached settings. The rest are
 * small wrappers: timestamped trace logging, JSON conversion, salted MD5 hex, GUID prefixes and an
 * inclusive random draw.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 程序配置（appsettings.json）
    /// </summary>
    public class UsAppSetting
    {
        public string ConnectionString;
        public UsAppSystemConfig SystemConfig = new UsAppSystemConfig();
        public string WebRoot;
    }

    /// <summary>
    /// 功能加载开关
    /// </summary>
    public class UsAppSystemConfig
    {
        public bool IsLoadEmailTools;
        public bool IsLoadPhoneTools;
    }

    /// <summary>
    /// 读取程序配置（缓存）
    /// </summary>
    public static class UsKReadAppSettingTools
    {
        private static UsAppSetting _setting;

        public static UsAppSetting ReadSetting()
        {
            // The cache is filled on the first call and never reloaded, so later edits to the file
            // are not seen while the process runs.
            if (_setting == null)
            {
                // If ConnectionStrings or SystemConfig is absent, the chained indexers throw,
                // _setting stays null, and the next call tries again.
                JObject jo = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")));
                _setting = new UsAppSetting
                {
                    ConnectionString = (string)jo["ConnectionStrings"]["UsCore"],
                    SystemConfig = jo["SystemConfig"].ToObject<UsAppSystemConfig>(),
                    WebRoot = (string)jo["WebRoot"]
                };
            }
            return _setting;
        }
    }

    /// <summary>
    /// 虚拟路径转物理路径
    /// </summary>
    public static class UsKMapPath
    {
        public static string UsPath(string sVirtualPath)
        {
            string sRoot = UsKReadAppSettingTools.ReadSetting().WebRoot;
            // A missing or empty WebRoot falls back to the application base directory.
            sRoot = string.IsNullOrEmpty(sRoot) ? AppContext.BaseDirectory : sRoot;
            // Leading ~, / and \ are trimmed so Path.Combine treats the path as relative;
            // "~/App_Data/x.config" becomes root plus "App_Data/x.config". GetFullPath then
            // resolves any ".." segments.
            return Path.GetFullPath(Path.Combine(sRoot, (sVirtualPath ?? "").TrimStart('~', '/', '\\')));
        }
    }

    /// <summary>
    /// 日志
    /// </summary>
    public static class UsKLogTools
    {
        public static void D(string sMsg)
        {
            // Both log methods prefix local time to the second and a one-letter level, D or E.
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " D " + sMsg);
        }

        public static void E(string sMsg)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " E " + sMsg);
        }
    }

    /// <summary>
    /// JSON工具
    /// </summary>
    public static class UsJSONTools
    {
        public static string SerializeObject(object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        public static T DeserializeJsonToObject<T>(string sJson)
        {
            return JsonConvert.DeserializeObject<T>(sJson);
        }
    }

    /// <summary>
    /// MD5工具
    /// </summary>
    public static class UsKMD5Tools
    {
        /// <summary>
        /// 小写32位MD5（内容+盐）
        /// </summary>
        public static string MD5Encrypt2018(string s, string sSalt)
        {
            // The salt is appended after the content before hashing; the output is always 32
            // lowercase hex characters.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s + sSalt))).ToLower();
        }
    }

    /// <summary>
    /// GUID与随机数
    /// </summary>
    public static class UsKGUIDTools
    {
        public static string UsGetGUID(int iLen)
        {
            string sGUID = Guid.NewGuid().ToString("N");
            // The "N" format gives 32 hex characters with no hyphens. Any iLen above 32 is capped
            // at 32, and a negative iLen makes Substring throw.
            return sGUID.Substring(0, Math.Min(iLen, sGUID.Length));
        }

        /// <summary>
        /// [iMin, iMax] 的随机数
        /// </summary>
        public static int UsGetRandomV2(int iMin, int iMax)
        {
            // GetInt32 excludes its upper bound, hence the +1; (1, 6) draws from 1 to 6 inclusive.
            return RandomNumberGenerator.GetInt32(iMin, iMax + 1);
        }
    }
}
