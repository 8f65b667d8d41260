/*
 * Helpers for DataTable results: a chainable string list, removal of comma-listed columns, filling
 * an object from a row by column name, and grouping rows into nested dictionaries. Column lists go
 * through the comma splitter in UsKExten, so empty items are dropped before use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using Us.Core.FrameWork;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 字符串列表构造
    /// </summary>
    public class UsKListTools
    {
        private readonly List<string> lst = new List<string>();

        public UsKListTools AddString(string s)
        {
            lst.Add(s);
            // Returning this lets AddString calls be chained; ToList hands back this same list
            // object, so later AddString calls still change it.
            return this;
        }

        public List<string> ToList()
        {
            return lst;
        }
    }

    /// <summary>
    /// 分页结果的列移除
    /// </summary>
    public static class UsDataTableTools
    {
        public static void UsDataTableRemoveColumns(ref PaginationPage pPage, string sColumns)
        {
            // Columns are removed from the DataTable object that pPage.dt refers to; the ref only
            // applies to the local variable.
            DataTable dt = pPage.dt;
            UsKDataTableTools.UsDTRemoveColumns(ref dt, sColumns);
        }
    }

    /// <summary>
    /// DataTable工具
    /// </summary>
    public static class UsKDataTableTools
    {
        /// <summary>
        /// 移除逗号分隔的列（存在时）
        /// </summary>
        public static void UsDTRemoveColumns(ref DataTable dt, string sColumns)
        {
            // A null table is left alone; a null sColumns yields no names because the splitter
            // treats null as empty.
            if (dt == null)
            {
                return;
            }
            foreach (string sCol in sColumns.UsSplit())
            {
                // Names not in the table are skipped silently; DataColumnCollection.Contains
                // matches names without regard to case.
                if (dt.Columns.Contains(sCol))
                {
                    dt.Columns.Remove(sCol);
                }
            }
        }
    }

    /// <summary>
    /// 反射工具
    /// </summary>
    public static class UsKReflectionTools
    {
        /// <summary>
        /// 行数据按列名（不区分大小写）填充对象的属性和字段，不能转换的跳过
        /// </summary>
        public static void UsK_DataRowToEntity(DataRow dr, object entity, bool bCase)
        {
            Type t = entity.GetType();
            // IgnoreCase makes "USERNAME" fill a member named UserName.
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            foreach (DataColumn dc in dr.Table.Columns)
            {
                PropertyInfo pi = t.GetProperty(dc.ColumnName, flags);
                // Fields are tried only when no property matches, so a read-only property hides a
                // field of the same name and that column is skipped.
                FieldInfo fi = pi == null ? t.GetField(dc.ColumnName, flags) : null;
                Type tMember = pi != null && pi.CanWrite ? pi.PropertyType : fi?.FieldType;
                object oValue;
                // Each value is turned into text before conversion. A column with no writable
                // member, or one whose text will not convert, leaves the member unchanged.
                if (tMember == null || !TryConvert(UsKDbTools.ToText(dr[dc]), tMember, out oValue))
                {
                    continue;
                }
                if (pi != null)
                {
                    pi.SetValue(entity, oValue);
                }
                else
                {
                    fi.SetValue(entity, oValue);
                }
            }
        }

        /// <summary>
        /// 文本转成员类型：bool为1/true
        /// </summary>
        private static bool TryConvert(string sValue, Type t, out object oValue)
        {
            // String members take the text as is.
            oValue = sValue;
            if (t == typeof(string))
            {
                return true;
            }
            if (t == typeof(bool))
            {
                // Only "1" or "true" in any case gives true; every other text gives false, so bool
                // members never fail.
                oValue = sValue == "1" || string.Equals(sValue, "true", StringComparison.OrdinalIgnoreCase);
                return true;
            }
            try
            {
                // The invariant culture means "3.5" becomes 3.5 whatever the machine locale.
                // Convert.ChangeType throws for Nullable types, so such members are always
                // skipped.
                oValue = Convert.ChangeType(sValue, t, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// DataTable转字典
    /// </summary>
    public static class UsKDict_SetTools
    {
        /// <summary>
        /// 列为“键,名称,分组”：按分组得到 键-名称 字典
        /// </summary>
        public static object UsKDataTableToDict(DataTable dt, string sColumns)
        {
            // Expects at least three names in the order key, name, group; fewer names throws when
            // the first row is read.
            string[] arrCol = sColumns.UsSplit();
            Dictionary<string, Dictionary<string, string>> dict = new Dictionary<string, Dictionary<string, string>>();
            foreach (DataRow dr in dt.Rows)
            {
                // Null or DBNull group values all fall into the "" group.
                string sGroup = dr[arrCol[2]].Ext_IsDBNull();
                if (!dict.ContainsKey(sGroup))
                {
                    dict[sGroup] = new Dictionary<string, string>();
                }
                // Rows (1,Red,color) and (2,Blue,color) give {"color":{"1":"Red","2":"Blue"}}; a
                // repeated key in the same group keeps the later row's name.
                dict[sGroup][dr[arrCol[0]].Ext_IsDBNull()] = dr[arrCol[1]].Ext_IsDBNull();
            }
            return dict;
        }
    }
}
