/*
 * Provides the service base classes. BaseService only wraps OBaseImportService with a constructor.
 * BaseServiceV2 adds paging defaults, column trimming, a soft delete and a builder for an EGID
 * filter, all working on the inherited sSQL and res members. UsGetEGID returns a ready SQL
 * fragment that begins with " and", so callers append it to an existing WHERE clause.
 */
using System;
using System.Data;
using Us.Standard.UsTools;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Core.FrameWork.UsTools;

namespace Us.Core.BLL
{
    /// <summary>
    /// 基础BLL服务
    /// </summary>
    public class BaseService : OBaseImportService
    {
        /// <summary>
        /// 基础BLL服务的构造函数
        /// </summary>
        public BaseService()
        {
        }

    }

    public class BaseServiceV2 : BaseService
    {
        /// <summary>
        /// Public field initialised to 0. UsRemove declares its own iReturn parameter, which hides
        /// this field inside that method.
        /// </summary>
        public int iReturn = 0;

        /// <summary>
        /// 共通表的查询排序初始化
        /// </summary>
        public void SkySortInit(ref FrameWork.PaginationPage pPage)
        {
            // Only empty values are filled, so a key or direction the caller already set is kept.
            // For example, an empty sKeyID and an empty sOrder give ordering by id descending.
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
        /// 字段移除
        /// </summary>
        public void  UsRemove(int iReturn,ref PaginationPage pPage)
        {
            //R：返回结果，不需要客户端知晓的字段清除
            //V3:后端返回更新的，统一移除一些无效字段
            if (iReturn == 0)
            {
                // The RowNumber column is dropped from the page's data only when the argument is
                // 0; any other value leaves the page untouched.
                UsDataTableTools.UsDataTableRemoveColumns(ref pPage, "RowNumber");
            }
        }


        /// <summary>
        /// 删除一个 v2版本的逻辑删除功能
        /// </summary>
        /// <param name="sTableName">数据库表名</param>
        /// <param name="sIDList">变成Sql语句的ID列表 1,2,3</param>
        /// <returns></returns>
        public int DeleteByEntity(string sTableName, string sIDList)
        {
            // This is a soft delete: rows are flagged isdel='1' rather than removed. sIDList is
            // placed as it is into the IN list, so "1,2,3" gives id in(1,2,3).
            sSQL = "Update " + sTableName + " set isdel='1' where id in(" + sIDList + ")";
            string sReturn = res.ExecuteSQLScalar(sSQL);

            // An empty scalar result is read as success and returns 0; any returned text returns
            // 1.
            if (string.IsNullOrEmpty(sReturn))
            {
                //删除成功 
                return 0;
            }
            else
            {
                //-1失败
                return 1;
            }
        }

         

        /// <summary>
        /// 获取指定用户的数控后台用的EGID
        /// （查询游客用户下的登录信息）
        /// 服务器端固定内容 ;自己的和EGID的
        /// </summary>
        /// <param name="sOID">指定的OID ，弃用的标识</param>
        /// <param name="sUserID">指定的UserID</param>
        /// <param name="sRoleID">指定的角色 1-管理角色时启用，只是UserID，2-autodesk用户仅EGID</param>
        /// <returns></returns>
        public string UsGetEGID(string sOID,string sUserID,string sRoleID)
        {
            string sReturn = "";            //返回的egid语句，以(开始，以)结束，英文逗号分隔
            string sSQLEGID = "";
            // A null argument becomes an empty string. Backslashes and single quotes are doubled
            // before the values go inside quoted SQL literals.
            string sOIDSql = (sOID ?? "").Replace("\\", "\\\\").Replace("'", "''");
            string sUserIDSql = (sUserID ?? "").Replace("\\", "\\\\").Replace("'", "''");
            
            // A row matches either by exact oid or when FUserID contains the user ID anywhere. The
            // placeholders are filled with Replace, not string.Format.
            sSQLEGID = "select EGID,FUserID from tb_eventgroupsetting where oid='{0}' or FUserID like '%{1}%'";
            sSQLEGID = sSQLEGID.Replace("{0}", sOIDSql).Replace("{1}", sUserIDSql);
            
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQLEGID, ref dt);

            //获取用户有权的EGID
            string sEGIDUser = "";
            //获取用户所有的EGID
            string sEGIDOID = "";

            // Every matched EGID goes into sEGIDOID. sEGIDUser keeps only rows whose FUserID
            // contains the unescaped user ID.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                sEGIDOID = sEGIDOID + dr["egid"].ToString() + ",";

                if (dr["FUserID"].ToString().IndexOf(sUserID)>=0)
                {
                     sEGIDUser = sEGIDUser + dr["egid"].ToString() + ",";
                }
            }


            // Turns a comma list into a quoted SQL list: "a,b," is trimmed to "a,b", then becomes
            // "'a','b'".
            sEGIDUser = sEGIDUser.Trim(",".ToCharArray());
            sEGIDUser = sEGIDUser.Replace(",", "','");
            sEGIDUser = "'" + sEGIDUser + "'";

            sEGIDOID = sEGIDOID.Trim(",".ToCharArray());
            sEGIDOID = sEGIDOID.Replace(",", "','");
            sEGIDOID = "'" + sEGIDOID + "'";


            //无权限，则给一个无效数据
            if (sEGIDUser=="''")
            {
                sEGIDUser = "'0000'"; 
            }
            if (sEGIDOID == "''")
            {
                sEGIDOID ="'0000'"; 
            }


            // The role picks the list. By default it is every matched EGID; UserYunOprUser gets
            // only the user's own EGIDs, and UserYunFrontUser gets '-1'.
            sReturn = sEGIDOID;

            //教师EGID
            if (sRoleID == UserType.UserYunOprUser)
            {
                sReturn = sEGIDUser;
            }

            if (sRoleID == UserType.UserYunFrontUser)
            {
                sReturn =  "'-1'";
            }

            // Example: user u1 under the default role, with matched EGIDs 5 and 7, yields " and
            // (UserID='u1' or EGID IN ('5','7'))".
            sReturn = " and (UserID='"+ sUserIDSql + "' or EGID IN ("+ sReturn + "))";

            return sReturn;
        }

        /// <summary>
        /// 检测是否为有效的IPv4地址
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public bool UsToolsIsUserIP(string ipAddress)
        {
            var regex = new System.Text.RegularExpressions.Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$");
            return !string.IsNullOrEmpty(ipAddress) && regex.IsMatch(ipAddress.Trim());
        }
    }
}
