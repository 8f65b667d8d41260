/*
 * Keeps the SMS gateway setting in one process-wide instance and stores verification codes in
 * tb_syssmscheck. Sending goes through UsK_SendMsg_Code, storing through UsK_SMS_Insert, checking
 * through UsK_SMS_IsUsed and consuming through UsK_SMS_BeUsed. Sending fails with -1 until
 * SetConfig has stored an Aliyun setting. The record methods share one rule: a row with isenable
 * '1' is an unused code, and only rows not deleted and created within the last iMinute minutes
 * count.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Us.Core.Entity;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.UsOBasic
{
    /// <summary>
    /// 短信服务商
    /// </summary>
    public enum Us_Core_SMS_ServerType
    {
        /// <summary>
        /// The only member, and the only server type UsK_SendMsg_Code accepts.
        /// </summary>
        Aliyun = 0
    }

    /// <summary>
    /// 短信配置
    /// </summary>
    public class Us_Core_SMS_Set
    {
        public Us_Core_SMS_ServerType servertype { get; set; }
        /// <summary>
        /// When servertype is Aliyun this must hold a Us_Core_SMS_Set_AliyunAdd, or the cast in
        /// UsK_SendMsg_Code throws InvalidCastException.
        /// </summary>
        public object data { get; set; }
    }

    /// <summary>
    /// 阿里云短信配置
    /// </summary>
    public class Us_Core_SMS_Set_AliyunAdd
    {
        public string SignName { get; set; }
        public string TemplateCode { get; set; }
    }

    /// <summary>
    /// 短信发送工具
    /// </summary>
    public class SMSCacheTools
    {
        /// <summary>
        /// Created once at type load; the static send method reads the configuration from this
        /// instance.
        /// </summary>
        private static readonly SMSCacheTools _instance = new SMSCacheTools();
        private Us_Core_SMS_Set _set;

        public static SMSCacheTools GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 设置短信配置(null 为未配置)
        /// </summary>
        public void SetConfig(Us_Core_SMS_Set _Us_Core_SMS_Set)
        {
            // Replaces the whole setting; passing null switches sending off until a new setting is
            // stored.
            _set = _Us_Core_SMS_Set;
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        public static APIResult UsK_SendMsg_Code(string sTel, UsSMSType smsType, string sCode)
        {
            APIResult _apiresult = new APIResult();
            // Read once into a local, so the check and the cast below see the same object even if
            // SetConfig runs meanwhile.
            Us_Core_SMS_Set _smsSet = _instance._set;
            if (_smsSet == null || _smsSet.servertype != Us_Core_SMS_ServerType.Aliyun)
            {
                _apiresult.result = -1;
                _apiresult.msg = "短信服务未配置";
                return _apiresult;
            }
            Us_Core_SMS_Set_AliyunAdd _aliyun = (Us_Core_SMS_Set_AliyunAdd)_smsSet.data;
            AliyunSms.SendSms(sTel, _aliyun.SignName, sCode);
            return _apiresult;
        }
    }

    /// <summary>
    /// 短信验证码记录(tb_syssmscheck, isenable 1未用 0已用)
    /// </summary>
    public static class SMSDBTools
    {
        /// <summary>
        /// 手机号检查(1开头11位)
        /// </summary>
        public static APIResult UsK_SMS_UserTelCheck(string sTel)
        {
            APIResult _apiresult = new APIResult();
            // Null is matched as empty and fails instead of throwing; 13800000000 passes, while
            // ten digits, a leading 2 or a letter fails.
            if (!Regex.IsMatch(sTel ?? "", "^1[0-9]{10}$"))
            {
                _apiresult.result = -1;
                _apiresult.msg = "手机号码格式不正确";
            }
            return _apiresult;
        }

        /// <summary>
        /// iMinute 分钟内已发送过则不再发送
        /// </summary>
        public static APIResult UsK_SMS_UserTelIsSend(string sTel, int iMinute)
        {
            APIResult _apiresult = new APIResult();
            // No extra condition, so any row in the window counts, used or not, and blocks a new
            // send.
            if (UsK_SMS_Count(sTel, iMinute, "") != "0")
            {
                _apiresult.result = -1;
                _apiresult.msg = string.Format("{0}分钟内已发送验证码，请稍后再试", iMinute);
            }
            return _apiresult;
        }

        /// <summary>
        /// 保存验证码
        /// </summary>
        public static int UsK_SMS_Insert(string sTel, string sCode)
        {
            TB_SysSmsCheck entity = new TB_SysSmsCheck();
            entity.sUserTel = sTel;
            entity.sSmsCode = sCode;
            // "1" marks the code as unused until UsK_SMS_BeUsed clears it.
            entity.sIsEnable = "1";
            return new UsKDbTools().AddByEntity(entity);
        }

        /// <summary>
        /// 验证码是否可用(iMinute 分钟内未使用)
        /// </summary>
        public static APIResult UsK_SMS_IsUsed(string sTel, string sCode, int iMinute)
        {
            APIResult _apiresult = new APIResult();
            // Only an unused row with this code inside the window counts; with iMinute 5, a code
            // created six minutes ago gives 0 and the result -1.
            if (UsK_SMS_Count(sTel, iMinute, " and isenable='1' and smscode=@smscode", sCode).Ext_ToInt() < 1)
            {
                _apiresult.result = -1;
                _apiresult.msg = "验证码错误或已失效";
            }
            return _apiresult;
        }

        /// <summary>
        /// 验证码设为已用
        /// </summary>
        public static int UsK_SMS_BeUsed(string sTel, string sCode)
        {
            // Every unused row with this number and code is consumed, not just the newest; the
            // isenable='1' condition leaves a second call changing nothing.
            string sSQL = "update tb_syssmscheck set isenable='0',updatedate=now() where usertel=@usertel and smscode=@smscode and isenable='1'";
            return new UsKDbTools().ExecuteSQL(sSQL, new Dictionary<string, object> { { "@usertel", sTel }, { "@smscode", sCode } });
        }

        /// <summary>
        /// iMinute 分钟内该号码的记录数
        /// </summary>
        private static string UsK_SMS_Count(string sTel, int iMinute, string sWhere, string sCode = null)
        {
            // iMinute is an int formatted into the SQL text, while the number and code go as
            // parameters; createdate must be strictly later than now minus iMinute minutes.
            string sSQL = "select count(*) from tb_syssmscheck where isdel='0' and usertel=@usertel and createdate>date_sub(now(),interval {0} minute)";
            // sWhere is appended after the time condition, and @smscode is always bound, holding
            // null when sWhere does not use it.
            return new UsKDbTools().ExecuteSQLScalar(string.Format(sSQL, iMinute) + sWhere, new Dictionary<string, object> { { "@usertel", sTel }, { "@smscode", sCode } });
        }
    }
}
