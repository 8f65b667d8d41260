/*
 * Handles tb_systemtools rows: two list queries, an existence check on ToolsID, and inserts that
 * get an automatic ID when none is supplied. Both list methods select from a derived table that
 * adds IsEnableName and mtargetName from tb_systemdictionary and filter on isdel='0'. Each list
 * call resets the shared sSearch field before appending to it. The entity-typed GetList matches
 * with UsSQLSearchJoin Equal conditions. The UsOtherKey overload builds contains-style LIKE
 * clauses escaped through UsSQLSafe, and it only lists enabled tools.
 */
using Us.Core.BLL.Sys;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Standard.UsTools;
using Us.Standard.UsTools.Core;
using System;
using System.Linq;
namespace Us.Core.BLL.cyteno
{
    public class TB_SystemToolsService : BaseService, IBLLService<TB_SystemTools>
    {


        #region "基本函数"



        public APIResult GetList(TB_SystemTools entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            sSearch = "";
            // Wrapping the select in newtable lets the later where and order by clauses refer to
            // the computed IsEnableName and mtargetName columns as well as the table's own.
            sSQL = @"select * from (select * 
,(select codeName from tb_systemdictionary C Where C.CodeID=T.IsEnable and CodeOf='YesNo') as IsEnableName
,(select codeName from tb_systemdictionary C Where C.CodeID=T.mtarget and CodeOf='MTarget') as mtargetName
 from tb_systemtools T) as newtable where isdel='0' ";
            sSearch += UsSQLCharTools.UsSQLSearchJoin("TName", entity.sTName, UsSQLCharOType.Equal, UsSQLCharLType.And);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("ToolsID", entity.sToolsID, UsSQLCharOType.Equal, UsSQLCharLType.And);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("MTarget", entity.sMTarget, UsSQLCharOType.Equal, UsSQLCharLType.And);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("RoleID", entity.sRoleID, UsSQLCharOType.Equal, UsSQLCharLType.And);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("IsEnable", entity.sIsEnable, UsSQLCharOType.Equal, UsSQLCharLType.And);

            //分页排序
            SkySortInit(ref pPage);
            sSearch += UsSearchOrderBy(pPage);

            sSQL += sSearch;
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);

            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }

        public APIResult GetEntityByEntity(TB_SystemTools entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }

        public APIResult GetEntityByEntitySQL(TB_SystemTools entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult AddByEntity(TB_SystemTools entity)
        {
            // An existing ToolsID stops the insert before anything is written. An empty ToolsID is
            // also checked, as ToolsID=''. Only when no such row exists is a new ID taken from
            // KAutoIDTools under the key TB_SystemToolsID.
            if (KeyIDIsHave(entity.sToolsID))
            {
                return V3Basic_AddByEntityHave();
            }
            else
            {
                if (string.IsNullOrEmpty(entity.sToolsID))
                {
                    entity.sToolsID = KAutoIDTools.UsGetAutoID("TB_SystemToolsID");
                }
                return V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
            }
        }
        public APIResult UpdateByEntity(TB_SystemTools entity)
        {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }
        public bool KeyIDIsHave(string sKeyID)
        {
            // The key is escaped with UsSQLSafe before it is placed inside the quotes, and sSQL is
            // then reused to hold the scalar result.
            sSQL = "select count(*) from tb_systemtools where ToolsID='{0}'";
            sSQL = string.Format(sSQL, UsSQLSafe(sKeyID));
            sSQL = res.ExecuteSQLScalar(sSQL);
            // Only the exact text "0" means absent; any other result, such as "2" for duplicate
            // rows, counts as present.
            if (sSQL == "0")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        public APIResult DeleteByEntity(TB_SystemTools entity)
        {
            return DeleteByEntity(entity.GetType().Name, entity.iID);
        }
        /// <summary>
        /// This method is public and has the interface's signature, so it also serves as the
        /// IBLLService GetList(UsOtherKey, object, ref PaginationPage) member, which is why Basic
        /// Impl has no forwarder for it. obj must be a TB_SystemTools, or the cast throws.
        /// </summary>
        public APIResult GetList(UsOtherKey Key, object obj, ref PaginationPage pPage)
        {

            TB_SystemTools entity = (TB_SystemTools)obj;

            _apiresult.result = 0;
            sSearch = "";
            sSQL = @"select * from (select * 
,(select codeName from tb_systemdictionary C Where C.CodeID=T.IsEnable and CodeOf='YesNo') as IsEnableName
,(select codeName from tb_systemdictionary C Where C.CodeID=T.mtarget and CodeOf='MTarget') as mtargetName
 from tb_systemtools T) as newtable where isdel='0' ";

            if (!string.IsNullOrEmpty(entity.sTName))
            {
                // This is a contains match: sTName "ab" appends " and TName like '%ab%'", so "cab"
                // and "abc" both match.
                sSearch = sSearch + " and TName like '%" + UsSQLSafe(entity.sTName) + "%'";
            }
            if (!string.IsNullOrEmpty(entity.sToolsID))
            {
                sSearch = sSearch + " and ToolsID like '%" + UsSQLSafe(entity.sToolsID) + "%'";
            }

            if (!string.IsNullOrEmpty(entity.sMTarget))
            {
                sSearch = sSearch + " and MTarget like '%" + UsSQLSafe(entity.sMTarget) + "%'";
            }
            // This condition is added unconditionally, so this overload returns only rows with
            // IsEnable='1', whatever the entity holds.
            sSearch = sSearch + " and IsEnable ='1'";

            if (!string.IsNullOrEmpty(entity.sRoleID))
            {
                sSearch = sSearch + " and RoleID like '%" + UsSQLSafe(entity.sRoleID) + "%'";
            }


            //分页排序
            SkySortInit(ref pPage);
            // SkySortInit still runs on pPage, but the order here is fixed to showid ascending
            // instead of coming from UsSearchOrderBy.
            sSearch += " order by showid asc";

            sSQL = sSQL + sSearch;
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);



            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }

        /// <summary>
        /// SQL 字符串值转义
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private static string UsSQLSafe(string sValue)
        {
            // Null or empty input is returned unchanged, so a null key is formatted into the SQL
            // as an empty string.
            if (string.IsNullOrEmpty(sValue))
            {
                return sValue;
            }
            // Doubles each backslash and then each single quote, so a\b'c becomes a\\b''c before
            // it is placed between quotes.
            return sValue.Replace("\\", "\\\\").Replace("'", "''");
        }

        #endregion

        #region "Basic Impl"

        /// <summary>
        /// UsOther 一个备用方法[MSD]
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        APIResult IBLLService<TB_SystemTools>.UsOther(UsOtherKey Key)
        {
            return base.UsOther(Key);
        }
        IDbTools IBLLService<TB_SystemTools>.UsGetDBTools()
        {
            return base.UsGetDBTools();
        }
        APIResult IBLLService<TB_SystemTools>.V5_GetEntityByEntityObj(object entity)
        {
            return base.V5_GetEntityByEntityObj(entity);
        }
        APIResult IBLLService<TB_SystemTools>.V5_UpdateByEntity(object entity, string sPrimaryKeyName)
        {
            return base.V5_UpdateByEntity(entity, sPrimaryKeyName);
        }
        #endregion
    }
}
