/*
 * Base class for business services. Each instance creates its own database tool in the constructor
 * and keeps scratch fields that its methods overwrite. It gives defaults for paging and sorting,
 * turns int or entity results into APIResult with result 0 meaning success, and does bulk deletes.
 * It also has public methods matching IBLLService so that derived classes can satisfy that
 * interface.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork
{
    /// <summary>
    /// 业务服务的基类
    /// </summary>
    public class OBaseService
    {
        /// <summary>
        /// 数据库操作
        /// </summary>
        public IDbTools res;
        /// <summary>
        /// Per-instance scratch state. DeleteByEntity overwrites sSQL, so an instance used from two
        /// threads at once can mix statements.
        /// </summary>
        public string sSQL = "";
        public string sSearch = "";
        public int iReturn = 0;
        public APIResult _apiresult = new APIResult();

        public OBaseService()
        {
            res = new UsKDbTools();
        }

        #region 查询排序
        /// <summary>
        /// 共通表的查询排序初始化
        /// </summary>
        public void SkySortInit(ref PaginationPage pPage)
        {
            // Fills missing sort settings with id descending. UsSearchOrderBy applies the same
            // defaults whether or not this ran.
            if (string.IsNullOrEmpty(pPage.sKeyID))
            {
                pPage.sKeyID = "id";
            }
            if (string.IsNullOrEmpty(pPage.sOrder))
            {
                pPage.sOrder = "desc";
            }
        }

        /// <summary>
        /// 排序语句，排序列只能是列名，方向只能是asc/desc
        /// </summary>
        public string UsSearchOrderBy(PaginationPage pPage, string sAlias = "")
        {
            // Only a plain identifier can be the sort column. For example, "name desc; x" becomes
            // "id".
            string sKey = Regex.IsMatch(pPage.sKeyID ?? "", "^[A-Za-z_][A-Za-z0-9_]*$") ? pPage.sKeyID : "id";
            // Direction is case-insensitive and trimmed: " ASC " gives asc. Anything else,
            // including null, gives desc. With alias "t" and no key, the result is " order by t.id
            // desc".
            string sOrder = (pPage.sOrder ?? "").Trim().ToLower() == "asc" ? "asc" : "desc";
            return " order by " + (string.IsNullOrEmpty(sAlias) ? "" : sAlias + ".") + sKey + " " + sOrder;
        }
        #endregion

        #region 返回结果
        /// <summary>
        /// 列表结果：当前页在data
        /// </summary>
        public APIResult V3Basic_GetListToAPIResult(APIResult r, ref PaginationPage pPage)
        {
            // The page table in pPage.dt is copied into data only when result is 0. Otherwise data
            // is left as it is and a failure message is set.
            if (r.result == 0)
            {
                r.data = pPage.dt;
            }
            else
            {
                r.msg = "查询失败";
            }
            return r;
        }

        /// <summary>
        /// 实体结果：无数据为-1
        /// </summary>
        public APIResult V3Basic_GetEntityToAPIResult(object entity)
        {
            // data is set even when null, and a null entity becomes result -1.
            APIResult r = new APIResult { data = entity };
            if (entity == null)
            {
                r.result = -1;
                r.msg = "数据不存在";
            }
            return r;
        }

        /// <summary>
        /// 增加结果
        /// </summary>
        public APIResult V3Basic_AddByEntityAPIResult(int iResult)
        {
            // 0 maps to the shared success message and any other value to a failure message, while
            // the numeric result passes through unchanged.
            return new APIResult { result = iResult, msg = iResult == 0 ? UsConst.sHTMLSaveSuccessstr : "保存失败" };
        }

        /// <summary>
        /// 更新结果
        /// </summary>
        public APIResult V3Basic_UpdateByEntityAPIResult(int iResult)
        {
            return V3Basic_AddByEntityAPIResult(iResult);
        }

        /// <summary>
        /// 主键已存在
        /// </summary>
        public APIResult V3Basic_AddByEntityHave()
        {
            return new APIResult { result = -1, msg = "数据已存在" };
        }
        #endregion

        #region 删除
        /// <summary>
        /// 删除（默认逻辑删除isdel='1'）逗号分隔的ID列表
        /// </summary>
        public APIResult DeleteByEntity(string sTableName, string sIDList, bool bLogic = true, string sKeyName = "")
        {
            string sKey = string.IsNullOrEmpty(sKeyName) ? "id" : sKeyName;
            // The id list is cleaned, then turned into an IN list by UsSplitIn. A null list is
            // treated as empty.
            string sIn = (sIDList ?? "").UsSQLSearchBadCharV2().UsSplitIn();
            string sTable = sTableName.ToLower();
            // A logical delete sets isdel to '1' and stamps updatedate. Passing false deletes the
            // rows.
            sSQL = bLogic ? "update " + sTable + " set isdel='1',updatedate=now() where " + sKey + " in(" + sIn + ")"
                : "delete from " + sTable + " where " + sKey + " in(" + sIn + ")";
            int iResult = res.ExecuteSQL(sSQL);
            return new APIResult { result = iResult, msg = iResult == 0 ? "删除成功" : "删除失败" };
        }

        /// <summary>
        /// 逻辑删除，指定主键列
        /// </summary>
        public APIResult DeleteByEntity(string sTableName, string sIDList, string sKeyName)
        {
            // Separate overload, so a call with a string third argument binds here and always does
            // a logical delete.
            return DeleteByEntity(sTableName, sIDList, true, sKeyName);
        }
        #endregion

        #region 接口默认实现
        /// <summary>
        /// 空主键视为已存在（不允许无主键增加）
        /// </summary>
        public bool BaseKeyIDIsHave(string sKeyID)
        {
            // Returns true for an empty key, so a caller checking "already exists" refuses to add
            // a row without a key.
            return string.IsNullOrEmpty(sKeyID);
        }

        public bool KeyIDIsHave(string sKeyID)
        {
            return false;
        }

        public APIResult UsOther(UsOtherKey Key)
        {
            return new APIResult { result = -1, msg = "not supported" };
        }

        public IDbTools UsGetDBTools()
        {
            return res;
        }

        public APIResult GetList(UsOtherKey Key, object entity, ref PaginationPage pPage)
        {
            return new APIResult { result = -1, msg = "not supported" };
        }

        public APIResult V5_GetEntityByEntityObj(object entity)
        {
            // Looks up the row from the entity's filled fields and wraps it, with result -1 when
            // nothing is found.
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }

        public APIResult V5_UpdateByEntity(object entity, string sPrimaryKeyName)
        {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity, sPrimaryKeyName));
        }
        #endregion
    }
}
