/*
 * Hands out the next number for a named counter row with one update and one read.
 */
using Us.Standard.UsTools;

namespace Us.Core.FrameWork
{
    /// <summary>
    /// 自动编号（tb_autoid）
    /// </summary>
    public static class KAutoIDTools
    {
        /// <summary>
        /// 取下一个编号：编号数值加上步长（autoadd，默认1）后保存并返回
        /// </summary>
        public static string UsGetAutoID(string sKey)
        {
            string sSafe = sKey.UsSQLSearchBadCharV2();
            // last_insert_id(expr) stores the new value for this connection, so the following
            // select returns it. For example, autovalue 41 with an empty autoadd becomes 42, and
            // 42 is returned.
            return new UsKDbTools().ExecuteSQLScalar("update tb_autoid set autovalue=last_insert_id(cast(ifnull(autovalue,'0') as unsigned)+cast(ifnull(nullif(autoadd,''),'1') as unsigned)) where autoid='"
                + sSafe + "' and isdel='0'; select last_insert_id() from tb_autoid where autoid='" + sSafe + "' and isdel='0' limit 1");
        }
    }
}
