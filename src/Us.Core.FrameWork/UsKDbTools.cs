using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MySqlConnector;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork
{
    /// <summary>
    /// MariaDB/MySQL 数据库操作
    /// </summary>
    public class UsKDbTools : IDbTools
    {
        /// <summary>
        /// 表的列缓存
        /// </summary>
        private static readonly ConcurrentDictionary<string, HashSet<string>> dictColumns = new ConcurrentDictionary<string, HashSet<string>>();

        private readonly string sConn;

        public UsKDbTools()
        {
            // The connection string is read once per instance. Every command opens its own
            // connection, so no transaction spans two calls.
            sConn = UsKReadAppSettingTools.ReadSetting().ConnectionString;
        }

        #region 执行
        /// <summary>
        /// 执行SQL（可多条语句，dictPara为@参数），0成功 -1失败
        /// </summary>
        public int ExecuteSQL(string sSQL, Dictionary<string, object> dictPara = null)
        {
            return Run(sSQL, dictPara, cmd => { cmd.ExecuteNonQuery(); return 0; }, -1);
        }

        /// <summary>
        /// 执行查询到DataTable，0成功 -1失败
        /// </summary>
        public int ExecuteSQL(string sSQL, ref DataTable dt, Dictionary<string, object> dictPara = null)
        {
            // dt is always replaced, even on failure, so callers get an empty table, never null
            // and never their old contents.
            DataTable dtNew = new DataTable();
            int iResult = Run(sSQL, dictPara, cmd => { new MySqlDataAdapter(cmd).Fill(dtNew); return 0; }, -1);
            dt = dtNew;
            return iResult;
        }

        /// <summary>
        /// 第一个单元格的文本，无行为空，错误为-1
        /// </summary>
        public string ExecuteSQLScalar(string sSQL, Dictionary<string, object> dictPara = null)
        {
            // A NULL or missing first cell gives "". A failure and a query whose first cell is -1
            // return the same text.
            return Run(sSQL, dictPara, cmd => ToText(cmd.ExecuteScalar()) ?? "", "-1");
        }

        /// <summary>
        /// 分页查询：总数到iRecordCount，当前页到dt
        /// </summary>
        public int PaginationPage(string sSQL, ref PaginationPage pPage)
        {
            // MySQL requires an alias for a derived table. The count uses the unpaged query.
            string sCount = ExecuteSQLScalar("select count(*) from (" + sSQL + ") as pagetable");
            if (sCount == "-1")
            {
                return -1;
            }
            pPage.iRecordCount = int.Parse(sCount);
            if (pPage.iPageSize > 0)
            {
                // Page 3 with size 20 appends " limit 40,20". sSQL must not already end in a limit
                // clause.
                sSQL += " limit " + (Math.Max(pPage.iPageIndex, 1) - 1) * pPage.iPageSize + "," + pPage.iPageSize;
            }
            DataTable dt = null;
            int iResult = ExecuteSQL(sSQL, ref dt);
            pPage.dt = dt;
            return iResult;
        }

        /// <summary>
        /// 执行命令，错误写日志并返回默认值
        /// </summary>
        private T Run<T>(string sSQL, Dictionary<string, object> dictPara, Func<MySqlCommand, T> func, T tError)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(sConn))
                {
                    conn.Open();
                    using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                    {
                        if (dictPara != null)
                        {
                            foreach (KeyValuePair<string, object> kv in dictPara)
                            {
                                // Keys must carry the @ prefix used in the SQL, as EntityValues
                                // builds them.
                                cmd.Parameters.AddWithValue(kv.Key, kv.Value);
                            }
                        }
                        return func(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions never propagate. They are logged with the SQL text, and the given
                // error value is returned.
                UsKLogTools.E(ex.Message + " SQL:" + sSQL);
                return tError;
            }
        }
        #endregion

        #region 实体
        /// <summary>
        /// 按ID查询实体，填充传入对象；无行返回null
        /// </summary>
        public object GetEntityByEntity(object entity)
        {
            string sID = GetValue(entity, "id");
            if (string.IsNullOrEmpty(sID))
            {
                return null;
            }
            return GetEntityByEntity(entity, "select * from " + TableName(entity) + " where id='" + sID.UsSQLSearchBadCharV2() + "'");
        }

        /// <summary>
        /// 按SQL查询实体，第一行填充传入对象；无行返回null
        /// </summary>
        public object GetEntityByEntity(object entity, string sSQL)
        {
            DataTable dt = null;
            // dt is never null here because ExecuteSQL always assigns it.
            if (ExecuteSQL(sSQL, ref dt) != 0 || dt.Rows.Count == 0)
            {
                return null;
            }
            return DataRowToEntity(dt.Rows[0], entity);
        }

        /// <summary>
        /// 行数据填充实体：列对应去掉一个字母前缀的属性（token -> sToken）
        /// </summary>
        public static object DataRowToEntity(DataRow dr, object entity)
        {
            // Property sToken maps to column token: the first character is dropped and the name is
            // lowercased. Two properties that differ only in that character collide, and one of
            // them is lost.
            Dictionary<string, PropertyInfo> dictProp = EntityProps(entity);
            foreach (DataColumn dc in dr.Table.Columns)
            {
                PropertyInfo pi;
                if (dictProp.TryGetValue(dc.ColumnName.ToLower(), out pi))
                {
                    // Only string properties are filled. DBNull becomes null, and dates use the
                    // fixed ToText format.
                    pi.SetValue(entity, ToText(dr[dc]));
                }
            }
            return entity;
        }

        /// <summary>
        /// 增加一个实体，0成功 -1失败
        /// </summary>
        public int AddByEntity(object entity)
        {
            // id is left out so the database assigns it. Null properties and properties without a
            // table column are also omitted.
            Dictionary<string, object> dictPara = EntityValues(entity, "id");
            string sCols = string.Join(",", dictPara.Keys.Select(k => k.Substring(1)));
            // This builds, for example, "insert into department(depid,depname)
            // values(@depid,@depname)".
            string sSQL = "insert into " + TableName(entity) + "(" + sCols + ") values(" + string.Join(",", dictPara.Keys) + ")";
            long lID = Run(sSQL, dictPara, cmd => { cmd.ExecuteNonQuery(); return cmd.LastInsertedId; }, -1L);
            if (lID < 0)
            {
                return -1;
            }
            PropertyInfo pi;
            if (EntityProps(entity).TryGetValue("id", out pi))
            {
                // The generated id is written back as text.
                pi.SetValue(entity, lID.ToString());
            }
            return 0;
        }

        /// <summary>
        /// 按主键（默认id）更新一个实体，0成功 -1失败
        /// </summary>
        public int UpdateByEntity(object entity, string sKeyName = "")
        {
            // The key is lowercased to match the EntityProps names.
            string sKey = string.IsNullOrEmpty(sKeyName) ? "id" : sKeyName.ToLower();
            string sKeyValue = GetValue(entity, sKey);
            if (string.IsNullOrEmpty(sKeyValue))
            {
                return -1;
            }
            Dictionary<string, object> dictPara = EntityValues(entity, sKey);
            // updatedate is always set by now(), and any value on the entity is ignored. The table
            // must have that column.
            dictPara.Remove("@updatedate");
            string sSet = string.Join(",", dictPara.Keys.Select(k => k.Substring(1) + "=" + k).Concat(new[] { "updatedate=now()" }));
            // @keyvalue is added after sSet is built, so it stays out of the SET list.
            dictPara["@keyvalue"] = sKeyValue;
            return Run("update " + TableName(entity) + " set " + sSet + " where " + sKey + "=@keyvalue", dictPara, cmd => { cmd.ExecuteNonQuery(); return 0; }, -1);
        }

        /// <summary>
        /// 批量增加实体，0成功 -1失败
        /// </summary>
        public int AddByEntityList(List<object> list)
        {
            int iResult = 0;
            // Each entity is inserted on its own with no transaction. A failure does not stop the
            // rest, and earlier inserts remain.
            foreach (object entity in list)
            {
                if (AddByEntity(entity) != 0)
                {
                    iResult = -1;
                }
            }
            return iResult;
        }

        /// <summary>
        /// 行数据按列名填充对象的成员
        /// </summary>
        public object DataRowToEntityV2(DataRow dr, object entity, bool bCase = true)
        {
            UsKReflectionTools.UsK_DataRowToEntity(dr, entity, bCase);
            return entity;
        }

        public UsDBType GetDBType()
        {
            return UsDBType.UsMySql;
        }
        #endregion

        #region 映射
        /// <summary>
        /// 实体类名即表名
        /// </summary>
        private static string TableName(object entity)
        {
            // Class Department maps to table department.
            return entity.GetType().Name.ToLower();
        }

        /// <summary>
        /// 表的列（缓存）
        /// </summary>
        private HashSet<string> TableColumns(string sTable)
        {
            // The factory may run more than once under contention. A failed read leaves an empty
            // set because ExecuteSQL always assigns dt.
            HashSet<string> hsCols = dictColumns.GetOrAdd(sTable, t =>
            {
                DataTable dt = null;
                ExecuteSQL("select column_name from information_schema.columns where table_schema=database() and table_name='" + t.UsSQLSearchBadCharV2() + "'", ref dt);
                return new HashSet<string>(dt.Rows.Cast<DataRow>().Select(dr => dr[0].ToString().ToLower()));
            });
            // The set stays cached for the process lifetime, so columns added later are not seen.
            if (hsCols.Count == 0)
            {
                //读取失败或表不存在时不缓存，下次重新读取
                HashSet<string> hsNone;
                dictColumns.TryRemove(sTable, out hsNone);
            }
            return hsCols;
        }

        /// <summary>
        /// 列名（去掉一个字母的前缀）到字符串属性
        /// </summary>
        private static Dictionary<string, PropertyInfo> EntityProps(object entity)
        {
            Dictionary<string, PropertyInfo> dictProp = new Dictionary<string, PropertyInfo>();
            foreach (PropertyInfo pi in entity.GetType().GetProperties())
            {
                // A name of length 1 would map to an empty column name.
                if (pi.PropertyType == typeof(string) && pi.CanWrite && pi.Name.Length > 1)
                {
                    dictProp[pi.Name.Substring(1).ToLower()] = pi;
                }
            }
            return dictProp;
        }

        /// <summary>
        /// 要写入的列值（表中存在且不为null），参数名为@列名
        /// </summary>
        private Dictionary<string, object> EntityValues(object entity, string sSkip)
        {
            HashSet<string> hsCols = TableColumns(TableName(entity));
            Dictionary<string, object> dictPara = new Dictionary<string, object>();
            foreach (KeyValuePair<string, PropertyInfo> kv in EntityProps(entity))
            {
                object oValue = kv.Value.GetValue(entity);
                // Both names are lowercase. Empty strings are still written; only null is skipped.
                if (oValue != null && kv.Key != sSkip && hsCols.Contains(kv.Key))
                {
                    dictPara["@" + kv.Key] = oValue;
                }
            }
            return dictPara;
        }

        private static string GetValue(object entity, string sColumn)
        {
            PropertyInfo pi;
            return EntityProps(entity).TryGetValue(sColumn, out pi) ? (string)pi.GetValue(entity) : null;
        }

        /// <summary>
        /// 数据库值转文本
        /// </summary>
        public static string ToText(object oValue)
        {
            if (oValue == null || oValue == DBNull.Value)
            {
                return null;
            }
            if (oValue is DateTime)
            {
                // Dates are written without milliseconds.
                return ((DateTime)oValue).ToString("yyyy-MM-dd HH:mm:ss");
            }
            // The invariant culture keeps '.' as the decimal separator, so 1.5 becomes "1.5".
            return Convert.ToString(oValue, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
