using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Us.Standard.UsTools;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Core.FrameWork.Utils;
using Us.Core.FrameWork.UsTools;

namespace Us.Core.BLL.cyteno {
    /// <summary>
    /// 功能描述:角色信息表的操作接口实现
    /// </summary>
    public class TB_UserRoleService : BaseService, IBLLService<TB_UserRole>, IUskSortService<TB_UserRole> {
        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="pPage"></param>
        /// <returns></returns>
        public APIResult GetList(TB_UserRole entity, ref PaginationPage pPage) {
            _apiresult.result = 0;
            sSearch = "";

            // isenablename and roletypename come from dictionary rows whose codeof is 'yesno' and
            // 'rstate' respectively. A code with no matching dictionary row gives a null name.
            sSQL = @"select * from (select *
,(select codename from tb_systemdictionary c where c.codeid=t.isenable and codeof='yesno') as isenablename
,(select  codename from tb_systemdictionary c where c.codeid=t.roletype and codeof='rstate') as roletypename
                from tb_userrole t where isdel='0' ) as mm where 1=1 ";
            sSearch += UsSQLCharTools.UsSQLSearchJoin("RoleID", entity.sRoleID, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("RoleName", entity.sRoleName, UsSQLCharOType.Like, UsSQLCharLType.And);
            // IsEnable is matched exactly, while RoleID and RoleName use Like.
            sSearch += UsSQLCharTools.UsSQLSearchJoin("IsEnable", entity.sIsEnable, UsSQLCharOType.Equal, UsSQLCharLType.And);

            pPage.sSearch = sSearch;
            SkySortInit(ref pPage);
            sSQL += pPage.sSearch;
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);
            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }
        /// <summary>
        /// 根据实体查找实体
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult GetEntityByEntity(TB_UserRole entity) {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult GetEntityByEntitySQL(TB_UserRole entity) {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        /// <summary>
        /// 新增对象
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult AddByEntity(TB_UserRole entity) {
            if (KeyIDIsHave(entity.sRoleID)) {
                return V3Basic_AddByEntityHave();
            }
            // When sRoleID is empty, the check above has already run with roleid='' (string.Format
            // writes the null from ?. as an empty string). The ID taken from KAutoIDTools is then
            // inserted as returned.
            if (string.IsNullOrEmpty(entity.sRoleID)) entity.sRoleID = KAutoIDTools.UsGetAutoID("RoleID");
            return V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
        }
        /// <summary>
        /// 保存对象
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult UpdateByEntity(TB_UserRole entity) {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }

        public bool KeyIDIsHave(string sKeyID) {
            // Only non-deleted roles count, so a RoleID held by a soft-deleted role can be added
            // again.
            sSQL = "select count(*) from tb_userrole where isdel='0' and roleid='{0}'";
            sSQL = string.Format(sSQL, sKeyID?.UsSQLSearchBadCharV2());
            sSQL = res.ExecuteSQLScalar(sSQL);
            // Any scalar other than the exact string "0" reports the role as existing.
            if (sSQL == "0") {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult DeleteByEntity(TB_UserRole entity) {
            return DeleteByEntity(entity.GetType().Name, entity.iID, "");
        }
        /// <summary>
        /// Only the SetSystemMenuRoleID key does anything; any other key returns a fresh APIResult
        /// with its default values. oKey must be a KCore_UserRole_Add, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public APIResult UsOther(UsOtherKey Key) {
            APIResult apiresult = new APIResult();
            if (Key.Key == UsEnumOtherKey.SetSystemMenuRoleID) {
                KCore_UserRole_Add entity = (KCore_UserRole_Add)Key.oKey;
                //设置菜单及按钮
                apiresult.result = SetSystemMenuButtonRoleID(entity.sRoleID, entity.sMenuID, entity.sButtonID);
            }
            return apiresult;
        }
        /// <summary>
        /// 设置菜单
        /// </summary>
        /// <param name="sRoleID"></param>
        /// <param name="sMenuID"></param>
        /// <param name="sButtonID"></param>
        /// <returns></returns>
        public int SetSystemMenuButtonRoleID(string sRoleID,string sMenuID,string sButtonID) {
            // iret is never reassigned, so 0 is returned on every path.
            int iret = 0;
            //清空该个角色所有菜单
            sSQL = "delete from tb_userrolemenu where RoleID='" + sRoleID?.UsSQLSearchBadCharV2() + "'";
            // Both tables lose every row for this role before anything is added, so passing no
            // menus or buttons clears the role. Nothing is reinserted into tb_userrolemenubutton
            // here; button codes are stored instead in sFuncID of the menu rows built below.
            res.ExecuteSQL(sSQL);
            sSQL = "delete from tb_userrolemenubutton where RoleID='" + sRoleID?.UsSQLSearchBadCharV2() + "'";
            res.ExecuteSQL(sSQL);

            Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
            // A null sMenuID or sButtonID throws NullReferenceException at Trim.
            sMenuID = sMenuID.Trim(",".ToCharArray());
            // Each menu ID becomes a dictionary key once: duplicates are dropped and empty entries
            // removed.
            string[] sMenuIDs= sMenuID.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < sMenuIDs.Length; i++) {
                string value = sMenuIDs[i];
                if (!dict.ContainsKey(value)) dict.Add(value, new List<string>());

            }
            sButtonID = sButtonID.Trim(",".ToCharArray());
            // Unlike the menu split, empty entries are kept here, but they fail the two-part test
            // below and are ignored.
            string[] sButtonIDs = sButtonID.Split(",".ToCharArray());
            for(int i = 0; i < sButtonIDs.Length; i++) {
                string[] sMenuButton  = sButtonIDs[i].Split("#".ToCharArray());
                // Only entries of the form menu#func with exactly one '#' are used. The function
                // code is lowercased and appended to that menu's list, and the menu is added if it
                // was not in sMenuID. Example: sMenuID ",m1,m2," and sButtonID "m2#Add,m3#Edit,x"
                // give m1 with no codes, m2 with add and m3 with edit, and x is skipped.
                if (sMenuButton.Length == 2) {

                    string ss = sMenuButton[0];
                    string ssfunc = sMenuButton[1].ToLower();
                    if (!dict.ContainsKey(ss)) dict.Add(ss, new List<string>());
                    // The same code given twice for one menu is stored twice.
                    dict[ss].Add(ssfunc);
                }
            }
            if (dict.Count > 0) {
                List<object> list = new List<object>();
                // ii gives each menu row its iShowID, starting at 1, in the order the dictionary
                // enumerates its keys.
                int ii = 1;
                foreach(KeyValuePair<string,List<string>> item in dict) {
                    TB_UserRoleMenu entity = new TB_UserRoleMenu();
                    entity.sRoleID = sRoleID;
                    entity.sMenuID = item.Key;
                    entity.iShowID = ii.ToString();
                    entity.sFuncID = item.Value.ToNUString(",").ToLower();
                    ii++;
                    list.Add(entity);
                }

                if (list.Count > 0) {
                    // All menu rows are inserted in a single AddByEntityList call.
                    res.AddByEntityList(list);
                }
            }

            return iret;
        }
        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult UsKEditSort(UsKSortPara entity) {
            // Only enabled, non-deleted roles take part, in their current showid order with id
            // breaking ties. The aliases sid and sname match the UsKSortData fields filled below.
            sSQL = @"select id sid,rolename sname from tb_userrole 
                    where isdel='0' and isenable='1' order by showid asc,id asc";
            DataTable dttemp = new DataTable();
            res.ExecuteSQL(sSQL, ref dttemp);
            string sKeyValueHtml = "<li key=\"{0}\">{1}</li>";
            string sKeyValue = "";
            var entity2 = new UsKSortData();
            List<string> li = new List<string>();
            for (int i = 0; i < dttemp.Rows.Count; i++) {
                DataRow dr = dttemp.Rows[i];
                // One UsKSortData is reused for every row; its values are formatted into the list
                // item straight away, before the next row overwrites them.
                UsKReflectionTools.UsK_DataRowToEntity(dr, entity2, false);
                // Each role becomes an li that carries its id in the key attribute, and ids are
                // what UsKEditSortSave matches on.
                sKeyValue = string.Format(sKeyValueHtml, entity2.sid, entity2.sname);
                li.Add(sKeyValue);
            }
            _apiresult.data = li.ToKUString();
            return _apiresult;
        }
        /// <summary>
        /// 排序保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult UsKEditSortSave(UsKSortPara entity) {
            string[] sIDs = entity.value.UsSplit();
            string sScript = "";
            // Position in the list becomes showid: if UsSplit yields 7,3,9, ids 7, 3 and 9 get
            // showid 1, 2 and 3. All updates are concatenated and sent in one ExecuteSQL call.
            string sUpdateFormat = "update tb_userrole set showid={0} where id={1};";
            for (int i = 0; i < sIDs.Length; i++) {
                sScript += string.Format(sUpdateFormat, (i + 1).ToString(), sIDs[i].UsSQLSearchBadCharV2());
            }
            res.ExecuteSQL(sScript);
            // The success message is set whatever ExecuteSQL returned.
            _apiresult.msg = UsConst.sHTMLSaveSuccessstr;
            return _apiresult;
        }
        #region  基础服务


        IDbTools IBLLService<TB_UserRole>.UsGetDBTools() {
            return base.UsGetDBTools();
        }
        APIResult IBLLService<TB_UserRole>.GetList(UsOtherKey Key, object entity, ref PaginationPage pPage) {
            return base.GetList(Key, entity, ref pPage);
        }
        APIResult IBLLService<TB_UserRole>.V5_GetEntityByEntityObj(object entity) {
            return base.V5_GetEntityByEntityObj(entity);
        }
        APIResult IBLLService<TB_UserRole>.V5_UpdateByEntity(object entity, string sPrimaryKeyName) {
            return base.V5_UpdateByEntity(entity, sPrimaryKeyName);
        }
        #endregion
    }
    
}
