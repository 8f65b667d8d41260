/*
 * Holds server start-up logic. System_Init stores the version in a static field, loads the license
 * cache and passes the version to the license tools. System_RunConfig then reads the basic web
 * settings to set login lock limits. After that it turns on the optional email and SMS tools
 * according to flags in the app settings.
 */
using Us.Core.Entity;
using Us.Core.FrameWork;
 
using Us.Core.FrameWork.UsOBasic;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Utils;
 
using Us.Standard.UsTools;
using Us.Standard.UsTools.Core;

namespace Us.Core.BLL
{
    /// <summary>
    /// 管理器的服务器启动相关内容
    /// </summary>
    public class KServerRun
    {
        #region 其它工具
        /// <summary>
        /// 程序版本
        /// </summary>
        public static string AssemblyFileVersion = "";

        /// <summary>
        /// 系统相关初始化
        /// </summary>
        /// <param name="_AssemblyFileVersion"></param>
        public static void System_Init(string _AssemblyFileVersion)
        {
            // AssemblyFileVersion is static and shared by the whole process. The license cache is
            // loaded before the version is handed to UsKLicenseTools.
            AssemblyFileVersion = _AssemblyFileVersion;
            //转盘文件的CACHE先初始化
            KLicTools.GetCache();
            UsKLicenseTools.AssemblyFileVersion = AssemblyFileVersion;
        }

        /// <summary>
        /// 系统运行相关参数获取及功能启动
        /// </summary>
        public static void System_RunConfig()
        {
            K_Web_Config_Basic_Setting _K_Web_Config_Basic_Setting = KBasicConfigTools.KIOP_K_Web_Config_Basic_Setting_Config();
            // The login lock count and message count from the basic settings configure the safety
            // tool before the optional tools start.
            UsKSafeTools.KUsSafeToolInit(_K_Web_Config_Basic_Setting.page_login_lock_count,_K_Web_Config_Basic_Setting.page_login_msg_count);
            System_StartConfig();
        }
        /// <summary>
        /// 系统启动工具
        /// 可以启动的功能
        /// </summary>
        private static void System_StartConfig()
        {
            UsAppSetting _UsAppSetting= UsKReadAppSettingTools.ReadSetting();
            //是否加载邮箱工具
            if (_UsAppSetting.SystemConfig.IsLoadEmailTools) {
                Us_Core_Email_Set _Us_Core_Email_Set = KBasicConfigTools.Us_Core_Email_Set_Config();
                if (_Us_Core_Email_Set != null) EmailCacheTools.GetInstance().SetConfig(_Us_Core_Email_Set);
            }

            //是否加载短信工具
            if (_UsAppSetting.SystemConfig.IsLoadPhoneTools)
            {
                Us_Core_SMS_Set _Us_Core_SMS_Set = KBasicConfigTools.Us_Core_SMS_Set_Config();
                if (_Us_Core_SMS_Set != null) {
                    //Aliyun的数据类型转化
                    if (_Us_Core_SMS_Set.servertype==Us_Core_SMS_ServerType.Aliyun)
                    {
                        // For the Aliyun server type, data is serialized to JSON and read back as
                        // Us_Core_SMS_Set_AliyunAdd, so the cached config holds that typed model.
                        // Other server types keep data as it is.
                        string _strJson= UsJSONTools.SerializeObject(_Us_Core_SMS_Set.data);

                        Us_Core_SMS_Set_AliyunAdd _Model= UsJSONTools.DeserializeJsonToObject<Us_Core_SMS_Set_AliyunAdd>(_strJson);
                        _Us_Core_SMS_Set.data = _Model;
                    }

                    SMSCacheTools.GetInstance().SetConfig(_Us_Core_SMS_Set); 
                }
            }
            
        }
        #endregion
    }
}
