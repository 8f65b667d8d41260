/*
 * Shared result and parameter types. APIResult and KAPIResult carry a status number, a message and
 * a payload, and the numbers they use are given in their summaries. The enums name database kinds,
 * return states and extra operations. PaginationPage holds the query, the search text, the page
 * position and the resulting rows and count for a paged query.
 */
using System.Data;

namespace Us.Core.FrameWork
{
    /// <summary>
    /// 接口返回结果，result 0 为成功
    /// </summary>
    public class APIResult
    {
        public int result = 0;
        public string msg = "";
        public object data;
    }

    /// <summary>
    /// 读取结果，result 为读到的数量，0 为没有
    /// </summary>
    public class KAPIResult
    {
        /// <summary>
        /// The same shape as APIResult, but here result is a count, not a status.
        /// </summary>
        public int result = 0;
        public string msg = "";
        public object data;
    }

    /// <summary>
    /// 返回状态
    /// </summary>
    public enum ResultV2
    {
        Success = 0,
        Error = -1
    }

    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum UsDBType
    {
        UsMySql,
        PostgreSql,
        SqlServer
    }

    /// <summary>
    /// 分页查询参数
    /// </summary>
    public class PaginationPage
    {
        public string sKeyID;
        public string sOrder;
        public string sSQL;
        public string sSearch;
        public string sMVCUserID;
        public string sMVCOID;
        public DataTable dt;
        public int iRecordCount = 0;
        /// <summary>
        /// Pages start at 1, and the default page holds 20 rows.
        /// </summary>
        public int iPageIndex = 1;
        public int iPageSize = 20;
    }

    /// <summary>
    /// 其它功能的参数
    /// </summary>
    public class UsOtherKey
    {
        public UsEnumOtherKey Key;
        public object oKey;
        public int iKey;
    }

    /// <summary>
    /// 其它功能的类型
    /// </summary>
    public enum UsEnumOtherKey
    {
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        /// <summary>
        /// UsSwitchChange follows Four, so it takes 5, and each later member is one higher.
        /// </summary>
        UsSwitchChange,
        SetSystemMenuRoleID,
        MenuButtonHTML,
        MoveTree,
        ZTreeSelectLoad,
        ZTreeSelect2Load,
        ZTreeSelectLoadMove
    }
}
