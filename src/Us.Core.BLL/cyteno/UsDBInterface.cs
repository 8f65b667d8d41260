/*
 * Answers lookup requests chosen by the key inside a UsDBInterfaceBody: dictionary entries by
 * group, a group's display name, soft-deleting groups, role, agent and organisation lists, a
 * login-name count and a password update. Each case builds its SQL, runs it through the inherited
 * res and stores the outcome in _apiresult.data. List cases are turned into a dictionary from the
 * k, name and g columns by UsKDict_SetTools. A key with no case returns _apiresult as it stands.
 */
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.Utils;
using Us.Core.FrameWork.UsTools;
using Us.Standard.UsTools;
using Us.Standard.UsTools.Core;
using System;
using System.Data;

namespace Us.Core.BLL.cyteno {
    /// <summary>
    /// 功能描述:通用数据接口实现
    /// </summary>
    public class UsDBInterface : BaseService, IDBService<DBInterface> {


        #region  基础服务

        /// <summary>
        /// Hands out the inherited res database object itself.
        /// </summary>
        public IDbTools UsGetDBTools() {
            return res;
        }


        #endregion
        /// <summary>
        /// 获取字典和常用字典
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public APIResult UsGetSelect(UsOtherKey Key) {
            // This local sSQL hides the inherited field, so these queries leave the base-class
            // sSQL untouched.
            string sSQL = "";
            string sTemp = "";
            DataTable dttemp = new DataTable();
            // Key.oKey must be a UsDBInterfaceBody, or the cast throws InvalidCastException.
            var entity = (UsDBInterfaceBody)Key.oKey;
            switch (entity.key) {
                case UsDBInterfaceKey.DICT://系统字典和常用字典
                    sTemp = entity.value?.ToString();
                    // value is a comma list of dictionary groups, turned into the contents of the
                    // IN clause by the _In helpers and then lowercased. Because g is
                    // lower(codeof), groups come back keyed in lower case whatever case was asked
                    // for.
                    sTemp = sTemp.UsSQLSearchBadCharV2_In().Trim(",".ToCharArray()).UsSplitIn();
                    sSQL = "select id ,codeid as k ,codename as name,lower(codeof) as g,showid as sort,1 as t from tb_systemdictionary" +
                                "\r\n                                where isdel='0' and isenable='1' and codeof in({0}) order by showid asc,codeof asc ,codename asc";
                    sSQL = string.Format(sSQL, sTemp.ToLower());
                    res.ExecuteSQL(sSQL, ref dttemp);
                    _apiresult.data = UsKDict_SetTools.UsKDataTableToDict(dttemp, "k,name,g");
                    break;
                case UsDBInterfaceKey.DICTNAME://系统字典名称
                    sTemp = entity.value?.ToString().UsSQLSearchBadCharV2();
                    sSQL = "select codeofname from tb_systemdictionarygroup where isdel='0' and codeof='" + sTemp + "'";
                    _apiresult.data = res.ExecuteSQLScalar(sSQL);
                    break;
                case UsDBInterfaceKey.DICTNAMEDEL://删除系统字典名称
                    sTemp = entity.value?.ToString().UsSQLSearchBadCharV2();
                    // Soft delete: the groups stay in the table with isdel='1'. value goes
                    // unquoted into IN, so it is a comma list of ids.
                    sSQL = "update tb_systemdictionarygroup set isdel='1' where id in(" + sTemp + ")";
                    _apiresult.data = res.ExecuteSQL(sSQL);
                    break;
                case UsDBInterfaceKey.DICTROLELIST://角色字典集合
                    sSQL = @" select  roleid as k,rolename as name,'roleid' as g  
                from tb_userrole where isdel='0' order by roleid asc";
                    res.ExecuteSQL(sSQL, ref dttemp);
                    _apiresult.data = UsKDict_SetTools.UsKDataTableToDict(dttemp, "k,name,g");
                    break;
                case UsDBInterfaceKey.DICTROLESSO://角色代理服务集合
                    // union drops duplicate rows. The t column (3 for agents, 4 for roles) is not
                    // among the columns passed to the dictionary.
                    sSQL = @"select * from (
                select  agentid k,agentname name,'agentid' g,1 as sort,3 as t from tb_ssoagent 
                where isdel='0' 
                union                           
                select   roleid k,rolename name,'roleid' g,showid as sort,4 as t  
                from tb_userrole where isdel='0') as mm order by sort asc";
                    res.ExecuteSQL(sSQL, ref dttemp);
                    _apiresult.data = UsKDict_SetTools.UsKDataTableToDict(dttemp, "k,name,g");
                    break;
                case UsDBInterfaceKey.DICTDEPORG://组织机构集合
                    // g tags each row with its source (roleid, depid, oid or gid), and rows are
                    // ordered by that tag and then by sort. Unlike DICTROLELIST, only enabled
                    // roles are included here.
                    sSQL = @"select * from (
select  roleid as k,rolename as name,'roleid' as g,showid as sort  from tb_userrole where isdel='0' and isenable='1' 
union
select depid as k,depname as name,'depid' as g,showid as sort from tb_sysdepartment where isdel='0'
 union
select oid as k,oname as name,'oid' as g,1 as sort from tb_organization where  isdel='0'
union
select gid as k,gname as name,'gid' as g, sort from view_tb_sysroomgroup 
) as mm order by g asc,sort asc
							";
                    res.ExecuteSQL(sSQL, ref dttemp);
                    _apiresult.data = UsKDict_SetTools.UsKDataTableToDict(dttemp, "k,name,g");
                    break;
                case UsDBInterfaceKey.LOGINNAMEREPEAT://验证LoginName重复
                    sTemp = entity.value?.ToString().UsSQLSearchBadCharV2();
                    // Returns the count as a string; "0" means no non-deleted user has this
                    // LoginID.
                    sSQL = "select count(*) from tb_userinfo  where LoginID='" + sTemp + "'  and IsDel='0'";
                    _apiresult.data = res.ExecuteSQLScalar(sSQL);
                    break;
                case UsDBInterfaceKey.UPDATEPASSWORD://修改密码
                    // In this case value must be a UsDBInterfaceValue, not a string as in the
                    // other cases.
                    var entityValue = (UsDBInterfaceValue)entity.value;
                    // There is no isdel condition, so a soft-deleted user with this UserID is
                    // updated as well.
                    sSQL = @"update tb_userinfo set UserPwd='{1}' where UserID='{0}'";
                    sSQL = string.Format(sSQL, entityValue.userid.UsSQLSearchBadCharV2(), entityValue.userpwd.UsSQLSearchBadCharV2());
                    _apiresult.data = res.ExecuteSQL(sSQL);
                    break;
            }
            return _apiresult;
        }
    }
}
