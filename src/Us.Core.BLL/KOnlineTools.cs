/*
 * Runs the host's start-up steps. KIOP_Init calls the server, token and GSP steps in that order.
 * The GSP step throws when its file read fails, which stops the whole sequence. KIOP_Init_IMT and
 * KIOP_Init_KVCS are separate entry points that are called on their own, and the bMQStart argument
 * is not read.
 */
using System;
using Us.Core.Entity;
using Us.Core.Ext.MQTT;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;

namespace Us.Core.BLL
{
    /// <summary>
    /// 管理器相关工具
    /// 通常是一次性加载相关类
    /// </summary>
    public class KOnlineTools
    {
        /// <summary>
        /// WEB在线
        /// </summary>
        public static void KIOP_Init(bool bMQStart= false)
        {
            //1.启动设置
            KIOP_Init_Server();
            //2.Token管理器相关启动
            KIOP_Init_Token();
            //3.指定文件管理器相关启动
            KIOP_Init_GSP();
             
        }

        /// <summary>
        /// 1.1服务端相关
        /// </summary>
        public static void KIOP_Init_Server()
        {
            // Stores the version string and applies run configuration, then loads user
            // authentication info and permission role data into memory.
            KServerRun.System_Init("3.10.25.1203");
            KServerRun.System_RunConfig();
            //APP开始后，把认证信息挂到内存
            Us.Core.FrameWork.UsOBasic.UserInfoCacheTools.CacheReload();
            //APP开始后，把权限角色相关信息挂到内存
            Us.Core.FrameWork.UsOBasic.UsKPowerTools.KPower_ReloadData();
        }

        /// <summary>
        /// 1.2 Token管理器相关
        /// </summary>
        public static void KIOP_Init_Token()
        {
            //Token缓存初始化
            KTokenConfigTools.CacheInit();
            //APPSETTING中api_token为空时，创建TOKEN
            Us_Core_Setup_Set _setup = KBasicConfigTools.Us_Core_Setup_Set_Config();
            // A long-lived token is generated for the configured login ID and saved back only when
            // no api_token is set, so an existing token is kept across restarts.
            if (string.IsNullOrEmpty(_setup.api_token))
            {
                //生成一个长期登录的的Token
                string tokenID = KTokenConfigTools.KIOP_Auto_GetMMUToken(_setup.user_loginid);
                _setup.api_token = tokenID;
                KBasicConfigTools.Us_Core_Setup_Set_Config_Save(_setup);
            }

            //启动时，进行TOKEN的有效期验证；小于0的进行清除
            KTokenConfigTools.Token_ExpiresClear();
        }

        /// <summary>
        /// 1.3文件管理器相关
        /// GSP的处理;确保解密后的KEY存在
        /// 未通过加密机制的所有内容都不可用的方式实现
        /// </summary>
        public static void KIOP_Init_GSP()
        {
            //需要进行指定文件的读取
            KAPIResult kAPIResult = UsKFileTools.UsFileReadVirtual(UsKGSP_Tools.no_config);
            // A result of 0 from the virtual read is treated as a missing file. The exception ends
            // KIOP_Init before it returns.
            if (kAPIResult.result == 0)
            {
                throw new Exception("The system configuration file does not exist, please check");
            }
        }

        /// <summary>
        /// 服务器在线登记
        /// </summary>
        /// <param name="para"></param>
        public static void KIOP_Init_IMT(MQTTWebOnlinePara para)
        {
            KServerOnlineTools.KServerOnlineIn(para);
            
        }

 

        /// <summary>
        /// 转码服务器
        /// 不启动，则可能会导致大量的FFMPEG.exe进程存在
        /// </summary>
        public static void KIOP_Init_KVCS()
        {
            // Kills leftover ffmpeg processes first. It then adds a ProcessExit handler that logs
            // and stops all RTSP transcodes when the process ends. Each call to this method adds
            // another handler.
            KRtsp_Service.KillAllFfmpegProcesses();

            // 订阅进程退出事件，以便在 .exe 关闭时终止所有 FFmpeg 进程
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                UsKLogTools.D("kvcs:所有转码进程已关闭。");
                KRtsp_Service.Rtsp_Stop_All();
            };
        }
    }
}
