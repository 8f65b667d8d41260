/*
 * Reads JSON configuration sets from tb_sysrunaddconfig, each keyed by its class name.
 * RunAddConfigCache loads every non-deleted row into a dictionary on the first read and serves
 * later reads from memory under one lock. KBasicConfigTools deserializes the stored JSON into the
 * matching class. For the web, login and setup sets it falls back to a new instance. Saving the
 * setup set updates the table first and changes the cache only when a row changed.
 */
using System.Collections.Generic;
using System.Data;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.UsOBasic
{
    /// <summary>
    /// 网站基础配置
    /// </summary>
    public class K_Web_Config_Basic
    {
        public string adminindex { get; set; }
        public string adminindex_h5 { get; set; }
        public string oname { get; set; }
    }

    /// <summary>
    /// 登录安全配置
    /// </summary>
    public class K_Web_Config_Basic_Setting
    {
        public int page_login_lock_count { get; set; }
        public int page_login_msg_count { get; set; }
    }

    /// <summary>
    /// 系统设置
    /// </summary>
    public class Us_Core_Setup_Set
    {
        public string adminindex { get; set; }
        public string api_token { get; set; }
        public string user_loginid { get; set; }
    }

    /// <summary>
    /// 邮箱设置
    /// </summary>
    public class Us_Core_Email_Set
    {
    }

    /// <summary>
    /// 附加配置缓存(tb_sysrunaddconfig)
    /// </summary>
    public static class RunAddConfigCache
    {
        /// <summary>
        /// Null means not loaded yet, and the next CacheGet loads the table.
        /// </summary>
        private static Dictionary<string, string> dictConfig;
        private static readonly object oLock = new object();

        /// <summary>
        /// 读取配置值;首次使用时从表加载
        /// </summary>
        public static string CacheGet(string sSACID)
        {
            lock (oLock)
            {
                if (dictConfig == null)
                {
                    DataTable dt = new DataTable();
                    // A failed load caches nothing, so the next call tries again.
                    if (new UsKDbTools().ExecuteSQL("select sacid,sacvalue from tb_sysrunaddconfig where isdel='0'", ref dt) != 0)
                    {
                        return null;
                    }
                    dictConfig = new Dictionary<string, string>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A repeated sacid keeps the last row read.
                        dictConfig[dr["sacid"].Ext_IsDBNull()] = dr["sacvalue"].Ext_IsDBNull();
                    }
                }
                string sValue;
                // An unknown id gives null.
                dictConfig.TryGetValue(sSACID, out sValue);
                return sValue;
            }
        }

        /// <summary>
        /// 更新配置值;未传编号或值时,下次读取重新加载
        /// </summary>
        public static void CacheUpdate(string sSACID, string sSACValue)
        {
            lock (oLock)
            {
                // A null id or value drops the whole cache and forces a reload on the next read.
                // Otherwise the value is written only into a loaded cache, since an unloaded one
                // will read it from the table.
                if (sSACID == null || sSACValue == null)
                {
                    dictConfig = null;
                }
                else if (dictConfig != null)
                {
                    dictConfig[sSACID] = sSACValue;
                }
            }
        }
    }

    /// <summary>
    /// 配置集读取
    /// </summary>
    public static class KBasicConfigTools
    {
        /// <summary>
        /// 按类名读取配置集;不存在为null
        /// </summary>
        private static T Config<T>() where T : class
        {
            // The key is the bare class name, so K_Web_Config_Basic is stored under sacid
            // K_Web_Config_Basic.
            string sValue = RunAddConfigCache.CacheGet(typeof(T).Name);
            // A missing or empty value gives null instead of being deserialized.
            return string.IsNullOrEmpty(sValue) ? null : UsJSONTools.DeserializeJsonToObject<T>(sValue);
        }

        public static K_Web_Config_Basic KIOP_K_Web_Config_Config()
        {
            return Config<K_Web_Config_Basic>() ?? new K_Web_Config_Basic();
        }

        public static K_Web_Config_Basic_Setting KIOP_K_Web_Config_Basic_Setting_Config()
        {
            return Config<K_Web_Config_Basic_Setting>() ?? new K_Web_Config_Basic_Setting();
        }

        public static Us_Core_Setup_Set Us_Core_Setup_Set_Config()
        {
            return Config<Us_Core_Setup_Set>() ?? new Us_Core_Setup_Set();
        }

        /// <summary>
        /// 保存系统设置(表与缓存;未写入表时不改缓存)
        /// </summary>
        public static void Us_Core_Setup_Set_Config_Save(Us_Core_Setup_Set _setup)
        {
            string sSACID = typeof(Us_Core_Setup_Set).Name;
            string sValue = UsJSONTools.SerializeObject(_setup);
            // {0} takes the id and {1} the escaped JSON. row_count() returns how many rows the
            // update changed, so when no row exists nothing is inserted and the result is 0.
            string sSQL = "update tb_sysrunaddconfig set sacvalue='{1}',updatedate=now() where sacid='{0}' and isdel='0';select row_count()";
            // The cache changes only when the table did.
            if (new UsKDbTools().ExecuteSQLScalar(string.Format(sSQL, sSACID, sValue.Ext_SQLBadChar())).Ext_ToInt() > 0)
            {
                RunAddConfigCache.CacheUpdate(sSACID, sValue);
            }
        }

        public static Us_Core_Email_Set Us_Core_Email_Set_Config()
        {
            // Unlike the sets above, the email and SMS sets come back null when they are not
            // configured.
            return Config<Us_Core_Email_Set>();
        }

        public static Us_Core_SMS_Set Us_Core_SMS_Set_Config()
        {
            return Config<Us_Core_SMS_Set>();
        }
    }
}
