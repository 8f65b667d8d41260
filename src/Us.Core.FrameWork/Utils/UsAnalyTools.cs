/*
 * Builds a per-day count table for a dashboard chart from rows of group key and day. Each row adds
 * one to a tally keyed by group and day. The parameter date range gives both the day keys and the
 * display labels. Each group then becomes one series with one count per day, in range order. If
 * either bound fails to parse, the result has empty labels and datasets rather than null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Us.Core.Entity;

namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// 分析统计工具
    /// </summary>
    public static class UsAnalyTools
    {
        /// <summary>
        /// 按天统计各分组的记录数(dt列:k分组,d日期yyyyMMdd)
        /// </summary>
        public static Us_Dashboard_Info UsAnaly_Dashboard_Date_Run(Us_DashboardInfo_Para para, List<Us_Dashboard_Group> groups, DataTable dt)
        {
            Us_Dashboard_Info info = new Us_Dashboard_Info() { labels = new List<string>(), datasets = new List<Us_Dashboard_Series>() };
            string[] sFormats = new string[] { "yyyyMMdd", "yyyy-MM-dd" };
            DateTime dStart, dEnd;
            // Each bound may be written as yyyyMMdd or yyyy-MM-dd, and both must parse.
            if (!DateTime.TryParseExact(para.usdates, sFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dStart)
                || !DateTime.TryParseExact(para.usdatee, sFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dEnd))
            {
                return info;
            }
            //分组+日期 计数
            Dictionary<string, int> dict = new Dictionary<string, int>();
            foreach (DataRow dr in dt.Rows)
            {
                // The day value is matched as text against keys built as yyyyMMdd, so rows whose d
                // column is formatted any other way are never counted.
                string sKey = dr["k"] + "|" + dr["d"];
                dict[sKey] = (dict.ContainsKey(sKey) ? dict[sKey] : 0) + 1;
            }
            List<string> lstDay = new List<string>();
            // The range includes both ends; a start after the end gives no labels and every series
            // comes out empty.
            for (DateTime d = dStart; d <= dEnd; d = d.AddDays(1))
            {
                lstDay.Add(d.ToString("yyyyMMdd"));
                info.labels.Add(d.ToString("yyyy-MM-dd"));
            }
            foreach (Us_Dashboard_Group g in groups)
            {
                Us_Dashboard_Series s = new Us_Dashboard_Series() { label = g.v, data = new List<int>() };
                foreach (string sDay in lstDay)
                {
                    int iCount;
                    // TryGetValue leaves iCount at 0 for a missing key, so days without rows show
                    // zero instead of being skipped.
                    dict.TryGetValue(g.k + "|" + sDay, out iCount);
                    s.data.Add(iCount);
                }
                info.datasets.Add(s);
            }
            return info;
        }
    }
}
