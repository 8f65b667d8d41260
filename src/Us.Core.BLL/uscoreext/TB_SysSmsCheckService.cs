/*
 * Provides list, fetch, add, update and delete operations for SMS check records over the shared
 * res data access object. Each outcome is wrapped into an APIResult by base-class V3Basic helpers.
 * GetList builds a filtered, ordered select string and hands it to paging, while the other methods
 * pass the entity straight to res.
 */
using Us.Core.Entity;
using Us.Standard.UsTools;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;

namespace Us.Core.BLL.uscoreext
{
    public class TB_SysSmsCheckService : OBaseService, IBLLService<TB_SysSmsCheck>
    {
        public APIResult GetList(TB_SysSmsCheck entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;

            sSearch = "";

            // The inner select adds isenablename by looking up the dictionary row whose codeid
            // equals isenable under codeof 'yesno'. The outer wrapper lets isdel and the later
            // filters apply to that derived column set.
            sSQL = @"select * from (select * 
,(select codename from tb_systemdictionary c where c.codeid=t.isenable and codeof='yesno') as isenablename
 from tb_syssmscheck t) as newtable where isdel='0'";

            // Each call appends a Like condition for one filter field. SkySortInit then runs on
            // pPage before UsSearchOrderBy builds the ordering clause from it, so ordering comes
            // last.
            sSearch += UsSQLCharTools.UsSQLSearchJoin("UserID", entity.sUserID, UsSQLCharOType.Like);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("UserTel", entity.sUserTel, UsSQLCharOType.Like);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("SmsCode", entity.sSmsCode, UsSQLCharOType.Like);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("IsEnable", entity.sIsEnable, UsSQLCharOType.Like);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("SmsInfo", entity.sSmsInfo, UsSQLCharOType.Like);

            SkySortInit(ref pPage);
            sSearch += UsSearchOrderBy(pPage);

            sSQL += sSearch;
            pPage.sSQL = sSQL;

            // PaginationPage fills pPage by ref and its return becomes result.
            // V3Basic_GetListToAPIResult then builds the final result from both.
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);

            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);

            return _apiresult;
        }

        public APIResult GetEntityByEntity(TB_SysSmsCheck entity)
        {
            TB_SysSmsCheck _entity = (TB_SysSmsCheck)res.GetEntityByEntity(entity);

            return V3Basic_GetEntityToAPIResult(_entity);
        }

        /// <summary>
        /// Makes the same call as GetEntityByEntity; nothing here uses SQL text.
        /// </summary>
        public APIResult GetEntityByEntitySQL(TB_SysSmsCheck entity)
        {
            TB_SysSmsCheck _entity = (TB_SysSmsCheck)res.GetEntityByEntity(entity);

            return V3Basic_GetEntityToAPIResult(_entity);
        }

        public APIResult AddByEntity(TB_SysSmsCheck entity)
        {
            int iResult = res.AddByEntity(entity);

            return V3Basic_AddByEntityAPIResult(iResult);
        }

        public APIResult UpdateByEntity(TB_SysSmsCheck entity)
        {
            int _iresult = res.UpdateByEntity(entity);

            return V3Basic_UpdateByEntityAPIResult(_iresult);
        }

        public bool KeyIDIsHave(string sKeyID)
        {
            bool bResult = false;
            if (string.IsNullOrEmpty(sKeyID))
            {
                return bResult;
            }
            return bResult;
        }

        public APIResult DeleteByEntity(TB_SysSmsCheck entity)
        {
            // Deletes by the entity's runtime type name and its iID, with an empty third argument.
            return DeleteByEntity(entity.GetType().Name, entity.iID, "");
        }

    }

}
