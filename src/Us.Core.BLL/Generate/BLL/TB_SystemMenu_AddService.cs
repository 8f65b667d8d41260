/*
 * Serves list, single-row lookup, insert, update and delete requests for tb_systemmenu_add rows.
 * It does this by filling the sSQL, sSearch and _apiresult fields and passing the work to res.
 * GetList builds its query in a fixed order: base select, optional filters, then sorting, before
 * the result is paged. The entity methods pass the entity straight to res and wrap the outcome in
 * an APIResult, and the explicit interface members only forward to the base class.
 */
using Us.Core.BLL.Sys;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Standard.UsTools;
using Us.Standard.UsTools.Core;
using System.Linq;
namespace Us.Core.BLL.cyteno
{
    public class TB_SystemMenu_AddService : BaseService, IBLLService<TB_SystemMenu_Add>
    {

        #region "基本函数"



        public APIResult GetList(TB_SystemMenu_Add entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;

            // The correlated subquery adds a menuname column from view_kpower_menu, and LIMIT 1
            // keeps it to a single value when several view rows share a menuid. Only rows with
            // isdel='0' are listed.
            sSQL = @"select *
                ,(select menuname from view_kpower_menu c where c.menuid= t.MenuID LIMIT 1) menuname
                 from tb_systemmenu_add t
                where isdel='0' ";

            sSearch = "";
            //附加搜索条件
            sSearch += UsSQLCharTools.UsSQLSearchJoin("maname", entity.sMAName, UsSQLCharOType.Equal, UsSQLCharLType.And);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("maurl", entity.sMAURL, UsSQLCharOType.Equal, UsSQLCharLType.And);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("menuid", entity.sMenuID, UsSQLCharOType.Equal, UsSQLCharLType.And);

            // matype is the only filter built with the Like operator; maname, maurl and menuid use
            // Equal.
            sSearch += UsSQLCharTools.UsSQLSearchJoin("matype", entity.sMAType, UsSQLCharOType.Like, UsSQLCharLType.And);

            //分页排序
            SkySortInit(ref pPage);
            // The order-by text has to come after every filter, because the filters extend the
            // where clause and no condition may follow an order by.
            sSearch += UsSearchOrderBy(pPage);

            sSQL += sSearch;
            // The finished statement is stored on pPage before paging, so the page object carries
            // the exact SQL it was filled from.
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);

            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }



        public APIResult GetEntityByEntity(TB_SystemMenu_Add entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }

        /// <summary>
        /// Makes the same call as GetEntityByEntity; no SQL of its own is built here.
        /// </summary>
        public APIResult GetEntityByEntitySQL(TB_SystemMenu_Add entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult AddByEntity(TB_SystemMenu_Add entity)
        {
            return V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
        }
        public APIResult UpdateByEntity(TB_SystemMenu_Add entity)
        {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }
        public bool KeyIDIsHave(string sKeyID)
        {
            return false;
        }
        public APIResult DeleteByEntity(TB_SystemMenu_Add entity)
        {
            return DeleteByEntity(entity.GetType().Name, entity.iID, true);
        }



        /// <summary>
        /// UsOther 一个备用方法[MSD]
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        APIResult IBLLService<TB_SystemMenu_Add>.UsOther(UsOtherKey Key)
        {
            return base.UsOther(Key);
        }
        IDbTools IBLLService<TB_SystemMenu_Add>.UsGetDBTools()
        {
            return base.UsGetDBTools();
        }
        APIResult IBLLService<TB_SystemMenu_Add>.GetList(UsOtherKey Key, object entity, ref PaginationPage pPage)
        {
            return base.GetList(Key, entity, ref pPage);
        }
        APIResult IBLLService<TB_SystemMenu_Add>.V5_GetEntityByEntityObj(object entity)
        {
            return base.V5_GetEntityByEntityObj(entity);
        }
        APIResult IBLLService<TB_SystemMenu_Add>.V5_UpdateByEntity(object entity, string sPrimaryKeyName)
        {
            return base.V5_UpdateByEntity(entity, sPrimaryKeyName);
        }
        #endregion
    }
}
