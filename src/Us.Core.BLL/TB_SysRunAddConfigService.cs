/*
 * Provides listing, lookup, add, update and delete for tb_sysrunaddconfig rows keyed by SACID. A
 * successful add or update also writes the SACID and value into RunAddConfigCache, so the
 * in-memory copy follows the database. Delete goes through the inherited delete and leaves that
 * cache as it is. List results have the sacvalue column removed before they are returned.
 */
using System.Data;
 
 
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Core.FrameWork.UsTools;
 
using Us.Standard.UsTools;

namespace Us.Core.BLL
{
    /// <summary>
    /// 系统运行附加配置服务 服务
    /// </summary>
    public class TB_SysRunAddConfigService : OBaseService, IBLLService<Us.Core.Entity.TB_SysRunAddConfig>
    {
        #region 其它CURD
        /// <summary>
        /// 列表
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="pPage"></param>
        /// <returns></returns>
        public APIResult GetList(TB_SysRunAddConfig entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            sSearch = "";

            // The inner select adds display names for sacgroup and isenable from the dictionary.
            // Wrapping it as newtable lets the appended filters and ordering use those computed
            // columns.
            sSQL = @" select * from (select * 

            ,(select codename from tb_systemdictionary c where c.codeid=t.sacgroup and codeof='sacgroup') as sacgroupname
            ,(select codename from tb_systemdictionary c where c.codeid=t.isenable and codeof='yesno') as isenablename

             from tb_sysrunaddconfig t) as newtable where isdel='0'";

            sSearch += UsSQLCharTools.UsSQLSearchJoin("SACName", entity.sSACName);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("SACGroup", entity.sSACGroup);
            // IsEnable is matched with Equal given explicitly; the other filters use the join
            // helper's default operator.
            sSearch += UsSQLCharTools.UsSQLSearchJoin("IsEnable", entity.sIsEnable, UsSQLCharOType.Equal);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("SACID", entity.sSACID);
            // Sort defaults are set before the ORDER BY text is built, and the finished SQL is
            // stored on pPage before paging runs.
            SkySortInit(ref pPage);
            sSearch += UsSearchOrderBy(pPage);
            sSQL += sSearch;
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);

            // The sacvalue column is removed only from a successful page, so list output never
            // carries configuration values.
            if (_apiresult.result == (int)ResultV2.Success)
            {
                DataTable dt = pPage.dt;
                //移除配置值列
                UsKDataTableTools.UsDTRemoveColumns(ref dt, "sacvalue");
                pPage.dt = dt;
            }
            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }
        /// <summary>
        /// 查询一个实体
        /// </summary>
        /// <param name="entity"></param>
        public APIResult GetEntityByEntity(TB_SysRunAddConfig entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        /// <summary>
        /// 查询一个实体
        /// </summary>
        /// <param name="entity"></param>
        public APIResult GetEntityByEntitySQL(TB_SysRunAddConfig entity)
        {
            sSQL = "select * from tb_sysrunaddconfig where 1=1";
            // Filters by an exact match on sacid.
            sSQL += UsSQLCharTools.UsSQLSearchJoin("sacid", entity.sSACID, UsSQLCharOType.Equal, UsSQLCharLType.And, null,true);
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity, sSQL));
        }
        /// <summary>
        /// 增加一个 
        /// </summary>
        /// <param name="entity"></param>
        public APIResult AddByEntity(TB_SysRunAddConfig entity)
        {
            // A SACID that already exists is rejected before the insert, using the inherited
            // "already exists" result.
            if (KeyIDIsHave(entity.sSACID))
            {
                return V3Basic_AddByEntityHave();   
            }
            APIResult _apiresult = V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
            // The cache is updated only when the add result is 0; a failed insert leaves it
            // unchanged.
            if (_apiresult.result == 0)
            {
                RunAddConfigCache.CacheUpdate(entity.sSACID, entity.sSACValue);
            }
            return _apiresult;
        }
        /// <summary>
        /// 更新一个 
        /// </summary>
        /// <param name="entity"></param>
        public APIResult UpdateByEntity(TB_SysRunAddConfig entity)
        {
            APIResult _apiresult = V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
            if (_apiresult.result == 0)
            {
                RunAddConfigCache.CacheUpdate(entity.sSACID, entity.sSACValue);
            }
            return _apiresult;
        }

        /// <summary>
        /// 主键传入的是查询实体，还是vo
        /// V3后：默认是vo；若要是实体，则客户端必须传入实体！强力限制！！
        /// </summary>
        /// <param name="sKeyID"></param>
        /// <returns></returns>
        public bool KeyIDIsHave(string sKeyID)
        {
            // The inherited check runs first, and if it finds a match no query is made. Otherwise
            // a count on sacid decides, and any scalar other than "0" counts as existing.
            if (BaseKeyIDIsHave(sKeyID))
            {
                return true;
            }

            sSQL = "select count(*) from tb_sysrunaddconfig where 1=1";
            sSQL += UsSQLCharTools.UsSQLSearchJoin("sacid", sKeyID,UsSQLCharOType.Equal, UsSQLCharLType.And, null, true);
            sSQL = res.ExecuteSQLScalar(sSQL);
            if (sSQL == "0")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 删除一个 
        /// </summary>
        /// <param name="entity"></param>
        public APIResult DeleteByEntity(TB_SysRunAddConfig entity)
        {
            // Deletes by the entity's type name and iID through the base class. RunAddConfigCache
            // is not touched here.
            return base.DeleteByEntity(entity.GetType().Name, entity.iID, true);
        }
        #endregion
    }
}
