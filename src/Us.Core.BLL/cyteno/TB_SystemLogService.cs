/*
 * Builds and runs paged queries over the system log table and leaves the rest of the CRUD and
 * interface plumbing to BaseService. Both GetList overloads follow the same path. They reset the
 * shared sSearch buffer, append one filter fragment per search field and then the ORDER BY
 * fragment, and store the final SQL on pPage. They then pass it to res.PaginationPage and wrap the
 * outcome through V3Basic_GetListToAPIResult. sSQL, sSearch and _apiresult are inherited members
 * that each call overwrites, so one instance should not run two queries at once.
 */
using System.Linq;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Standard.UsTools;
namespace Us.Core.BLL.cyteno
{
    public class TB_SystemLogService : BaseService, IBLLService<Us.Core.Entity.TB_SystemLog>
    {
        /// <summary>
        /// Returns active log rows together with the user's name and role from view_login and a
        /// readable module name taken from the dictionary. Each non-key filter comes from a field
        /// of entity, and the organisation filter comes from pPage.
        /// </summary>
        public APIResult GetList(TB_SystemLog entity,ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            sSearch = "";
            
            // The left join keeps log rows whose userid has no match in view_login; their username
            // and roleid come back null. The subquery reads the module label from dictionary
            // entries whose codeof is 'lmodelv2'.
            sSQL = @"
select t.id,t.isdel,t.userid,t.createdate,t.logtitle,t.oid,t.logtype,t.logmodel
,u.username,u.roleid
,(select codename from tb_systemdictionary d2 where t.logmodel=d2.codeid and  d2.codeof='lmodelv2') as lmodelname
from tb_systemlog t 
left join view_login u
on t.userid= u.userid
 where t.isdel='0'    ";

            sSearch+=UsSQLCharTools.UsSQLSearchJoin("t.UserID",entity.sUserID,UsSQLCharOType.Equal,UsSQLCharLType.And);
            // The RoleID filter takes its value from sUpdateBy, and the UserName filter below
            // takes its value from sCreateBy, so callers must put those search values in these
            // entity fields.
            sSearch+=UsSQLCharTools.UsSQLSearchJoin("RoleID",entity.sUpdateBy,UsSQLCharOType.Equal,UsSQLCharLType.And);
            sSearch+=UsSQLCharTools.UsSQLSearchJoin("LogType",entity.sLogType,UsSQLCharOType.Equal,UsSQLCharLType.And);
            sSearch+=UsSQLCharTools.UsSQLSearchJoin("LogModel",entity.sLogModel,UsSQLCharOType.Equal,UsSQLCharLType.And);
            // UserName and LogTitle are matched with Like; the other fields use Equal.
            sSearch+=UsSQLCharTools.UsSQLSearchJoin("UserName",entity.sCreateBy,UsSQLCharOType.Like,UsSQLCharLType.And);
            sSearch+=UsSQLCharTools.UsSQLSearchJoin("LogTitle",entity.sLogTitle,UsSQLCharOType.Like,UsSQLCharLType.And);
            // The date filter is built by the MySQL-specific helper, with the Day_Year format and
            // '至' passed as arguments.
            sSearch += UsSQLCharTools.UsSQLSearchJoin_Date_MySQL("t.CreateDate", entity.dCreateDate, UsSQLDateFormat.Day_Year, "至", UsSQLCharLType.And, false, Us.Standard.UsTools.UsKDBType.UsMySQL);
            sSearch+=UsSQLCharTools.UsSQLSearchJoin("t.OID",pPage.sMVCOID,UsSQLCharOType.Equal,UsSQLCharLType.And);
            

            
            // The sort state on pPage is set up before UsSearchOrderBy reads it. The ORDER BY
            // fragment must be appended after every filter so the WHERE clauses come before it in
            // the SQL.
            SkySortInit(ref pPage);
            // The "t" argument is passed with the order-by call; the second overload calls it
            // without an alias.
            sSearch+=UsSearchOrderBy(pPage,"t");
            sSQL+=sSearch;
            pPage.sSQL = sSQL;
            // PaginationPage receives pPage by ref, and its return value becomes the result code
            // that V3Basic_GetListToAPIResult wraps next.
            _apiresult.result = res.PaginationPage(sSQL,ref pPage);

            _apiresult = V3Basic_GetListToAPIResult(_apiresult,ref pPage);
            return _apiresult;
        }

        public APIResult GetEntityByEntity(TB_SystemLog entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult GetEntityByEntitySQL(TB_SystemLog entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult AddByEntity(TB_SystemLog entity)
        {
            return V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
        }

        public APIResult UpdateByEntity(TB_SystemLog entity)
        {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }
        public APIResult DeleteByEntity(TB_SystemLog entity)
        {
            // Deletes through the base method, using the entity's type name as the table key, its
            // iID and an empty third argument.
            return DeleteByEntity(entity.GetType().Name,entity.iID,"");
        }

        /// <summary>
        /// These explicit interface members only forward to the BaseService methods of the same
        /// name.
        /// </summary>
        bool IBLLService<TB_SystemLog>.KeyIDIsHave(string sKeyID)
        {
            return KeyIDIsHave(sKeyID);
        }

        APIResult IBLLService<TB_SystemLog>.UsOther(UsOtherKey Key)
        {
            return UsOther(Key);
        }

        IDbTools IBLLService<TB_SystemLog>.UsGetDBTools()
        {
            return UsGetDBTools();
        }
        APIResult IBLLService<TB_SystemLog>.V5_GetEntityByEntityObj(object entity)
        {
            return V5_GetEntityByEntityObj(entity);
        }

        APIResult IBLLService<TB_SystemLog>.V5_UpdateByEntity(object entity, string sPrimaryKeyName)
        {
            return V5_UpdateByEntity(entity,sPrimaryKeyName);
        }

        /// <summary>
        /// Interface overload that casts objType straight to TB_SystemLog, so any other type throws
        /// InvalidCastException. Unlike the first overload, it does not set _apiresult.result to 0
        /// first.
        /// </summary>
        public APIResult GetList(UsOtherKey Key, object objType, ref PaginationPage pPage)
        {
            TB_SystemLog entity= (TB_SystemLog)objType;
            sSearch = "";

            // Selects from tb_systemlog alone, with no join to view_login and no dictionary
            // lookup.
            sSQL = @"select id,isdel,userid,createdate,logtitle,oid,logtype,logmodel from tb_systemlog t where isdel='0' ";

            sSearch+=UsSQLCharTools.UsSQLSearchJoin("t.UserID",entity.sUserID,UsSQLCharOType.Equal,UsSQLCharLType.And);
            sSearch+=UsSQLCharTools.UsSQLSearchJoin("RoleID",entity.sUpdateBy,UsSQLCharOType.Equal,UsSQLCharLType.And);
            sSearch+=UsSQLCharTools.UsSQLSearchJoin("LogType",entity.sLogType,UsSQLCharOType.Equal,UsSQLCharLType.And);
            sSearch+=UsSQLCharTools.UsSQLSearchJoin("LogModel",entity.sLogModel,UsSQLCharOType.Equal,UsSQLCharLType.And);
            sSearch+=UsSQLCharTools.UsSQLSearchJoin("UserName",entity.sCreateBy,UsSQLCharOType.Like,UsSQLCharLType.And);
            sSearch+=UsSQLCharTools.UsSQLSearchJoin("LogTitle",entity.sLogTitle,UsSQLCharOType.Like,UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin_Date_MySQL("t.CreateDate", entity.dCreateDate, UsSQLDateFormat.Day_Year, "至", UsSQLCharLType.And, false, Us.Standard.UsTools.UsKDBType.UsMySQL);
            sSearch+=UsSQLCharTools.UsSQLSearchJoin("t.OID",pPage.sMVCOID,UsSQLCharOType.Equal,UsSQLCharLType.And);
            
            SkySortInit(ref pPage);
            sSearch+=UsSearchOrderBy(pPage);
            sSQL+=sSearch;
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL,ref pPage);

            _apiresult = V3Basic_GetListToAPIResult(_apiresult,ref pPage);
            return _apiresult;
        }
    }
}
