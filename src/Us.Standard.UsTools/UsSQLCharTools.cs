/*
 * Builds SQL WHERE fragments as text, each starting with " and " so callers can append them to a
 * condition. Values pass through UsSQLSearchBadCharV2 and go inside single quotes, while field and
 * column names go in unchanged. An empty value gives "" so the condition is left out, except in
 * UsSQLSearchJoin with bMust.
 */
using System.Collections.Generic;
using System.Linq;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 比较方式：等于、包含、前缀
    /// </summary>
    public enum UsSQLCharOType
    {
        Equal = 0,
        Like = 1,
        StartLike = 2
    }

    /// <summary>
    /// 连接方式（均为and）
    /// </summary>
    public enum UsSQLCharLType
    {
        And = 0
    }

    /// <summary>
    /// 日期精度（按天）
    /// </summary>
    public enum UsSQLDateFormat
    {
        Day_Year = 0
    }

    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum UsKDBType
    {
        UsMySQL
    }

    /// <summary>
    /// SQL查询条件拼接
    /// </summary>
    public static class UsSQLCharTools
    {
        /// <summary>
        /// 查询条件：值为空时不加条件（bMust除外）
        /// </summary>
        public static string UsSQLSearchJoin(string sField, string sValue, UsSQLCharOType oType = UsSQLCharOType.Equal, UsSQLCharLType lType = UsSQLCharLType.And, object oPara = null, bool bMust = false, bool bExact = false)
        {
            if (string.IsNullOrEmpty(sValue) && !bMust)
            {
                return "";
            }
            string sSafe = sValue.UsSQLSearchBadCharV2();
            // bExact forces equality whatever oType says.
            if (oType == UsSQLCharOType.Equal || bExact)
            {
                return " and " + sField + " = '" + sSafe + "'";
            }
            // Like wraps the value in %, StartLike only appends one: value ab on field name gives
            // " and name like '%ab%'" or " and name like 'ab%'".
            return " and " + sField + " like '" + (oType == UsSQLCharOType.Like ? "%" : "") + sSafe + "%'";
        }

        /// <summary>
        /// 日期条件：值为“开始至结束”或一天，按天
        /// </summary>
        public static string UsSQLSearchJoin_Date_MySQL(string sField, string sValue, UsSQLDateFormat oFormat = UsSQLDateFormat.Day_Year, string sSplit = "至", UsSQLCharLType lType = UsSQLCharLType.And, bool bMust = false, UsKDBType dbType = UsKDBType.UsMySQL)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return "";
            }
            string[] arrDate = sValue.UsSQLSearchBadCharV2().Split(new[] { sSplit }, System.StringSplitOptions.None);
            // Without the separator the array has one element, so start and end are the same day.
            string sEnd = arrDate[arrDate.Length - 1].Trim();
            // The upper bound is exclusive and one day past the last date, so the whole last day
            // is included: "A至B" gives field >= 'A' and field < date_add('B', interval 1 day).
            return " and " + sField + " >= '" + arrDate[0].Trim() + "' and " + sField + " < date_add('" + sEnd + "', interval 1 day)";
        }

        /// <summary>
        /// 多列模糊查询（或）
        /// </summary>
        public static string UsSQLSearchJoin_MulLike(List<string> lstColumn, string sValue, bool bAnd)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return "";
            }
            string sSafe = sValue.UsSQLSearchBadCharV2();
            // Columns are or-ed inside parentheses so the group acts as one condition: columns a
            // and b with value x give " and (a like '%x%' or b like '%x%')".
            return " and (" + string.Join(" or ", lstColumn.Select(c => c + " like '%" + sSafe + "%'")) + ")";
        }
    }
}
