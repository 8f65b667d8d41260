/*
 * Serves system button records: a paged, filtered list, a fetch of one record, an add that first
 * checks for a duplicate FCode, an update, and a delete. Every query is built as SQL text in the
 * shared sSQL and sSearch fields and run through res. The V3Basic_ helpers wrap each raw result
 * into an APIResult.
 */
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
    public class TB_SystemButtonService : BaseService, IBLLService<TB_SystemButton>
    {
        public APIResult GetList(TB_SystemButton entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            sSearch = "";
            // The inner select adds isenablename, the yes/no dictionary name for the isenable
            // code. The outer select then lets the appended filters and ORDER BY refer to that
            // computed column by name. Only rows with isdel='0' are listed.
            sSQL = @" select * from (select *
,(select codename from tb_systemdictionary c where c.codeid=t.isenable and codeof='yesno')  as isenablename
  from tb_systembutton t) as newtable where isdel='0'";

            sSearch += UsSQLCharTools.UsSQLSearchJoin("FuncID", entity.sFuncID, UsSQLCharOType.Like);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("FuncName", entity.sFuncName, UsSQLCharOType.Like);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("FCode", entity.sFCode, UsSQLCharOType.Like);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("FImages", entity.sFImages, UsSQLCharOType.Like);
            // IsEnable is matched without the Like option that the text fields above use.
            sSearch += UsSQLCharTools.UsSQLSearchJoin("IsEnable", entity.sIsEnable);
            // The sort must be initialised before UsSearchOrderBy reads pPage, and the ORDER BY is
            // appended after every filter.
            SkySortInit(ref pPage);
            sSearch += UsSearchOrderBy(pPage);
            sSQL += sSearch;
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);
            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }
        public APIResult GetEntityByEntity(TB_SystemButton entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult GetEntityByEntitySQL(TB_SystemButton entity) {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult AddByEntity(TB_SystemButton entity) {
            // A duplicate is judged on FCode among rows that are not soft-deleted, so a deleted
            // row with the same FCode does not block the insert.
            if (KeyIDIsHave(entity.sFCode)) {
                return V3Basic_AddByEntityHave();
            } else {
                int r=res.AddByEntity(entity);
                return V3Basic_AddByEntityAPIResult(r);
            }
        }
        public APIResult UpdateByEntity(TB_SystemButton entity) {
            int r=res.UpdateByEntity(entity);
            return V3Basic_UpdateByEntityAPIResult(r);
        }
        public bool KeyIDIsHave(string sKeyID) {
            // The count is read back as text and compared with "0", so any other scalar means the
            // key is taken.
            sSQL = "select count(*) from tb_systembutton where isdel='0' and FCode='{0}'";
            sSQL = string.Format(sSQL, UsSQLQuote(sKeyID));
            sSQL = res.ExecuteSQLScalar(sSQL);
            if (sSQL == "0") {
                return false;
            } else {
                return true;
            }
        }
        public APIResult DeleteByEntity(TB_SystemButton entity) {
            return DeleteByEntity(entity.GetType().Name, entity.iID, "");
        }

        /// <summary>
        /// Backslashes are doubled and single quotes doubled before the value is placed between
        /// quotes, so O'K\ becomes O''K\\. A null value is returned unchanged.
        /// </summary>
        private static string UsSQLQuote(string sValue) {
            if (sValue == null) {
                return sValue;
            }
            return sValue.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
