/*
 * Serves the tb_userinfo_token table: a filtered, paged list that also pulls each token owner's
 * username from tb_userinfo, single-record lookups, an insert that first checks whether the token
 * value already exists, update, delete, and explicit interface members that forward straight to
 * the base class. Every query is built in the inherited sSQL and sSearch fields and runs through
 * the inherited res object, and results go out through the inherited _apiresult. Calls on one
 * instance should therefore not overlap.
 */
using System;
using System.Linq;
using Us.Standard.UsTools;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Core.Entity;

namespace Us.Core.BLL.cyteno {
    public class TB_UserInfo_TokenService : OBaseService, IBLLService<TB_UserInfo_Token> {

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="pPage"></param>
        /// <returns></returns>
        public APIResult GetList(TB_UserInfo_Token entity, ref PaginationPage pPage) {
            _apiresult.result = 0;
            sSearch = "";

            // The username subquery reads only non-deleted users, so a token whose user is deleted
            // lists with a null username. The closing where 1=1 gives the And-joined filter
            // fragments below a clause to attach to.
            sSQL = @"select * from (select * ,
(select username from tb_userinfo c where c.isdel='0' and c.userid=t.userid) as username
 from tb_userinfo_token t where  isdel='0') as newtable where 1=1 ";
            sSearch += UsSQLCharTools.UsSQLSearchJoin("Token", entity.sTokenInfo, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("LoginID", entity.sLoginID, UsSQLCharOType.Like, UsSQLCharLType.And);
            // Filters on the looked-up UserName column, taking its pattern from entity.sUserID.
            sSearch += UsSQLCharTools.UsSQLSearchJoin("UserName", entity.sUserID, UsSQLCharOType.Like, UsSQLCharLType.And);

            pPage.sSearch = sSearch;
            // SkySortInit receives the page after sSearch has been stored in it, and pPage.sSearch
            // is read back afterwards, so whatever it leaves there is what reaches the SQL.
            SkySortInit(ref pPage);
            sSQL += pPage.sSearch;
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);
            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }
        /// <summary>
        /// 根据实体查找实体
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult GetEntityByEntity(TB_UserInfo_Token entity) {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult GetEntityByEntitySQL(TB_UserInfo_Token entity) {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        /// <summary>
        /// 新增对象
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult AddByEntity(TB_UserInfo_Token entity) {
            // If the token is already in the table, the method returns the "already exists" result
            // without inserting. An empty or null token skips the check and is inserted.
            if (KeyIDIsHave(entity.sToken)) {
                return V3Basic_AddByEntityHave();
            }
            return V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
        }
        /// <summary>
        /// 保存对象
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult UpdateByEntity(TB_UserInfo_Token entity) {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }

        public bool KeyIDIsHave(string sKeyID) {
            // A null or empty key counts as absent without touching the database.
            if(string.IsNullOrEmpty(sKeyID)) return false;
            sSQL = "select count(*) from tb_userinfo_token where 1=1 ";
            // There is no isdel condition here, so soft-deleted rows also count as existing
            // tokens.
            sSQL += UsSQLCharTools.UsSQLSearchJoin("Token", sKeyID, UsSQLCharOType.Equal, UsSQLCharLType.And, null, true, true);
            sSQL = res.ExecuteSQLScalar(sSQL);
            // The scalar comes back as a string, and only the exact text "0" means absent; any
            // other count reports the key as taken.
            if (sSQL == "0") {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult DeleteByEntity(TB_UserInfo_Token entity) {
            return DeleteByEntity(entity.GetType().Name, entity.iID, true, "");
        }

        #region  接口-IBLLService

        APIResult IBLLService<TB_UserInfo_Token>.UsOther(UsOtherKey Key) {
            return base.UsOther(Key);
        }
        IDbTools IBLLService<TB_UserInfo_Token>.UsGetDBTools() {
            return base.UsGetDBTools();
        }
        APIResult IBLLService<TB_UserInfo_Token>.GetList(UsOtherKey Key, object entity, ref PaginationPage pPage) {
            return base.GetList(Key, entity, ref pPage);
        }

        APIResult IBLLService<TB_UserInfo_Token>.V5_GetEntityByEntityObj(object entity) {
            return base.V5_GetEntityByEntityObj(entity);
        }

        APIResult IBLLService<TB_UserInfo_Token>.V5_UpdateByEntity(object entity, string sPrimaryKeyName) {
            return base.V5_UpdateByEntity(entity, sPrimaryKeyName);
        }

        #endregion
    }
}
