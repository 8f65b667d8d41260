/*
 * Declares the database operations that the services call: SQL with optional named parameters,
 * scalar and paged queries, and mapping entities to and from rows. Callers in this document treat
 * 0 from ExecuteSQL as success and any other value as failure.
 */
using System.Collections.Generic;
using System.Data;

namespace Us.Core.FrameWork
{
    /// <summary>
    /// 数据库操作接口
    /// </summary>
    public interface IDbTools
    {
        int ExecuteSQL(string sSQL, Dictionary<string, object> dictPara = null);
        int ExecuteSQL(string sSQL, ref DataTable dt, Dictionary<string, object> dictPara = null);
        string ExecuteSQLScalar(string sSQL, Dictionary<string, object> dictPara = null);
        int PaginationPage(string sSQL, ref PaginationPage pPage);
        object GetEntityByEntity(object entity);
        object GetEntityByEntity(object entity, string sSQL);
        int AddByEntity(object entity);
        int UpdateByEntity(object entity, string sKeyName = "");
        int AddByEntityList(List<object> list);
        object DataRowToEntityV2(DataRow dr, object entity, bool bCase = true);
        UsDBType GetDBType();
    }
}
