using System;
using System.Linq;
using System.Web;

using Us.Core.FrameWork;
using Us.Core.Entity;
using Us.Core.FrameWork.UsOBasic;
using Us.Standard.UsTools;
using Us.Core.FrameWork.UsOBasic.K_I18N_Core;

namespace Us.Core.BLL.cyteno
{
    /// <summary>
    /// Service for tb_sysnews rows. It provides paged search, and it adds, updates and deletes rows
    /// through the shared base members.
    /// </summary>
    public class TB_SysNewsService : OBaseService, IBLLService<TB_SysNews>
    {
        public APIResult GetList(TB_SysNews entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            sSearch = "";
            // ncount counts the caller's undeleted tb_sysnewsflux rows for each news item.
            // concat('', t.id) turns the id into text so it compares with newsid as a string. The
            // {0} placeholder is filled below.
            sSQL = @"select * from (select * 
,(select  codename from tb_systemdictionary c where c.codeid=t.isenable and codeof='yesno') as isenablename
,(select count(*) from tb_sysnewsflux f where f.isdel='0' and f.userid='{0}' and f.newsid=concat('',t.id)) as ncount
  from tb_sysnews t) as newtable where isdel='0' ";

            // sCreateBy is escaped before it goes inside the quoted literal. A null value passes
            // through UsSQLQuote, and string.Format writes it as an empty string, giving
            // userid=''.
            sSQL = string.Format(sSQL, UsSQLQuote(entity.sCreateBy));
            sSearch += UsSQLCharTools.UsSQLSearchJoin("NName", entity.sNName, UsSQLCharOType.Like);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("NName1", entity.sNName1, UsSQLCharOType.Like);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("NInfo", entity.sNInfo, UsSQLCharOType.Like);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("IsEnable", entity.sIsEnable);
            sSearch += UsSQLCharTools.UsSQLSearchJoin_Date_MySQL("NDate", entity.sNDate);
            SkySortInit(ref pPage);
            sSearch += UsSearchOrderBy(pPage);
            sSQL += sSearch;
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);
            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }
        public APIResult GetEntityByEntity(TB_SysNews entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult GetEntityByEntitySQL(TB_SysNews entity) {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult AddByEntity(TB_SysNews entity) {
            int r=res.AddByEntity(entity);
                return V3Basic_AddByEntityAPIResult(r);
        }
        public APIResult UpdateByEntity(TB_SysNews entity) {
            int r=res.UpdateByEntity(entity);
            return V3Basic_UpdateByEntityAPIResult(r);
        }
        public bool KeyIDIsHave(string sKeyID) {
            if (string.IsNullOrEmpty(sKeyID)) {
                return false;
            }
            return false;
        }
        public APIResult DeleteByEntity(TB_SysNews entity) {
            return DeleteByEntity(entity.GetType().Name, entity.iID, "");
        }

        /// <summary>
        /// Doubles backslashes and single quotes for a single-quoted SQL literal, e.g. a'b\c
        /// becomes a''b\\c. Null is returned unchanged.
        /// </summary>
        private static string UsSQLQuote(string sValue) {
            if (sValue == null) {
                return sValue;
            }
            return sValue.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
