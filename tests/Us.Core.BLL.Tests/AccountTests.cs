/*
 * Integration tests that drive UserInfoService and related services against the database through
 * UsKDbTools, checking tables, token storage and the SMS outbox file. Each test instance gets its
 * own prefix P and phone number T, so the rows it creates do not clash with other tests or with
 * seeded data such as the admin account 00000001. SMS codes are read back from the tab-separated
 * lines that AliyunSms.SendSms appends to the outbox.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Us.Core.BLL.cyteno;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Standard.UsTools;
using Xunit;

namespace Us.Core.BLL.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Ten characters: "t" plus nine hex digits of a fresh GUID, used as {0} in Sql and One and
        /// inside user, login and table ids.
        /// </summary>
        private readonly string P = "t" + Guid.NewGuid().ToString("N").Substring(0, 9);
        /// <summary>
        /// Next's upper bound is exclusive, so the suffix has exactly eight digits and T is an
        /// 11-digit number starting with 1 that passes the ^1[0-9]{10}$ check.
        /// </summary>
        private readonly string T = "139" + Random.Shared.Next(10000000, 100000000);
        private readonly IDbTools db = new UsKDbTools();

        /// <summary>
        /// xUnit builds a new instance for every test, so TestInit.Start runs before each one and P
        /// and T differ per test.
        /// </summary>
        public AccountTests() { TestInit.Start(); }

        /// <summary>
        /// Formats {0} as P and {1} as T, and expects ExecuteSQL to return 0.
        /// </summary>
        private void Sql(string s) { Assert.Equal(0, db.ExecuteSQL(string.Format(s, P, T))); }
        /// <summary>
        /// Same placeholders; the scalar comes back as a string, so counts are compared with "0",
        /// "1" or "2".
        /// </summary>
        private string One(string s) { return db.ExecuteSQLScalar(string.Format(s, P, T)); }
        private static UserInfoService S() { return new UserInfoService(); }
        private static UserInfoPara Tel(string sTel, string sCode = null) { return new UserInfoPara { UserTel = sTel, SMSCode = sCode }; }
        private static UserInfoPara Pwd(string sID, string sPwd, string sJm = null) { return new UserInfoPara { UserID = sID, UserPwd = sPwd, jmpwd = sJm }; }
        private static string Code(string sTel)
        {
            // Takes the last outbox line for this number, so a repeated send yields the newest
            // code; field 2 is the code, after number and sign name.
            return File.ReadAllLines(UsKMapPath.UsPath("/App_Data/sms_outbox.txt")).Last(l => l.StartsWith(sTel + "\t")).Split('\t')[2];
        }
        /// <summary>用户 u{0}/l{0}，密码 pass123，手机 T</summary>
        private void User(string sEnable = "1", string sBind = "1")
        {
            // Stores MD5Encrypt2018 of pass123 with an empty second argument, roleid 4, and
            // sEnable and sBind as isenable and usertelbind.
            Sql("insert into tb_userinfo(userid,loginid,username,userpwd,usertel,usertelbind,roleid,isenable) values('u{0}','l{0}','n{0}','"
                + UsKMD5Tools.MD5Encrypt2018("pass123", "") + "','{1}','" + sBind + "','4','" + sEnable + "')");
        }
        private static TokenSSOUserInfo Ok(APIResult r)
        {
            // r.msg becomes the failure message, so a refused login shows why.
            Assert.True(r.result == 0, r.msg);
            TokenSSOUserInfo u = (TokenSSOUserInfo)r.data;
            // Also proves the issued token was stored, not deleted, for the same user.
            Assert.Equal(u.userid, new UsKDbTools().ExecuteSQLScalar("select userid from tb_userinfo_token where isdel='0' and token='" + u.token + "'"));
            return u;
        }

        [Theory]
        [InlineData("admin", "admin888", null)]
        [InlineData("13800000000", "admin888", null)]
        [InlineData("admin", "7fef6171469e80d32c0559f88b377245", "1")]
        public void UserLogin_ByLoginIdOrTel_WithPasswordOrClientHash(string sID, string sPwd, string sJm)
        {
            // Rows cover login by loginid and by the admin's phone with the plain password, and by
            // loginid with jmpwd "1", where the password field carries a precomputed hash.
            APIResult r = S().UserLogin(Pwd(sID, sPwd, sJm));
            Assert.Equal("00000001", Ok(r).userid);
            // On success msg carries the redirect path, here the admin start page.
            Assert.Equal("/admin/index", r.msg);
        }

        [Theory]
        [InlineData("ab", "admin888", null, -90)]
        [InlineData("a234567890abcdefg", "admin888", null, -90)]
        [InlineData("admin", "ab", null, -91)]
        [InlineData("admin", "a234567890abcdefg", null, -91)]
        [InlineData("admin", "admin888", "1", -91)]
        public void UserLogin_ChecksLengths(string sID, string sPwd, string sJm, int iResult)
        {
            // By these rows a 2- or 17-character login id gives -90 and a password of those
            // lengths gives -91; with jmpwd "1" the 8-character plain password is refused with -91
            // too.
            Assert.Equal(iResult, S().UserLogin(Pwd(sID, sPwd, sJm)).result);
        }

        [Theory]
        [InlineData("unknown")]
        [InlineData("disabled")]
        [InlineData("wrongpwd")]
        public void UserLogin_RefusesUnknownDisabledOrWrongPassword(string sCase)
        {
            User(sCase == "disabled" ? "0" : "1");
            APIResult r = S().UserLogin(Pwd(sCase == "unknown" ? "x" + P : "l" + P, sCase == "wrongpwd" ? "pass124" : "pass123"));
            Assert.Equal(-1, r.result);
            // A disabled account gets the same user-id error as an unknown one; only a wrong
            // password gets its own message.
            Assert.Equal(sCase == "wrongpwd" ? K_I18N_Basic.i18n.basic.UserInfo_Login_Status_UserPwdError : K_I18N_Basic.i18n.basic.UserInfo_Login_Status_UserIDError, r.msg);
        }

        [Fact]
        public void UserLogin_LocksAccountAtConfiguredFailureCount()
        {
            User();
            // Four failures in a row still answer -1 without locking.
            for (int i = 0; i < 4; i++) Assert.Equal(-1, S().UserLogin(Pwd("l" + P, "bad" + i)).result);
            Ok(S().UserLogin(Pwd("l" + P, "pass123")));
            // This fifth failure locks the account although a successful login came between, so
            // success does not reset the count; the correct password is then refused with
            // CacheLock.
            S().UserLogin(Pwd("l" + P, "bad"));
            APIResult r = S().UserLogin(Pwd("l" + P, "pass123"));
            Assert.Equal(-1, r.result);
            Assert.Equal(K_I18N_Basic.i18n.basic.UserInfo_Login_Status_CacheLock, r.msg);
        }

        [Fact]
        public void UsLoginSMS_SendsCodeThenLogsIn()
        {
            User();
            APIResult r = S().UsLoginSMSGet(Tel(T));
            Assert.Equal(0, r.result);
            // The reply names the number the code went to.
            Assert.Contains(T, r.msg);
            Assert.Equal("u" + P, Ok(S().UsLoginSMS(Tel(T, Code(T)))).userid);
            // Logging in with the code marks its row used (isenable 0).
            Assert.Equal("0", One("select isenable from tb_syssmscheck where usertel='{1}'"));
        }

        [Fact]
        public void UsLoginFindPwd_ChangesPassword()
        {
            User();
            Assert.Equal(0, S().UsLoginFindPwdGet(Tel(T)).result);
            // The code is the one UsLoginFindPwdGet just wrote to the outbox; the new password
            // rides on the same parameter.
            UserInfoPara p = Tel(T, Code(T));
            p.UserPwd = "newpw99";
            Ok(S().UsLoginFindPwd(p));
            // Logging in with the new plain password proves the stored hash was replaced.
            Ok(S().UserLogin(Pwd("l" + P, "newpw99")));
        }

        [Fact]
        public void UsRegister_CreatesUserWithAutoIDAndLogsIn()
        {
            Assert.Equal(0, S().UsRegisterGet(Tel(T)).result);
            TokenSSOUserInfo u = Ok(S().UsRegister(new TB_UserInfoV2 { UserTel = T, SMSCode = Code(T), sUserPwd = "regpw1", sUserName = P }));
            // The generated loginid is userid left-padded with zeros to eight characters; userid
            // 42 would give 00000042.
            Assert.Equal(u.userid.PadLeft(8, '0'), u.loginid);
            Assert.Equal(UserType.UserRTMStudent, u.roleid);
            Assert.Equal(T, u.usertel);
            // Logging in with the generated loginid and chosen password returns the same user.
            Assert.Equal(u.userid, Ok(S().UserLogin(Pwd(u.loginid, "regpw1"))).userid);
        }

        [Fact]
        public void UsRegister_TelWithAQuote_IsCheckedAndRegistered()
        {
            string sTel = T + "'";
            // The code row is stored under the UsSQLBadChar form of the quoted number.
            SMSDBTools.UsK_SMS_Insert(sTel.UsSQLBadChar(), "123456");
            S().UsRegister(new TB_UserInfoV2 { UserTel = sTel, SMSCode = "123456", sUserPwd = "regpw1", sUserName = P });
            // In '{1}''' the doubled quote is one literal quote, so the user row holds T followed
            // by one quote, the number as given.
            Assert.Equal("1", One("select count(*) from tb_userinfo where usertel='{1}'''"));
            // Here '{1}''''' matches T followed by two quotes, so the code row keeps the escaped
            // number, and registering still found that row and marked it used.
            Assert.Equal("0", One("select isenable from tb_syssmscheck where usertel='{1}'''''"));
        }

        [Fact]
        public void UsTelSMSGet_StoresOneUnusedCodePerNumberPer5Minutes()
        {
            Assert.Equal(0, S().UsTelSMSGet(Tel(T)).result);
            // The first request stores one unused row whose code matches the newest outbox line.
            Assert.Equal("1", One("select isenable from tb_syssmscheck where usertel='{1}' and smscode='" + Code(T) + "'"));
            // A second request within five minutes is refused by the send throttle.
            Assert.Equal(-1, S().UsTelSMSGet(Tel(T)).result);
            // Backdating every row of T by six minutes moves it outside the five-minute window, so
            // the next request is allowed and a second row is added.
            Sql("update tb_syssmscheck set createdate=date_sub(now(),interval 6 minute) where usertel='{1}'");
            Assert.Equal(0, S().UsTelSMSGet(Tel(T)).result);
            Assert.Equal("2", One("select count(*) from tb_syssmscheck where usertel='{1}'"));
        }

        [Theory]
        [InlineData("UsTelSMSGet", "1390000000", -1)]
        [InlineData("UsTelSMSGet", "23900000000", -1)]
        [InlineData("UsTelSMSGet", "1390000000a", -1)]
        [InlineData("UsLoginSMSGet", "", -98)]
        [InlineData("UsLoginFindPwdGet", "", -98)]
        [InlineData("UsRegisterGet", "bound", -1)]
        public void SMSGet_SendsNothingToBadUnregisteredOrRegisteredNumbers(string sMethod, string sTel, int iResult)
        {
            // "bound" creates a user with T so UsRegisterGet sees the number as taken; "" means
            // the unregistered T, which the login and password-reset requests refuse with -98.
            if (sTel == "bound") User();
            sTel = sTel == "" || sTel == "bound" ? T : sTel;
            // Methods are found by name, so a renamed one makes GetMethod return null and the test
            // fail at Invoke.
            APIResult r = (APIResult)typeof(UserInfoService).GetMethod(sMethod).Invoke(S(), new object[] { Tel(sTel) });
            Assert.Equal(iResult, r.result);
            // No refusal may leave a code row for the number.
            Assert.Equal("0", db.ExecuteSQLScalar("select count(*) from tb_syssmscheck where usertel='" + sTel + "'"));
        }

        [Theory]
        [InlineData("wrong")]
        [InlineData("used")]
        [InlineData("expired")]
        [InlineData("disabled")]
        public void UsLoginSMS_RefusesWrongUsedExpiredCodeOrDisabledAccount(string sCase)
        {
            User(sCase == "disabled" ? "0" : "1");
            Assert.Equal(0, S().UsLoginSMSGet(Tel(T)).result);
            string sCode = Code(T);
            // Codes are numeric, so adding one gives a code different from the one sent.
            if (sCase == "wrong") sCode = (int.Parse(sCode) + 1).ToString();
            // "used" consumes the code with a successful login first.
            if (sCase == "used") Ok(S().UsLoginSMS(Tel(T, sCode)));
            // "expired" backdates the code six minutes, past the five-minute window.
            if (sCase == "expired") Sql("update tb_syssmscheck set createdate=date_sub(now(),interval 6 minute) where usertel='{1}'");
            APIResult r = S().UsLoginSMS(Tel(T, sCode));
            Assert.NotEqual(0, r.result);
            // Every refusal must also return no user data.
            Assert.Null(r.data);
        }

        [Fact]
        public void SMS_NotConfigured_FailsAndStoresNoCode()
        {
            // Clearing the shared configuration affects every sender in the process, so the
            // finally block reloads it through System_RunConfig even when an assert fails.
            SMSCacheTools.GetInstance().SetConfig(null);
            try
            {
                APIResult r = S().UsTelSMSGet(Tel(T));
                Assert.Equal(-1, r.result);
                Assert.False(string.IsNullOrEmpty(r.msg));
            }
            finally { KServerRun.System_RunConfig(); }
            // The failed send left no row, so the throttle lets the next request for the same
            // number through once the configuration is back.
            Assert.Equal("0", One("select count(*) from tb_syssmscheck where usertel='{1}'"));
            Assert.Equal(0, S().UsTelSMSGet(Tel(T)).result);
        }

        [Fact]
        public void UsUserLoginInfo_ReturnsTheUser()
        {
            // Looks the user up by userid; an unknown id still returns a TokenSSOUserInfo, only
            // with a null userid.
            TokenSSOUserInfo u = (TokenSSOUserInfo)S().UsUserLoginInfo(Pwd("00000001", null)).data;
            Assert.Equal("admin", u.loginid);
            Assert.Null(((TokenSSOUserInfo)S().UsUserLoginInfo(Pwd("x" + P, null)).data).userid);
        }

        [Theory]
        [InlineData("00000001", "", 0, "/admin/index")]
        [InlineData("00000001", "http%3a%2f%2fh.cn%2fa", 0, "http://h.cn/a")]
        [InlineData("unknown", "", -1, "")]
        public void KIOP_SSO_UserLogin_LogsInByUserIDAndResolvesGoURL(string sID, string sGoURL, int iResult, string sMsg)
        {
            // P matches no user id; an empty goURL falls back to /admin/index, and a
            // percent-encoded one comes back decoded in msg.
            APIResult r = S().KIOP_SSO_UserLogin(sID == "unknown" ? P : sID, sGoURL);
            Assert.Equal(iResult, r.result);
            Assert.Equal(iResult == 0 ? sMsg : K_I18N_Basic.i18n.basic.UserInfo_Login_Status_UserIDError, r.msg);
            if (iResult == 0) Assert.Equal(sID, Ok(r).userid);
        }

        [Theory]
        [InlineData("2", 0)]
        [InlineData("3", -1)]
        public void UserLogin_Bind_LogsInTheBoundUser(string sType, int iResult)
        {
            // The bind row ties P's SSO id to the admin with bindssotype 2, so asking with type 3
            // finds nothing and fails with SSOLoginError.
            Sql("insert into tb_userinfobind(userid,ssouserid,bindssotype,isenable) values('00000001','s{0}','2','1')");
            APIResult r = S().UserLogin_Bind(new UserBindLoginPara { ssouserid = "s" + P, bindssotype = sType });
            Assert.Equal(iResult, r.result);
            if (iResult == 0) Assert.Equal("00000001", Ok(r).userid);
            else Assert.Equal(K_I18N_Basic.i18n.basic.UserInfo_Login_Status_SSOLoginError, r.msg);
        }

        [Theory]
        [InlineData(null, "2", 0)]
        [InlineData("ab", "2", 1)]
        [InlineData("long", "2", 1)]
        [InlineData("abc", "", 2)]
        public void UserLogin_Bind_ChecksItsParameters(string sID, string sType, int iMsg)
        {
            // 161 'a' characters gets the same length message as two characters; iMsg picks the
            // expected text: 0 missing id, 1 length, 2 missing type, each with -90.
            sID = sID == "long" ? new string('a', 161) : sID;
            APIResult r = S().UserLogin_Bind(new UserBindLoginPara { ssouserid = sID, bindssotype = sType });
            Assert.Equal(-90, r.result);
            Assert.Equal(new[] { K_I18N_Basic.i18n.basic.UserInfo_Login_Bind_SSOUserID, K_I18N_Basic.i18n.basic.UserInfo_Login_Bind_SSOUserIDLength, K_I18N_Basic.i18n.basic.UserInfo_Login_Bind_SSOType }[iMsg], r.msg);
        }

        [Theory]
        [InlineData("admin", 0)]
        [InlineData("unbound", -98)]
        [InlineData("none", -98)]
        public void UsLoginCheckUserTelBind_NeedsABoundTelephone(string sCase, int iResult)
        {
            if (sCase == "unbound") User("1", "0");
            // The admin's number 13800000000 is bound and passes; a user with usertelbind 0, or no
            // user at all, gives -98.
            Assert.Equal(iResult, S().UsLoginCheckUserTelBind(sCase == "admin" ? "13800000000" : T).result);
        }

        [Fact]
        public void UserInfoBind_FaceSaveMovesUploadBindsAndReplaces_FaceGetReadsIt()
        {
            User();
            UserInfoBind_Data d = new UserInfoBind_Data { btype = 1, userid = "u" + P, loginid = "l" + P, isself = false };
            // Saves a face through UsOther key Two and returns the stored path; iKey 1 is used for
            // an uploaded file below and 2 for a path kept as given.
            Func<int, string, string> save = (iKey, sPic) =>
            {
                d.userface = sPic;
                APIResult r = new TB_UserInfoBindService().UsOther(new UsOtherKey { Key = UsEnumOtherKey.Two, iKey = iKey, oKey = d });
                Assert.Equal(0, r.result);
                return (string)r.data;
            };
            string[] arrPic = new string[2];
            for (int i = 0; i < 2; i++)
            {
                string sUp = UsKMapPath.UsPath("/upload/" + P + i + ".png");
                Directory.CreateDirectory(Path.GetDirectoryName(sUp));
                File.WriteAllText(sUp, P);
                // Each pass writes a file under /upload, then checks it was moved to /upload/face/
                // under the loginid with a dash and a .png ending, leaving no upload behind.
                arrPic[i] = save(1, "/upload/" + P + i + ".png");
                Assert.StartsWith("/upload/face/l" + P + "-", arrPic[i]);
                Assert.EndsWith(".png", arrPic[i]);
                Assert.False(File.Exists(sUp));
                Assert.True(File.Exists(UsKMapPath.UsPath(arrPic[i])));
            }
            // Saving the second face deleted the first moved file.
            Assert.False(File.Exists(UsKMapPath.UsPath(arrPic[0])));
            DataTable dt = (DataTable)new TB_UserInfoBindService().UsOther(new UsOtherKey { Key = UsEnumOtherKey.One, oKey = d }).data;
            // Key One reads back exactly one bind row, holding the newest picture.
            Assert.Equal(arrPic[1], ((DataRow)Assert.Single(dt.Rows))["ssouserpic"]);
            // With iKey 2 the path is stored unchanged and the earlier moved file is deleted;
            // group_concat giving a single value shows the user still has one bind row.
            Assert.Equal("/x.png", save(2, "/x.png"));
            Assert.False(File.Exists(UsKMapPath.UsPath(arrPic[1])));
            Assert.Equal("/x.png", One("select group_concat(ssouserpic) from tb_userinfobind where userid='u{0}'"));
        }

        [Theory]
        [InlineData(UsDBInterfaceKey.DICT, "yesno,mtarget", "\"yesno\":{\"0\":\"否\",\"1\":\"是\"}")]
        [InlineData(UsDBInterfaceKey.DICTNAME, "yesno", "\"是否\"")]
        [InlineData(UsDBInterfaceKey.DICTROLELIST, null, "\"1\":\"系统管理员\"")]
        [InlineData(UsDBInterfaceKey.DICTROLESSO, null, "\"{0}\":\"a{0}\"")]
        [InlineData(UsDBInterfaceKey.DICTDEPORG, null, "\"{0}\":\"g{0}\"")]
        [InlineData(UsDBInterfaceKey.LOGINNAMEREPEAT, "admin", "\"1\"")]
        public void UsGetSelect_ReadsDictionaries(UsDBInterfaceKey key, string sValue, string sExpected)
        {
            // One row each in the agent, organization and room-group tables, all keyed with P; by
            // the expected text DICTDEPORG returns the room-group name g{0}.
            Sql("insert into tb_ssoagent(agentid,agentname) values('{0}','a{0}');insert into tb_organization(oid,oname) values('{0}','o{0}');insert into tb_sysroomgroup(gid,gname,sort) values('{0}','g{0}','1')");
            object o = new UsDBInterface().UsGetSelect(new UsOtherKey { oKey = new UsDBInterfaceBody { key = key, value = sValue } }).data;
            // Only checks that the serialized data contains the fragment with {0} replaced by P;
            // LOGINNAMEREPEAT for admin, for example, yields "1".
            Assert.Contains(sExpected.Replace("{0}", P), UsJSONTools.SerializeObject(o));
        }

        [Fact]
        public void UsGetSelect_DeletesDictionaryGroupAndUpdatesPassword()
        {
            User();
            Sql("insert into tb_systemdictionarygroup(codeof,codeofname) values('{0}','{0}')");
            Func<UsDBInterfaceKey, object, object> run = (k, v) => new UsDBInterface().UsGetSelect(new UsOtherKey { oKey = new UsDBInterfaceBody { key = k, value = v } }).data;
            // DICTNAMEDEL takes the group's id and only sets isdel to 1, as the next line checks.
            Assert.Equal(0, run(UsDBInterfaceKey.DICTNAMEDEL, One("select id from tb_systemdictionarygroup where codeof='{0}'")));
            Assert.Equal("1", One("select isdel from tb_systemdictionarygroup where codeof='{0}'"));
            // UPDATEPASSWORD receives an already hashed password, and logging in with plain chg123
            // proves it was stored.
            Assert.Equal(0, run(UsDBInterfaceKey.UPDATEPASSWORD, new UsDBInterfaceValue { userid = "u" + P, userpwd = UsKMD5Tools.MD5Encrypt2018("chg123", "") }));
            Ok(S().UserLogin(Pwd("l" + P, "chg123")));
        }

        /// <summary>
        /// One case per UsSwitchType member, so a new member is tested automatically and needs a
        /// table of that name with id, updatedate and the state column.
        /// </summary>
        public static IEnumerable<object[]> Switches() { return Enum.GetValues(typeof(UsSwitchType)).Cast<object>().Select(x => new[] { x }); }

        private int Switch(object sType, string sID, string sState)
        {
            // Callers pass the enum cast to int, so sustype is the numeric text, such as "99" for
            // the unknown type.
            return new UsSwitchService().UsOther(new UsOtherKey { Key = UsEnumOtherKey.UsSwitchChange, oKey = new UsSwitchClass { sustype = sType.ToString(), iid = sID, snstate = sState } }).result;
        }

        [Theory]
        [MemberData(nameof(Switches))]
        public void UsSwitchChange_TogglesEachTable(UsSwitchType t)
        {
            // tb_empagent keeps its state in codestate; every other table uses isenable.
            string sCol = t == UsSwitchType.tb_empagent ? "codestate" : "isenable";
            string sID = One("insert into " + t + "(" + sCol + ") values('1');select last_insert_id()");
            Assert.Equal(0, Switch((int)t, sID, "0"));
            // Reads the state only if updatedate was set, so a switch that changes the value
            // without stamping the row gives null and fails.
            string sState = One("select " + sCol + " from " + t + " where id=" + sID + " and updatedate is not null");
            // Deleted before asserting so a failed check leaves no row behind.
            Sql("delete from " + t + " where id=" + sID);
            Assert.Equal("0", sState);
        }

        [Fact]
        public void UsSwitchChange_DisablingEmpLogin2RemovesTokens_UnknownTypeFails()
        {
            string sID = Random.Shared.Next(100000000, 1000000000).ToString();
            Sql("insert into tb_emplogin2(id,isenable) values(" + sID + ",'0')");
            TokenSSOUserInfo u = new TokenSSOUserInfo { userid = sID, loginid = P };
            // Issues a login token for the emplogin2 id; KIOP_SetLoginCookies fills u.token
            // through ref.
            KTokenConfigTools.KIOP_SetLoginCookies(ref u, UsLoginType.dx);
            Assert.Equal(0, Switch((int)UsSwitchType.tb_emplogin2, sID, "1"));
            // Enabling leaves the cached token in place.
            Assert.NotNull(KTokenConfigTools.Cache_Token_Get(u.token));
            Assert.Equal(0, Switch((int)UsSwitchType.tb_emplogin2, sID, "0"));
            // Disabling drops the token from the cache and soft-deletes its table row.
            Assert.Null(KTokenConfigTools.Cache_Token_Get(u.token));
            Assert.Equal("1", One("select isdel from tb_userinfo_token where token='" + u.token + "'"));
            // An int with no UsSwitchType member fails with -1.
            Assert.Equal(-1, Switch(99, sID, "0"));
        }
    }
}
