/*
 * Tests the KOnlineTools startup routines and the caches and config reads they set up, against the
 * database and files from TestInit.Start. Each instance has a random prefix P, which Sql and One
 * substitute for {0}, so inserted rows and lookups belong to one test. Tests that change shared
 * settings, config rows or files put them back in finally blocks or delete what they wrote.
 */
using System;
using System.Diagnostics;
using System.IO;
using Us.Core.BLL.cyteno;
using Us.Core.Entity;
using Us.Core.Ext.MQTT;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Standard.UsTools;
using Xunit;

namespace Us.Core.BLL.Tests
{
    public class StartupTests
    {
        /// <summary>
        /// "t" plus eight hex characters. Through {0} it prefixes the user, role, menu and token
        /// values.
        /// </summary>
        private readonly string P = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly IDbTools db = new UsKDbTools();

        public StartupTests() { TestInit.Start(); }

        /// <summary>
        /// Formats the SQL with P and expects ExecuteSQL to return 0.
        /// </summary>
        private void Sql(string s) { Assert.Equal(0, db.ExecuteSQL(string.Format(s, P))); }
        private string One(string s) { return db.ExecuteSQLScalar(string.Format(s, P)); }

        [Fact]
        public void KIOP_Init_RefusesWithoutSystemConfigFile()
        {
            // Relies on the system config file being absent in this setup. KIOP_Init must then
            // throw a plain Exception with this message.
            Assert.False(File.Exists(UsKMapPath.UsPath(UsKGSP_Tools.no_config)));
            Exception ex = Assert.Throws<Exception>(() => KOnlineTools.KIOP_Init());
            Assert.Equal("The system configuration file does not exist, please check", ex.Message);
        }

        [Fact]
        public void KIOP_Init_Server_ReadsLicenceAndReloadsUserAndPowerCaches()
        {
            string sLic = UsKMapPath.UsPath(KLicTools.lic_config);
            Directory.CreateDirectory(Path.GetDirectoryName(sLic));
            // The licence file holds only P. The cached sLicCache must keep it after the file is
            // deleted.
            File.WriteAllText(sLic, P);
            Sql("insert into tb_userinfo(userid,loginid,username,roleid,isenable) values('{0}u','{0}l','n','1','1')");
            Sql("insert into tb_userrolemenu(roleid,menuid,funcid) values('{0}r','{0}m','add')");

            // The rows are deleted right after init, so the cache assertions can pass only if init
            // reloaded the user and role-menu caches.
            KOnlineTools.KIOP_Init_Server();
            UsKFileTools.UsFileDeletePhysics(sLic);
            Sql("delete from tb_userinfo where userid='{0}u';delete from tb_userrolemenu where roleid='{0}r'");

            Assert.False(File.Exists(sLic));
            Assert.Equal(P, KLicTools.sLicCache);
            Assert.Equal("3.10.25.1203", UsKLicenseTools.AssemblyFileVersion);
            Assert.Equal(P + "l", UserInfoCacheTools.CacheGet(P + "u").loginid);
            Assert.Equal(P + "m", Assert.Single(UsKPowerTools.KPower_GetRoleMenu(P + "r")).sMenuID);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void KIOP_Init_Server_LoadsMailAndSmsToolsOnlyWhenFlagged(bool bOn)
        {
            UsAppSystemConfig c = UsKReadAppSettingTools.ReadSetting().SystemConfig;
            bool bMail = c.IsLoadEmailTools, bSms = c.IsLoadPhoneTools;
            // Both configs are cleared first, so a non-null EmailSet or a successful send can come
            // only from this init run.
            EmailCacheTools.GetInstance().SetConfig(null);
            SMSCacheTools.GetInstance().SetConfig(null);
            c.IsLoadEmailTools = c.IsLoadPhoneTools = bOn;
            try
            {
                KOnlineTools.KIOP_Init_Server();
                Assert.Equal(bOn, EmailCacheTools.GetInstance().EmailSet != null);
                // With SMS tools loaded, the send is expected to return 0; without them, -1.
                Assert.Equal(bOn ? 0 : -1, SMSCacheTools.UsK_SendMsg_Code("13800000000", UsSMSType.SMSSign, "1234").result);
            }
            finally
            {
                c.IsLoadEmailTools = bMail;
                c.IsLoadPhoneTools = bSms;
                // Restores the flags and runs init again so later tests find the usual tool setup.
                KOnlineTools.KIOP_Init_Server();
            }
        }

        [Fact]
        public void ConfigSetChangedThroughService_IsWhatTheNextReadReturns()
        {
            string sID = One("select id from tb_sysrunaddconfig where isdel='0' and sacid='K_Web_Config_Basic'");
            string sOld = One("select sacvalue from tb_sysrunaddconfig where id=" + sID);
            TB_SysRunAddConfigService s = new TB_SysRunAddConfigService();
            try
            {
                // Updates K_Web_Config_Basic through the service. The next config read must return
                // the new oname without any restart.
                TB_SysRunAddConfig e = new TB_SysRunAddConfig { iID = sID, sSACID = "K_Web_Config_Basic", sSACValue = "{\"oname\":\"" + P + "\"}" };
                Assert.Equal(0, s.UpdateByEntity(e).result);
                Assert.Equal(P, KBasicConfigTools.KIOP_K_Web_Config_Config().oname);
            }
            finally
            {
                s.UpdateByEntity(new TB_SysRunAddConfig { iID = sID, sSACID = "K_Web_Config_Basic", sSACValue = sOld });
            }
            // After the restore, oname reads as "总部", the value the test data holds.
            Assert.Equal("总部", KBasicConfigTools.KIOP_K_Web_Config_Config().oname);
        }

        [Fact]
        public void KIOP_Init_Token_MakesApiTokenOnceAndKeepsItOnNextStart()
        {
            Us_Core_Setup_Set set = KBasicConfigTools.Us_Core_Setup_Set_Config();
            // An empty api_token makes KIOP_Init_Token create one and save it in the
            // Us_Core_Setup_Set config row.
            set.api_token = "";
            KBasicConfigTools.Us_Core_Setup_Set_Config_Save(set);

            KOnlineTools.KIOP_Init_Token();
            string sToken = KBasicConfigTools.Us_Core_Setup_Set_Config().api_token;
            Assert.False(string.IsNullOrEmpty(sToken));
            Assert.Contains(sToken, One("select sacvalue from tb_sysrunaddconfig where isdel='0' and sacid='Us_Core_Setup_Set'"));
            // The token is stored as an admin login whose expiry sorts after "2100" as text.
            Assert.Equal("admin", One("select loginid from tb_userinfo_token where isdel='0' and expiresdate>'2100' and token='" + sToken + "'"));

            // After CacheUpdate(null, null), a second init must keep the saved token rather than
            // make a new one.
            RunAddConfigCache.CacheUpdate(null, null);
            KOnlineTools.KIOP_Init_Token();
            Assert.Equal(sToken, KBasicConfigTools.Us_Core_Setup_Set_Config().api_token);
        }

        [Fact]
        public void UserLogin_FillsLoginInfoAndSavesItsToken()
        {
            // A successful admin login returns the start path in msg. It saves the token both in
            // tb_userinfo_token and in the token cache.
            APIResult r = new UserInfoService().UserLogin(new UserInfoPara { UserID = "admin", UserPwd = "admin888" });
            Assert.Equal(0, r.result);
            Assert.Equal("/admin/index", r.msg);
            TokenSSOUserInfo u = Assert.IsType<TokenSSOUserInfo>(r.data);
            Assert.Equal("00000001|admin|1", u.userid + "|" + u.loginid + "|" + u.roleid);
            Assert.Equal("00000001", One("select userid from tb_userinfo_token where isdel='0' and token='" + u.token + "'"));
            Assert.NotNull(KTokenConfigTools.Cache_Token_Get(u.token));
        }

        [Fact]
        public void Tokens_ExpiredClearedLiveKept_UserTokensRemovedWhenLoginSwitchedOff()
        {
            // One expired and one live token for the same user. CacheInit loads only the live one.
            Sql("insert into tb_userinfo_token(token,userid,expiresdate) values('{0}old','{0}u','2000-01-01 00:00:00'),('{0}new','{0}u','2999-01-01 00:00:00')");
            KTokenConfigTools.CacheInit();
            Assert.Null(KTokenConfigTools.Cache_Token_Get(P + "old"));
            Assert.NotNull(KTokenConfigTools.Cache_Token_Get(P + "new"));

            KTokenConfigTools.Token_ExpiresClear();
            Assert.Equal("1", One("select isdel from tb_userinfo_token where token='{0}old'"));
            Assert.Equal("0", One("select isdel from tb_userinfo_token where token='{0}new'"));

            // Turning the tb_emplogin2 switch to state "0" for the user soft-deletes its remaining
            // token and removes it from the cache.
            UsSwitchClass sw = new UsSwitchClass { sustype = ((int)UsSwitchType.tb_emplogin2).ToString(), iid = P + "u", snstate = "0" };
            new UsSwitchService().UsSwitchChange(sw);
            Assert.Equal("1", One("select isdel from tb_userinfo_token where token='{0}new'"));
            Assert.Null(KTokenConfigTools.Cache_Token_Get(P + "new"));
        }

        [Fact]
        public void KIOP_Init_IMT_RecordsServerReplacingItsEarlierEntry()
        {
            KOnlineTools.KIOP_Init_IMT(new MQTTWebOnlinePara { sServerID = P, sServerIP = "10.0.0.1" });
            // A second call with the same server id leaves one entry, carrying the later IP.
            KOnlineTools.KIOP_Init_IMT(new MQTTWebOnlinePara { sServerID = P, sServerIP = "10.0.0.2" });
            Assert.Equal("10.0.0.2", Assert.Single(KServerOnlineTools.lstOnline.FindAll(x => x.sServerID == P)).sServerIP);
        }

        [Fact]
        public void KIOP_Init_KVCS_EndsFfmpegProcesses()
        {
            string sDir = Path.Combine(Path.GetTempPath(), P);
            Directory.CreateDirectory(sDir);
            // Copies /bin/sleep under the name ffmpeg and runs it for 60 seconds. KIOP_Init_KVCS
            // must end it within the 5-second wait. This needs a host with /bin/sleep.
            File.Copy("/bin/sleep", Path.Combine(sDir, "ffmpeg"));
            using (Process p = Process.Start(Path.Combine(sDir, "ffmpeg"), "60"))
            {
                KOnlineTools.KIOP_Init_KVCS();
                Assert.True(p.WaitForExit(5000));
            }
            Directory.Delete(sDir, true);
        }
    }
}
