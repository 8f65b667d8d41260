/*
 * Provides paged listing and basic CRUD for tb_sysnewsflux rows, handing storage to res and result
 * wrapping to the inherited V3Basic helpers. The list query adds each row's organisation name,
 * user name and news title from undeleted rows inside a subquery, so the outer WHERE and ORDER BY
 * can use those derived columns by name.
 */
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Standard.UsTools;

namespace Us.Core.BLL.cyteno
{
    public class TB_SysNewsFluxService : OBaseService, IBLLService<TB_SysNewsFlux>
    {
        public APIResult GetList(TB_SysNewsFlux entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            sSearch = "";
            // tb_sysnews.id is cast to char so it can be compared with newsid as text; a missing
            // match leaves that name NULL rather than dropping the row.
            sSQL = @"  select * from ( select *
  ,(select oname from tb_organization o where isdel='0' and o.oid=t.oid) as oname 
  ,(select username from tb_userinfo o where isdel='0' and o.userid=t.userid) as username 
    ,(select nname from tb_sysnews o where isdel='0' and cast(o.id as char)=t.newsid) as nname 
  from tb_sysnewsflux t where 1=1) as mm where 1=1  ";
            sSQL = string.Format(sSQL, pPage.sMVCUserID);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("NName", entity.sIsDel, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("ONAME", entity.iID, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("UserName", entity.sNewsID, UsSQLCharOType.Like, UsSQLCharLType.And);
            // The date filter is built with the MySQL-specific helper at day granularity, matching
            // the MySQL cast syntax used in the query.
            sSearch += UsSQLCharTools.UsSQLSearchJoin_Date_MySQL("CreateDate", entity.dCreateDate, UsSQLDateFormat.Day_Year);
            SkySortInit(ref pPage);
            sSearch += UsSearchOrderBy(pPage);
            sSQL += sSearch;
            pPage.sSQL = sSQL;
            // res.PaginationPage fills pPage with the requested page, and its status becomes the
            // result code.
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);
            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }

        public APIResult GetEntityByEntity(TB_SysNewsFlux entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }

        public APIResult GetEntityByEntitySQL(TB_SysNewsFlux entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }

        public APIResult AddByEntity(TB_SysNewsFlux entity)
        {
            return V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
        }

        public APIResult UpdateByEntity(TB_SysNewsFlux entity)
        {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }

        public APIResult DeleteByEntity(TB_SysNewsFlux entity)
        {
            // Delegates to the base delete using the entity's type name and its iID.
            return base.DeleteByEntity(entity.GetType().Name, entity.iID);
        }
    }
}
