/*
 * Handles user login and account flows: password login, SMS-code login, SMS password reset, SMS
 * registration, login by user ID alone, and login through a bound external account. Each SMS flow
 * has a Get method that checks the phone number, limits resends, creates a six-digit code, sends
 * it and records it; the matching method then checks that code, does its action and marks the code
 * used. Each successful login reads one row from view_login, builds a TokenSSOUserInfo, sets login
 * cookies and puts the redirect URL in msg. Results pass through the base-class field _apiresult,
 * which most methods overwrite and return, and most SQL text is built in the base-class field
 * sSQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Core.FrameWork.Utils;
using Us.Core.FrameWork.UsTools;
using Us.Standard.UsTools;
using Us.Core.Entity;

namespace Us.Core.BLL.cyteno
{
    /// <summary>
    /// 用户信息表(tb_userinfo)业务逻辑类
    /// </summary>
    public class UserInfoService : BaseService, IUserInfoService
    {
        /// <summary>
        /// Checks the input before any database work. The user ID, after UserIDBadChar, must be 3
        /// to 16 characters, else -90. Password problems return -91. Both password branches leave
        /// entity.UserPwd in the form compared against the UserPwd column in UserKLogin_Check.
        /// </summary>
        public APIResult UserLogin(UserInfoPara entity)
        {
            var userid = UsSQLTools.UserIDBadChar(entity.UserID);
            var pwd = entity.UserPwd;
            // Example: "ab" (2 characters) is rejected; "abc" and a 16-character ID pass.
            if (userid.Length < 3 || userid.Length > 16)
            {
                _apiresult.result = -90;
                _apiresult.msg = string.Format(K_I18N_Basic.i18n.basic.UserInfo_Login_Check_UserID, "3-16");
                return _apiresult;
            }
            // When jmpwd is "1", the password arrives in hashed form. It must be exactly 32
            // characters and is not hashed again.
            if (entity.jmpwd == "1")
            {
                if (pwd.Length != 32)
                {
                    _apiresult.result = -91;
                    _apiresult.msg = string.Format(K_I18N_Basic.i18n.basic.UserInfo_Login_Check_UserPwd, "32");
                    return _apiresult;
                }
                // Only filtered with UsSQLSearchBadCharV2; it keeps the length that was checked
                // above.
                entity.UserPwd = entity.UserPwd.UsSQLSearchBadCharV2();
            }
            else
            {
                // A plain password must be 3 to 16 characters before it is hashed.
                if (pwd.Length < 3 || pwd.Length > 16)
                {
                    _apiresult.result = -91;
                    _apiresult.msg = string.Format(K_I18N_Basic.i18n.basic.UserInfo_Login_Check_UserPwd, "3-16");
                    return _apiresult;
                }
                // Hashed with MD5Encrypt2018 and an empty second argument. Registration and
                // password reset hash plain passwords the same way, so the results can match.
                entity.UserPwd = UsKMD5Tools.MD5Encrypt2018(pwd, "");
            }
            // entity now carries the processed password. GoURL is passed separately and becomes
            // the redirect URL in msg.
            _apiresult = KIOP_UserLogin(entity, entity.GoURL);
            return _apiresult;
        }
        /// <summary>
        /// 短信登录GET
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult UsLoginSMSGet(UserInfoPara entity)
        {
            // Sends a login code only when three checks pass in order: the number's format is
            // accepted, the resend limit (window argument 5) is not hit, and the number is bound
            // to an account. The first non-zero result is returned as it is.
            var UserTel = entity.UserTel.UsSQLBadChar();

            _apiresult = SMSDBTools.UsK_SMS_UserTelCheck(UserTel);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }
            _apiresult = SMSDBTools.UsK_SMS_UserTelIsSend(UserTel, 5);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }
            _apiresult = UsLoginCheckUserTelBind(UserTel);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }
            // The range 100000 to 999999 gives a six-digit code with no leading zero.
            var code = UsKGUIDTools.UsGetRandomV2(100000, 999999).ToString();

            // Sent with the SMSSign message type. On success the message text is replaced with the
            // localized "code sent" text that includes the number.
            _apiresult = SMSCacheTools.UsK_SendMsg_Code(UserTel, UsSMSType.SMSSign, code);
            if (_apiresult.result == 0)
            {
                _apiresult.msg = string.Format(K_I18N_Basic.i18n.basic.UserInfo_Login_Send_SMS, UserTel);
            }
            // The code is stored with UsK_SMS_Insert only when the send returned 0, so
            // UsK_SMS_IsUsed can match only codes that were sent.
            if (_apiresult.result == 0)
            {
                SMSDBTools.UsK_SMS_Insert(UserTel, code);
            }
            return _apiresult;
        }
        /// <summary>
        /// 短信登录
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult UsLoginSMS(UserInfoPara entity)
        {
            // Checks the phone/code pair with the same window argument 5 used when sending, then
            // logs in by phone number.
            var UserTel = entity.UserTel.UsSQLBadChar();
            var SMSCode = entity.SMSCode.UsSQLBadChar();

            _apiresult = SMSDBTools.UsK_SMS_IsUsed(UserTel, SMSCode, 5);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }
            _apiresult = UserLoginDX(UserTel, entity.GoURL);
            // Runs whatever UserLoginDX returned, so the code is marked used even when the login
            // itself failed.
            SMSDBTools.UsK_SMS_BeUsed(UserTel, SMSCode);
            return _apiresult;
        }
        /// <summary>
        /// 登录找回密码GET
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult UsLoginFindPwdGet(UserInfoPara entity)
        {
            // Same steps as UsLoginSMSGet, including the rule that the number must already be
            // bound. A reset code can only reach a registered number.
            var UserTel = entity.UserTel.UsSQLBadChar();

            _apiresult = SMSDBTools.UsK_SMS_UserTelCheck(UserTel);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }
            _apiresult = SMSDBTools.UsK_SMS_UserTelIsSend(UserTel, 5);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }
            _apiresult = UsLoginCheckUserTelBind(UserTel);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }

            var code = UsKGUIDTools.UsGetRandomV2(100000, 999999).ToString();

            _apiresult = SMSCacheTools.UsK_SendMsg_Code(UserTel, UsSMSType.SMSSign, code);
            if (_apiresult.result == 0)
            {
                _apiresult.msg = string.Format(K_I18N_Basic.i18n.basic.UserInfo_Login_Send_SMS, UserTel);
            }

            if (_apiresult.result == 0)
            {
                SMSDBTools.UsK_SMS_Insert(UserTel, code);
            }
            return _apiresult;
        }
        /// <summary>
        /// 登录找回密码
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult UsLoginFindPwd(UserInfoPara entity)
        {
            // Resets a password once the user proves they own the phone. After the code check, the
            // user is logged in through UserLoginDX. Only if that login returns 0 is the new
            // password written.
            var UserTel = entity.UserTel.UsSQLBadChar();
            var SMSCode = entity.SMSCode.UsSQLBadChar();

            _apiresult = SMSDBTools.UsK_SMS_IsUsed(UserTel, SMSCode, 5);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }
            _apiresult = UserLoginDX(UserTel, entity.GoURL);
            SMSDBTools.UsK_SMS_BeUsed(UserTel, SMSCode);
            // The caller ends up logged in as well as holding a new password. The returned result
            // is the login result, and the update's outcome is not added to it.
            if (_apiresult.result == 0)
            {
                var _pwd = entity.UserPwd;
                // Password handling follows UserLogin: "1" stores the value as sent after
                // filtering, anything else hashes it. Unlike UserLogin, no length check is made
                // here.
                if (entity.jmpwd == "1")
                {
                    _pwd = _pwd.UsSQLSearchBadCharV2();
                }
                else
                {
                    _pwd = UsKMD5Tools.MD5Encrypt2018(entity.UserPwd, "");
                }
                // UserLoginDX sets data to a TokenSSOUserInfo whenever it returns 0, so this cast
                // matches on this branch.
                var data = (TokenSSOUserInfo)_apiresult.data;
                sSQL = "update tb_userinfo set userpwd='{0}',updatedate=now() where userid='{1}'";
                sSQL = string.Format(sSQL, _pwd, data.userid);
                res.ExecuteSQL(sSQL);
            }
            return _apiresult;
        }
        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult UsRegisterGet(UserInfoPara entity)
        {
            // Reverses the binding check used by the login and reset senders. A code is sent only
            // when UsLoginCheckUserTelBind fails, meaning no bound account has this number. A
            // number that is already bound gets -1 with the UserInfo_Login_Check_UserTel message.
            var UserTel = entity.UserTel.UsSQLBadChar();

            _apiresult = SMSDBTools.UsK_SMS_UserTelCheck(UserTel);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }
            _apiresult = SMSDBTools.UsK_SMS_UserTelIsSend(UserTel, 5);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }
            _apiresult = UsLoginCheckUserTelBind(UserTel);
            if (_apiresult.result == 0)
            {
                _apiresult.result = -1;
                _apiresult.msg = string.Format(K_I18N_Basic.i18n.basic.UserInfo_Login_Check_UserTel, UserTel);
                return _apiresult;
            }
            var code = UsKGUIDTools.UsGetRandomV2(100000, 999999).ToString();

            _apiresult = SMSCacheTools.UsK_SendMsg_Code(UserTel, UsSMSType.SMSSign, code);
            if (_apiresult.result == 0)
            {
                _apiresult.msg = string.Format(K_I18N_Basic.i18n.basic.UserInfo_Login_Send_SMS, UserTel);
            }

            if (_apiresult.result == 0)
            {
                SMSDBTools.UsK_SMS_Insert(UserTel, code);
            }
            return _apiresult;
        }

        public APIResult UsRegister(object entity1)
        {
            // entity1 must be a TB_UserInfoV2, or the cast throws InvalidCastException. The code
            // check uses UserTel and SMSCode, while account creation uses sUserTel, sUserName,
            // sUserPwd and sUserEmail.
            var entity = (TB_UserInfoV2)entity1;

            var UserTel = entity.UserTel.UsSQLBadChar();
            var SMSCode = entity.SMSCode.UsSQLBadChar();

            // The code is checked before the account is created. If UsRegisterRun fails, the
            // method returns before UsK_SMS_BeUsed, so the code is not marked used.
            _apiresult = SMSDBTools.UsK_SMS_IsUsed(UserTel, SMSCode, 5);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }

            // Same jmpwd rule as UsLoginFindPwd: "1" keeps the filtered value, anything else is
            // hashed with MD5Encrypt2018.
            var _pwd = entity.sUserPwd;
            if (entity.jmpwd == "1")
            {
                _pwd = _pwd.UsSQLSearchBadCharV2();
            }
            else
            {
                _pwd = UsKMD5Tools.MD5Encrypt2018(entity.sUserPwd, "");
            }
            // Passes OID "1001" and the default photo path, the same values as UsRegisterRun's
            // defaults.
            _apiresult = UsRegisterRun(entity.sUserTel, entity.sUserName, _pwd, entity.sUserEmail, "1001", "/assets5/oem/images/uphoto/default.jpg");
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }

            // Logs the new account straight in by the filtered phone number. Its result, including
            // msg as the redirect URL, is returned.
            _apiresult = UserLoginDX(UserTel, entity.GoURL);
            SMSDBTools.UsK_SMS_BeUsed(UserTel, SMSCode);
            return _apiresult;
        }

        public APIResult UsTelSMSGet(UserInfoPara entity)
        {
            // General code sender: like the login version but with no binding check, so it sends
            // to registered and unregistered numbers alike.
            var UserTel = entity.UserTel.UsSQLBadChar();

            _apiresult = SMSDBTools.UsK_SMS_UserTelCheck(UserTel);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }
            _apiresult = SMSDBTools.UsK_SMS_UserTelIsSend(UserTel, 5);
            if (_apiresult.result != 0)
            {
                return _apiresult;
            }

            var code = UsKGUIDTools.UsGetRandomV2(100000, 999999).ToString();

            _apiresult = SMSCacheTools.UsK_SendMsg_Code(UserTel, UsSMSType.SMSSign, code);
            if (_apiresult.result == 0)
            {
                _apiresult.msg = string.Format(K_I18N_Basic.i18n.basic.UserInfo_Login_Send_SMS, UserTel);
            }

            if (_apiresult.result == 0)
            {
                SMSDBTools.UsK_SMS_Insert(UserTel, code);
            }
            return _apiresult;
        }

        public APIResult UsUserLoginInfo(UserInfoPara entity)
        {
            // Sets only data on _apiresult, so result and msg keep whatever they already held. An
            // unknown user ID gives an empty TokenSSOUserInfo, not an error.
            var userInfo = this.GetUserLoginInfo(entity.UserID);
            _apiresult.data = userInfo;
            return _apiresult;
        }
        private TokenSSOUserInfo GetUserLoginInfo(string sUserID)
        {
            // Reads view_login without the isenable filter used by KUserLogin_DB_LoginID, so
            // disabled accounts are returned too. When no row matches, the newly built empty
            // TokenSSOUserInfo is returned.
            sUserID = UsSQLTools.UserIDBadChar(sUserID);

            var userinfo = new TokenSSOUserInfo();

            sSQL = "select * from view_login where 1=1 and  userid='{0}'";
            sSQL = sSQL.Replace("{0}", sUserID);

            DataTable dt = new DataTable();

            res.ExecuteSQL(sSQL, ref dt);
            if (dt.Rows.Count > 0)
            {
                userinfo = KTokenConfigTools.KIOP_GetLoginInfo(dt.Rows[0], false);
            }

            return userinfo;
        }



        /// <summary>
        /// 注册并进行判断
        /// </summary>
        /// <param name="sUserTel"></param>
        /// <param name="sUserName"></param>
        /// <param name="sUserPwd"></param>
        /// <param name="sUserEmail"></param>
        /// <param name="sOID"></param>
        /// <param name="sUserPic"></param>
        /// <returns></returns>
        private APIResult UsRegisterRun(string sUserTel, string sUserName, string sUserPwd, string sUserEmail, string sOID = "1001", string sUserPic = "/assets5/oem/images/uphoto/default.jpg")
        {
            // Declares a local sSQL that hides the base-class field. The duplicate check passes
            // the number as the @usertel parameter and counts only rows with isdel '0'. Example:
            // an account with the same number but isdel other than '0' does not block
            // registration.
            string sSQL = "select count(*) from tb_userinfo where UserTel=@usertel and isdel='0'";

            string result = res.ExecuteSQLScalar(sSQL, new Dictionary<string, object> { { "@usertel", sUserTel } });

            // The count comes back as a string; any value other than "0" rejects with -1.
            if (result != "0")
            {
                _apiresult.result = -1;
                _apiresult.msg = string.Format(K_I18N_Basic.i18n.basic.UserInfo_Login_Check_UserTel, sUserTel);
                return _apiresult;
            }

            TB_UserInfo entity = new TB_UserInfo();
            entity.sUserTel = sUserTel;
            // Marks the phone as bound. UsLoginCheckUserTelBind counts this flag, so SMS login and
            // reset work for the new account right away.
            entity.sUserTelBind = "1";

            entity.sUserName = sUserName;
            // The nickname starts out equal to the user name.
            entity.sUserNic = sUserName;
            entity.sUserEmail = sUserEmail;
            entity.sUserPwd = sUserPwd;
            // UserID comes from the auto-ID sequence keyed "UserID". LoginID is that value
            // left-padded with '0' to 8 characters: "123" becomes "00000123", and a value of 8 or
            // more characters is unchanged.
            entity.sUserID = KAutoIDTools.UsGetAutoID("UserID");
            entity.sLoginID = entity.sUserID.PadLeft(8, '0');
            entity.sIsEnable = "1";
            
            entity.sUserPic = sUserPic;
            entity.sOID = sOID;
            entity.sUserSex = "0";
            entity.sDID = "";
            // Every account created here gets the UserRTMStudent role, sex "0" and an empty DID.
            entity.sRoleID = UserType.UserRTMStudent;

            // result takes AddByEntity's return value directly, and UsRegister stops on anything
            // other than 0.
            _apiresult.result = res.AddByEntity(entity);
            return _apiresult;
        }



        /// <summary>
        /// 机构登录
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="sGoURL"></param>
        /// <returns></returns>
        private APIResult KIOP_UserLogin(UserInfoPara entity, string sGoURL)
        {
            // UserKLogin_Check fills dt. It returns Login_OK only when dt has rows, so reading
            // Rows[0] below is reached only with a row present. On failure, _apiresult is replaced
            // by the new object from UsKLoginErrorMsg.
            DataTable dt = new DataTable();
            Us_Login_Status _iResult = UserKLogin_Check(entity, ref dt);
            if (_iResult != Us_Login_Status.Login_OK)
            {
                _apiresult = UsKLoginErrorMsg(_iResult);
                return _apiresult;
            }

            DataRow dr = dt.Rows[0];

            TokenSSOUserInfo userInfo = KTokenConfigTools.KIOP_GetLoginInfo(dr,false);

            // The caller's userstate is passed as the cookie setting. The SMS and user-ID paths
            // pass 0, and bound login passes UsLoginType.dx.
            KTokenConfigTools.KIOP_SetLoginCookies(ref userInfo, entity.userstate);

            sGoURL = UsK_Auto_Check_GoURL(sGoURL);

            _apiresult.result = 0;
            // On success msg holds the redirect URL, not a message for the user.
            _apiresult.msg = sGoURL;
            _apiresult.data = userInfo;
            return _apiresult;
        }

        private APIResult UsKLoginErrorMsg(Us_Login_Status _iResult)
        {
            // Starts at -1 and maps each listed status to its localized message. Login_OK gives
            // result 0 with an empty msg. A status not listed keeps -1 with an empty msg.
            APIResult result = new APIResult();
            result.result = -1;

            string msg = "";
            switch (_iResult)
            {
                case Us_Login_Status.Login_OK:
                    result.result = 0;
                    break;
                case Us_Login_Status.Error:
                    msg = "系统未知错误";
                    msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Status_Error;
                    break;
                case Us_Login_Status.IDERROR:
                    msg = "登录编号或者登录密码错误";
                    msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Status_UserIDError;
                    break;
                case Us_Login_Status.PWDERROR:
                    msg = "登录编号或者登录密码错误";
                    msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Status_UserPwdError;
                    break;
                case Us_Login_Status.Lock:
                    msg = "账户已被锁定";
                    msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Status_DBLock;
                    break;
                case Us_Login_Status.CacheLock:
                    msg = "账户已被缓存锁定";
                    msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Status_CacheLock;
                    break;
                case Us_Login_Status.CacheLockFirst:
                    msg = "账户初次锁定";
                    msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Status_LockFirst;
                    break;
                case Us_Login_Status.BlackList:
                    msg = "黑名单用户";
                    msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Status_Black;
                    break;
                case Us_Login_Status.DBConnError:
                    msg = "无法连接数据库，请检测配置是否正确";
                    msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Status_DBError;
                    break;
                case Us_Login_Status.SSOLoginError:
                    msg = "绑定用户无法登录，可能暂为绑定";
                    msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Status_SSOLoginError;
                    break;
            }

            result.msg = msg;
            return result;
        }

        private Us_Login_Status UserKLogin_Check(UserInfoPara entity, ref DataTable dt)
        {
            // Order matters. The lockout counter is read first, so a locked key never reaches the
            // database. An unknown user gives IDERROR without touching the counter. Only a wrong
            // password calls UsSafe_SetCountAdd.
            var userid = entity.UserID;
            var pwd = entity.UserPwd;
            Us_Login_Status _iResult = Us_Login_Status.Error;
            IKUsSafeTools UsK_Login_Safe = UsKSafeTools.GetInstance_Login();
            bool isPass = UsK_Login_Safe.UsSafe_GetCount(userid);
            if (isPass == false)
            {
                _iResult = Us_Login_Status.CacheLock;
                return _iResult;
            }

            // Matches the key against loginid or usertel, so a user can sign in with the padded
            // login ID or the phone number. The user ID was already filtered by UserLogin, and
            // KUserLogin_DB_LoginID filters it again.
            int _idbIsOk = KUserLogin_DB_LoginID(UsK_Login_Used.loginidortel, userid, ref dt);

            if (_idbIsOk == -1)
            {
                _iResult = Us_Login_Status.DBConnError;
                return _iResult;
            }

            if (dt.Rows.Count == 0)
            {
                _iResult = Us_Login_Status.IDERROR;
                return _iResult;
            }

            // Compares passwords with DataTable.Select on the UserPwd column. If several rows
            // matched the key, any one of them with a matching password is enough.
            var _dr1 = dt.Select("UserPwd='" + pwd + "'");
            if (_dr1.Length == 0)
            {
                _iResult = Us_Login_Status.PWDERROR;
                UsK_Login_Safe.UsSafe_SetCountAdd(userid);
                return _iResult;
            }
            _iResult = Us_Login_Status.Login_OK;
            return _iResult;
        }


        private APIResult UserLoginDX(string sUserTel, string sGoURL)
        {
            // Logs in by phone with no password. KUserLogin_DB_LoginID returns 0 when a row
            // matched, 1 when none did and -1 on a database failure, and that value becomes result
            // as it is. Any non-zero result gets the phone login error message.
            DataTable dt = new DataTable();
            _apiresult.result = KUserLogin_DB_LoginID(UsK_Login_Used.telephone, sUserTel, ref dt);
            if (_apiresult.result != 0)
            {
                _apiresult.msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Error_UserTel;
                return _apiresult;
            }
            // If several enabled accounts share the number, the first row returned is used.
            DataRow dr = dt.Rows[0];

            TokenSSOUserInfo userInfo = KTokenConfigTools.KIOP_GetLoginInfo(dr, false);

            // Sets cookies with login type 0, and the redirect URL goes into msg as in the other
            // login paths.
            KTokenConfigTools.KIOP_SetLoginCookies(ref userInfo, 0);

            sGoURL = UsK_Auto_Check_GoURL(sGoURL);
            _apiresult.msg = sGoURL;
            _apiresult.data = userInfo;
            return _apiresult;
        }

        public string UsK_Auto_Check_GoURL(string sGoURL)
        {
            // With no URL, the default is chosen with rising priority: first adminindex, then
            // adminindex_h5 for mobile browsers, then a non-empty Us_Core_Setup_Set.adminindex,
            // which overrides both.
            if (string.IsNullOrEmpty(sGoURL))
            {
                K_Web_Config_Basic K_Web_Config = KBasicConfigTools.KIOP_K_Web_Config_Config();
                sGoURL = K_Web_Config.adminindex;

                //检测是否为手机端
                bool isMobileBrowser = UsURLTools.UsService_IsMobileBrowser();
                if (isMobileBrowser)
                {
                    sGoURL = K_Web_Config.adminindex_h5;
                }

                Us_Core_Setup_Set setSet1 = KBasicConfigTools.Us_Core_Setup_Set_Config();
                if (string.IsNullOrEmpty(setSet1.adminindex) == false)
                {
                    sGoURL = setSet1.adminindex;
                }
            }
            else
            {
                // A supplied URL is passed to UsURLDecode only if it contains "%2f" in any letter
                // case. Otherwise it is returned exactly as given.
                if (sGoURL.IndexOf("%2f", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    sGoURL = UsURLTools.UsURLDecode(sGoURL);
                }
            }
            return sGoURL;
        }


        public APIResult UsLoginCheckUserTelBind(string UserTel)
        {
            // Uses a local APIResult, so the base-class _apiresult is not changed here. The
            // callers assign the return value to it themselves.
            APIResult _apiresult = new APIResult();
            sSQL = "select count(*) from tb_userinfo where (usertel='{0}' and usertelbind='1')  and isdel='0'";
            sSQL = string.Format(sSQL, UserTel);
            string count = res.ExecuteSQLScalar(sSQL);
            // Returns result 0 when at least one non-deleted row has this number with usertelbind
            // '1'. A count of "0" gives -98 with the not-registered message.
            if (count == "0")
            {
                _apiresult.result = -98;
                _apiresult.msg = "此手机暂未注册，您可以先注册后在使用快捷登录！";
                _apiresult.msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Check_UserTel_NoRegister;
                return _apiresult;
            }
            return _apiresult;
        }



        /// <summary>
        /// 登录检测
        /// </summary>
        /// <param name="sKey"></param>
        /// <returns></returns>
        private int KUserLogin_DB_LoginID(UsK_Login_Used LoginType, string sKey, ref DataTable dt)
        {
            // Looks only at enabled accounts (isenable '1') in view_login. LoginType picks the
            // WHERE fragment. Any other LoginType value adds no condition beyond isenable.
            sKey = UsSQLTools.UserIDBadChar(sKey);

            int iResult = 0;
            sSQL = "select * from view_login where isenable='1' ";

            string _swhere = "";
            switch (LoginType)
            {
                case UsK_Login_Used.userid:
                    _swhere = " and userid='{0}'";
                    break;
                case UsK_Login_Used.loginid:
                    _swhere = " and loginid='{0}'";
                    break;
                case UsK_Login_Used.telephone:
                    _swhere = " and usertel='{0}'";
                    break;
                case UsK_Login_Used.useridorloginid:
                    _swhere = " and (userid='{0}'  or loginid='{0}')";
                    break;
                case UsK_Login_Used.loginidortel:
                    _swhere = " and (loginid='{0}'  or usertel='{0}')";
                    break;
            }
            sSQL = sSQL + _swhere;
            // Replace substitutes every {0}, so the two-column forms compare the same key against
            // both columns.
            sSQL = sSQL.Replace("{0}", sKey);
            iResult = res.ExecuteSQL(sSQL, ref dt);
            // -1 from ExecuteSQL is passed through as a database failure. Otherwise 0 means rows
            // were found and 1 means none were.
            if (iResult == -1)
            {
                return iResult;
            }

            if (dt.Rows.Count > 0)
            {
                iResult = 0;
            }
            else
            {
                iResult = 1;
            }
            return iResult;
        }


        /// <summary>
        /// 部分系统供其他系统使用（无需填写密码）
        /// </summary>
        /// <param name="sUserID"></param>
        /// <param name="sGoURL"></param>
        /// <returns></returns>
        public APIResult KIOP_SSO_UserLogin(string sUserID,string sGoURL)
        {
            // Logs in by user ID with no password check. The lockout counter is still read first.
            // Cookies are set with type 0, and the redirect URL is returned in msg.
            DataTable dt = new DataTable();
            Us_Login_Status _iResult = User_SSOKLogin(sUserID, ref dt);
            if (_iResult != Us_Login_Status.Login_OK)
            {
                _apiresult = UsKLoginErrorMsg(_iResult);
                return _apiresult;
            }

            DataRow dr = dt.Rows[0];

            TokenSSOUserInfo userInfo = KTokenConfigTools.KIOP_GetLoginInfo(dr,false);
            KTokenConfigTools.KIOP_SetLoginCookies(ref userInfo, 0);

            sGoURL = UsK_Auto_Check_GoURL(sGoURL);

            _apiresult.result = 0;
            _apiresult.msg = sGoURL;
            _apiresult.data = userInfo;
            return _apiresult;
        }

        private Us_Login_Status User_SSOKLogin(String sUserID, ref DataTable dt)
        {
            // Same steps as UserKLogin_Check without the password step. The lockout counter is
            // only read and never incremented here.
            Us_Login_Status _iResult = Us_Login_Status.Error;
            IKUsSafeTools UsK_Login_Safe = UsKSafeTools.GetInstance_Login();
            bool isPass = UsK_Login_Safe.UsSafe_GetCount(sUserID);
            if (isPass == false)
            {
                _iResult = Us_Login_Status.CacheLock;
                return _iResult;
            }

            // Matches only the userid column, not loginid or phone.
            int _idbIsOk = KUserLogin_DB_LoginID(UsK_Login_Used.userid, sUserID, ref dt);

            if (_idbIsOk == -1)
            {
                _iResult = Us_Login_Status.DBConnError;
                return _iResult;
            }

            if (dt.Rows.Count == 0)
            {
                _iResult = Us_Login_Status.IDERROR;
                return _iResult;
            }

            _iResult = Us_Login_Status.Login_OK;
            return _iResult;
        }



        /// <summary>
        /// 绑定账号登录
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult UserLogin_Bind(UserBindLoginPara entity)
        {
            // Checks run in this order: ssouserid is present, ssouserid is 3 to 160 characters,
            // bindssotype is present. Each failure returns -90 with its own message; for example,
            // a 2-character ssouserid fails the length check.
            if (string.IsNullOrEmpty(entity.ssouserid))
            {
                _apiresult.result = -90;
                _apiresult.msg = "请传递绑定的用户编号";
                _apiresult.msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Bind_SSOUserID;
                return _apiresult;
            }
            else if (entity.ssouserid.Length < 3 || entity.ssouserid.Length > 160)
            {
                _apiresult.result = -90;
                _apiresult.msg = "请控制绑定编号长度";
                _apiresult.msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Bind_SSOUserIDLength;
                return _apiresult;
            }
            else if (string.IsNullOrEmpty(entity.bindssotype))
            {
                _apiresult.result = -90;
                _apiresult.msg = "请传递绑定类型";
                _apiresult.msg = K_I18N_Basic.i18n.basic.UserInfo_Login_Bind_SSOType;
                return _apiresult;
            }

            DataTable dt = new DataTable();
            Us_Login_Status _iResult = UserKLogin_Check_Bind(entity, ref dt);
            if (_iResult != Us_Login_Status.Login_OK)
            {
                _apiresult = UsKLoginErrorMsg(_iResult);
                return _apiresult;
            }

            DataRow dr = dt.Rows[0];

            TokenSSOUserInfo userInfo = KTokenConfigTools.KIOP_GetLoginInfo(dr, false);

            // Cookies use UsLoginType.dx for bound logins.
            KTokenConfigTools.KIOP_SetLoginCookies(ref userInfo, UsLoginType.dx);

            // No URL is taken from the caller, so UsK_Auto_Check_GoURL always picks the configured
            // default here.
            var sGoURL = "";
            sGoURL = UsK_Auto_Check_GoURL(sGoURL);

            _apiresult.result = 0;
            _apiresult.msg = sGoURL;
            _apiresult.data = userInfo;
            return _apiresult;
        }

        private Us_Login_Status UserKLogin_Check_Bind(UserBindLoginPara entity, ref DataTable dt)
        {
            // The lockout counter is keyed on the external ssouserid, not on a local user ID. When
            // no bound enabled account is found, the result is SSOLoginError rather than IDERROR.
            var userid = entity.ssouserid;
            Us_Login_Status _iResult = Us_Login_Status.Error;
            IKUsSafeTools UsK_Login_Safe = UsKSafeTools.GetInstance_Login();
            bool isPass = UsK_Login_Safe.UsSafe_GetCount(userid);
            if (isPass == false)
            {
                _iResult = Us_Login_Status.CacheLock;
                return _iResult;
            }

            int _idbIsOk = KUserLogin_DB_LoginID_Bind(entity, ref dt);

            if (_idbIsOk == -1)
            {
                _iResult = Us_Login_Status.DBConnError;
                return _iResult;
            }

            if (dt.Rows.Count == 0)
            {
                _iResult = Us_Login_Status.SSOLoginError;
                return _iResult;
            }

            _iResult = Us_Login_Status.Login_OK;
            return _iResult;
        }


        /// <summary>
        /// 用户绑定登录检测
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private int KUserLogin_DB_LoginID_Bind(UserBindLoginPara entity, ref DataTable dt)
        {
            // Finds enabled view_login rows whose userid appears in tb_userinfobind with the same
            // ssouserid and BindSSOType and isdel '0'. Both values pass through
            // UsSQLSearchBadCharV2 before string.Format.
            var ssouserid = entity.ssouserid;
            ssouserid = ssouserid.UsSQLSearchBadCharV2();

            var bindssotype = entity.bindssotype.UsSQLSearchBadCharV2();

            int iResult = 0;
            sSQL = @"select * from view_login where isenable='1' 
                and userid in (select userid from tb_userinfobind where isdel='0' and ssouserid='{0}' and BindSSOType='{1}') ";
            sSQL = string.Format(sSQL, ssouserid, bindssotype);
            iResult = res.ExecuteSQL(sSQL, ref dt);
            // Returns the same codes as KUserLogin_DB_LoginID: -1 for a database failure, 0 when
            // rows were found, 1 when none were.
            if (iResult == -1)
            {
                return iResult;
            }

            if (dt.Rows.Count > 0)
            {
                iResult = 0;
            }
            else
            {
                iResult = 1;
            }
            return iResult;
        }
    }
}
