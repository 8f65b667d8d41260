/*
 * Issues and tracks login tokens, and keeps in-memory copies of user and role data. Each new token
 * is written to tb_userinfo_token and added to a static dictionary keyed by the token string.
 * CacheInit refills that dictionary with unexpired, non-deleted rows. Removals mark rows deleted
 * in the table before dropping the matching entries from memory. All access to the token
 * dictionary locks on the dictionary itself. UserInfoCacheTools and UsKPowerTools build a new
 * dictionary on reload and swap it in whole, so readers see either the old set or the new one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Us.Core.Entity;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.UsOBasic
{
    /// <summary>
    /// 登录用户信息
    /// </summary>
    public class TokenSSOUserInfo
    {
        public string userid { get; set; }
        public string loginid { get; set; }
        public string username { get; set; }
        public string roleid { get; set; }
        public string oid { get; set; }
        public string depid { get; set; }
        public string usertel { get; set; }
        public string token { get; set; }
    }

    /// <summary>
    /// Token管理(tb_userinfo_token)
    /// </summary>
    public static class KTokenConfigTools
    {
        /// <summary>
        /// A fixed-width format with the most significant part first, so ordinal string order
        /// matches time order. The expiry checks in SQL and in memory rely on this.
        /// </summary>
        private const string sTimeFormat = "yyyy-MM-dd HH:mm:ss";
        private static readonly Dictionary<string, TB_UserInfo_Token> dictToken = new Dictionary<string, TB_UserInfo_Token>();

        /// <summary>
        /// 有效Token载入缓存
        /// </summary>
        public static void CacheInit()
        {
            DataTable dt = new DataTable();
            string sSQL = "select * from tb_userinfo_token where isdel='0' and expiresdate>='" + DateTime.Now.ToString(sTimeFormat) + "'";
            // If the query fails, the existing cache is kept.
            if (new UsKDbTools().ExecuteSQL(sSQL, ref dt) != 0)
            {
                return;
            }
            lock (dictToken)
            {
                // The cache is cleared and refilled under one lock, so a lookup never sees a
                // half-built set.
                dictToken.Clear();
                foreach (DataRow dr in dt.Rows)
                {
                    TB_UserInfo_Token entity = (TB_UserInfo_Token)UsKDbTools.DataRowToEntity(dr, new TB_UserInfo_Token());
                    // A repeated token keeps the last row.
                    dictToken[entity.sToken] = entity;
                }
            }
        }

        /// <summary>
        /// 从view_login行取登录信息
        /// </summary>
        public static TokenSSOUserInfo KIOP_GetLoginInfo(DataRow dr, bool bToken)
        {
            // Copies view_login columns onto the properties of the same name through
            // DataRowToEntityV2.
            return (TokenSSOUserInfo)new UsKDbTools().DataRowToEntityV2(dr, new TokenSSOUserInfo());
        }

        /// <summary>
        /// 生成登录Token,保存并写入用户信息
        /// </summary>
        public static void KIOP_SetLoginCookies(ref TokenSSOUserInfo userInfo, UsLoginType loginType)
        {
            // Ordinary logins get a token valid for seven days, which is stored back on userInfo.
            userInfo.token = TokenAdd(userInfo, loginType, DateTime.Now.AddDays(7));
        }

        /// <summary>
        /// 生成长期Token
        /// </summary>
        public static string KIOP_Auto_GetMMUToken(string sLoginID)
        {
            DataTable dt = new DataTable();
            new UsKDbTools().ExecuteSQL("select * from view_login where loginid='" + sLoginID.Ext_SQLBadChar() + "'", ref dt);
            // When the login id is not in view_login, the token is still issued, with only loginid
            // set.
            TokenSSOUserInfo userInfo = dt.Rows.Count > 0 ? KIOP_GetLoginInfo(dt.Rows[0], false) : new TokenSSOUserInfo { loginid = sLoginID };
            // A 99-year expiry, and default(UsLoginType) is stored as login type 0.
            return TokenAdd(userInfo, default(UsLoginType), DateTime.Now.AddYears(99));
        }

        private static string TokenAdd(TokenSSOUserInfo userInfo, UsLoginType loginType, DateTime dExpires)
        {
            TB_UserInfo_Token entity = new TB_UserInfo_Token();
            // The token is a 32-character GUID string.
            entity.sToken = UsKGUIDTools.UsGetGUID(32);
            entity.sTokenInfo = UsJSONTools.SerializeObject(userInfo);
            entity.sUserID = userInfo.userid;
            entity.sLoginID = userInfo.loginid;
            // The login type is stored as its number in text, for example "0".
            entity.sLoginType = ((int)loginType).ToString();
            entity.sExpiresDate = dExpires.ToString(sTimeFormat);
            // The row is inserted before the token is cached and returned.
            new UsKDbTools().AddByEntity(entity);
            lock (dictToken)
            {
                dictToken[entity.sToken] = entity;
            }
            return entity.sToken;
        }

        /// <summary>
        /// 清除过期Token
        /// </summary>
        public static void Token_ExpiresClear()
        {
            string sNow = DateTime.Now.ToString(sTimeFormat);
            // The same cutoff string is used in SQL and in memory, so an entry that expires
            // exactly now is kept by both.
            TokenRemove("expiresdate<'" + sNow + "'", delegate (TB_UserInfo_Token t) { return string.CompareOrdinal(t.sExpiresDate, sNow) < 0; });
        }

        /// <summary>
        /// 移除用户的所有Token
        /// </summary>
        public static void Cache_User_Token_Remove(string sUserID)
        {
            // The SQL matches the escaped id, while memory matches the raw id.
            TokenRemove("userid='" + sUserID.Ext_SQLBadChar() + "'", delegate (TB_UserInfo_Token t) { return t.sUserID == sUserID; });
        }

        /// <summary>
        /// 表中逻辑删除,并移出缓存
        /// </summary>
        private static void TokenRemove(string sWhere, Predicate<TB_UserInfo_Token> match)
        {
            // Rows are soft-deleted by setting isdel to 1.
            new UsKDbTools().ExecuteSQL("update tb_userinfo_token set isdel='1',updatedate=now() where isdel='0' and " + sWhere);
            lock (dictToken)
            {
                // The keys are copied first, because removing from a Dictionary while enumerating
                // it throws.
                foreach (string sToken in new List<string>(dictToken.Keys))
                {
                    if (match(dictToken[sToken])) dictToken.Remove(sToken);
                }
            }
        }

        /// <summary>
        /// 缓存中的有效Token;无则null
        /// </summary>
        public static TB_UserInfo_Token Cache_Token_Get(string sToken)
        {
            TB_UserInfo_Token entity;
            lock (dictToken)
            {
                // Only the cache is read, so a token that is in the table but not loaded gives
                // null.
                dictToken.TryGetValue(sToken, out entity);
            }
            return entity;
        }
    }

    /// <summary>
    /// 用户信息缓存(view_login)
    /// </summary>
    public static class UserInfoCacheTools
    {
        /// <summary>
        /// CacheReload replaces this dictionary whole and never edits it in place.
        /// </summary>
        private static Dictionary<string, TokenSSOUserInfo> dictUser = new Dictionary<string, TokenSSOUserInfo>();

        /// <summary>
        /// 重新载入
        /// </summary>
        public static void CacheReload()
        {
            DataTable dt = new DataTable();
            new UsKDbTools().ExecuteSQL("select * from view_login where isdel='0'", ref dt);
            Dictionary<string, TokenSSOUserInfo> dict = new Dictionary<string, TokenSSOUserInfo>();
            foreach (DataRow dr in dt.Rows)
            {
                TokenSSOUserInfo userInfo = KTokenConfigTools.KIOP_GetLoginInfo(dr, false);
                // Keyed by userid, and a repeated id keeps the last row.
                dict[userInfo.userid] = userInfo;
            }
            // Swapping the reference publishes the new set in one step.
            dictUser = dict;
        }

        /// <summary>
        /// 取缓存用户;无则null
        /// </summary>
        public static TokenSSOUserInfo CacheGet(string sUserID)
        {
            TokenSSOUserInfo userInfo;
            dictUser.TryGetValue(sUserID, out userInfo);
            return userInfo;
        }
    }

    /// <summary>
    /// 角色权限缓存(tb_userrolemenu)
    /// </summary>
    public static class UsKPowerTools
    {
        private static Dictionary<string, List<TB_UserRoleMenu>> dictRole = new Dictionary<string, List<TB_UserRoleMenu>>();

        /// <summary>
        /// 重新载入
        /// </summary>
        public static void KPower_ReloadData()
        {
            DataTable dt = new DataTable();
            new UsKDbTools().ExecuteSQL("select * from tb_userrolemenu where isdel='0'", ref dt);
            Dictionary<string, List<TB_UserRoleMenu>> dict = new Dictionary<string, List<TB_UserRoleMenu>>();
            foreach (DataRow dr in dt.Rows)
            {
                TB_UserRoleMenu entity = (TB_UserRoleMenu)UsKDbTools.DataRowToEntity(dr, new TB_UserRoleMenu());
                // A null role id is grouped under the empty string.
                string sRoleID = entity.sRoleID ?? "";
                if (!dict.ContainsKey(sRoleID)) dict[sRoleID] = new List<TB_UserRoleMenu>();
                dict[sRoleID].Add(entity);
            }
            dictRole = dict;
        }

        /// <summary>
        /// 角色的菜单权限
        /// </summary>
        public static List<TB_UserRoleMenu> KPower_GetRoleMenu(string sRoleID)
        {
            List<TB_UserRoleMenu> lst;
            // An unknown role gets a new empty list, which is not stored.
            return dictRole.TryGetValue(sRoleID, out lst) ? lst : new List<TB_UserRoleMenu>();
        }
    }
}
