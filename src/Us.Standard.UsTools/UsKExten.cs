/*
 * String extensions for building SQL text and reading database values. They cover quote and
 * backslash escaping (with several aliases that behave the same), DBNull to empty text, lenient
 * int parsing, comma splitting that drops empty pieces, quoting for IN lists and joining lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// SQL特殊字符处理
    /// </summary>
    public static class UsSQLCharSearchBad
    {
        /// <summary>
        /// SQL字符串转义（\ 与 '）
        /// </summary>
        public static string UsSQLSearchBadCharV2(this string s)
        {
            // Backslashes are doubled first and quotes second, so the added characters are not
            // escaped twice; O'B\ becomes O''B\\, and null gives "".
            return (s ?? "").Replace("\\", "\\\\").Replace("'", "''");
        }

        public static string UsSQLSearchBadCharV2_In(this string s)
        {
            return UsSQLSearchBadCharV2(s);
        }

        public static string UsSQLBadChar(this string s)
        {
            return UsSQLSearchBadCharV2(s);
        }

        public static string Ext_SQLBadChar(this string s)
        {
            return UsSQLSearchBadCharV2(s);
        }
    }

    /// <summary>
    /// SQL工具
    /// </summary>
    public static class UsSQLTools
    {
        /// <summary>
        /// 用户编号的转义
        /// </summary>
        public static string UserIDBadChar(string s)
        {
            // The text is trimmed after escaping.
            return UsSQLCharSearchBad.UsSQLSearchBadCharV2(s).Trim();
        }
    }

    /// <summary>
    /// 常用扩展
    /// </summary>
    public static class UsKExten
    {
        /// <summary>
        /// 数据库值转字符串，空值为""
        /// </summary>
        public static string Ext_IsDBNull(this object o)
        {
            return o == null || o == DBNull.Value ? "" : o.ToString();
        }

        /// <summary>
        /// 转整数，失败为0
        /// </summary>
        public static int Ext_ToInt(this string s)
        {
            int i;
            // Null, blank, non-numeric and out-of-range text all give 0, so a stored 0 and a
            // failed parse look the same.
            return int.TryParse((s ?? "").Trim(), out i) ? i : 0;
        }

        /// <summary>
        /// 逗号分隔
        /// </summary>
        public static string[] UsSplit(this string s)
        {
            return Ext_Split(s, ",");
        }

        public static string[] Ext_Split(this string s, string sSplit)
        {
            // Empty pieces are removed, so "a,,b," gives a and b. Pieces are not trimmed, so "a,
            // b" gives "a" and " b".
            return (s ?? "").Split(new[] { sSplit }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// a,b,c 转为 'a','b','c'
        /// </summary>
        public static string UsSplitIn(this string s)
        {
            // Null or empty input still gives a pair of quotes, '' , because the split has no
            // items.
            return "'" + string.Join("','", UsSplit(s)) + "'";
        }

        /// <summary>
        /// 按分隔符合并
        /// </summary>
        public static string ToNUString(this List<string> lst, string sSplit)
        {
            return string.Join(sSplit, lst);
        }

        /// <summary>
        /// 直接合并
        /// </summary>
        public static string ToKUString(this List<string> lst)
        {
            // ToKUString joins with no separator.
            return string.Concat(lst);
        }
    }
}
