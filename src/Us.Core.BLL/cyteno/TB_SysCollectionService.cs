/*
 * Manages tb_syscollection rows. It gives a paged list filtered by RoleID, UserID, CKey and CType,
 * and it gets, adds, updates and deletes rows through the res data object. It also supports
 * lookups and existence checks by CKey. State passes through the shared sSQL, sSearch and
 * _apiresult fields, and each call overwrites them.
 */
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Core.Entity;
using Us.Standard.UsTools;

namespace Us.Core.BLL.cyteno
{
    public class TB_SysCollectionService : OBaseService, IBLLService<TB_SysCollection>
    {
        /// <summary>
        /// 列表
        /// </summary>
        public APIResult GetList(TB_SysCollection entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            sSearch = "";
            // The isdel filter sits on the outer query over the derived table, and the filters and
            // ORDER BY are appended after it.
            sSQL = "select * from (select * from tb_syscollection T) as newtable where isdel='0'";
            sSearch += UsSQLCharTools.UsSQLSearchJoin("RoleID", entity.sRoleID, UsSQLCharOType.StartLike);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("UserID", entity.sUserID, UsSQLCharOType.StartLike);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("CKey", entity.sCKey, UsSQLCharOType.StartLike);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("CType", entity.sCType, UsSQLCharOType.StartLike);
            SkySortInit(ref pPage);
            sSearch += UsSearchOrderBy(pPage);
            sSQL += sSearch;
            pPage.sSQL = sSQL;
            // PaginationPage fills pPage and returns a result code, which the next line wraps with
            // the page.
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);
            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }

        /// <summary>
        /// 通过实体获取实体
        /// </summary>
        public APIResult GetEntityByEntity(TB_SysCollection entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        /// <summary>
        /// 通过实体获取实体 - 自定义SQL
        /// </summary>
        public APIResult GetEntityByEntitySQL(TB_SysCollection entity)
        {
            // Looks the row up by its escaped CKey rather than by id, with no isdel filter, so a
            // deleted row can match.
            sSQL = "select * from tb_syscollection where CKey='" + UsSqlEscape(entity.sCKey) + "'";
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity, sSQL));
        }
        /// <summary>
        /// 通过实体进行添加
        /// </summary>
        public APIResult AddByEntity(TB_SysCollection entity)
        {
            return V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
        }
        /// <summary>
        /// 更新-通过实体
        /// </summary>
        public APIResult UpdateByEntity(TB_SysCollection entity)
        {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }
        public bool KeyIDIsHave(string sKeyID)
        {
            // A null or empty key returns false without querying.
            if (string.IsNullOrEmpty(sKeyID))
            {
                return false;
            }

            // Counts every row with this CKey, deleted ones included; any scalar text other than
            // "0" means it exists.
            sSQL = "select count(*) from tb_syscollection where CKey='{0}'";
            sSQL = string.Format(sSQL, UsSqlEscape(sKeyID));

            sSQL = res.ExecuteSQLScalar(sSQL);
            if (sSQL == "0") { return false; }
            return true;
        }
        /// <summary>
        /// 通过实体删除
        /// </summary>
        public APIResult DeleteByEntity(TB_SysCollection entity)
        {
            // Delegates to the base overload with the type name "TB_SysCollection" and the row's
            // iID.
            return DeleteByEntity(entity.GetType().Name, entity.iID, "");
        }

        private static string UsSqlEscape(string sValue)
        {
            // Doubles single quotes for use inside a single-quoted SQL literal, and null becomes
            // an empty string.
            return (sValue ?? "").Replace("'", "''");
        }
    }
}
