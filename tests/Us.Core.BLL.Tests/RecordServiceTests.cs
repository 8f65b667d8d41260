/*
 * Runs the record services against the database that TestInit.Start prepares; the constructor
 * calls it before each test. Most tests give Crud a service, a factory for new entities and a
 * search entity. Crud then adds two rows, lists them with paging, reads one back, updates one and
 * soft-deletes the other, all through the service's dynamic methods. It returns the row that is
 * left, so each test can check joined or derived columns. The small helpers cover listing, reading
 * one column, reflection-based property access and direct scalar SQL. Tests mark their data with
 * the per-instance sKey so that their searches match only their own rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Us.Core.BLL;
using Us.Core.BLL.cyteno;
using Us.Core.BLL.uscoreext;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Xunit;

namespace Us.Core.BLL.Tests
{
    /// <summary>
    /// 记录服务的作业：列表、查询、增加、更新、删除
    /// </summary>
    public class RecordServiceTests
    {
        /// <summary>
        /// Twelve hex characters of a fresh GUID. xUnit builds a new instance for each test, so
        /// each test gets its own key to put into names, ids and search terms.
        /// </summary>
        private readonly string sKey = Guid.NewGuid().ToString("N").Substring(0, 12);
        /// <summary>
        /// Query for the user name of user 00000001. Tests that create rows for that user compare
        /// joined username columns with its result.
        /// </summary>
        private const string sAdminName = "select username from tb_userinfo where userid='00000001'";

        /// <summary>
        /// Shared test setup must run before any test body touches a service or the database.
        /// </summary>
        public RecordServiceTests()
        {
            TestInit.Start();
        }

        #region 辅助
        /// <summary>
        /// Calls GetList with the search entity and a page passed by ref. It asserts result 0 and
        /// that r.data is the same DataTable object the service left in pPage.dt, then returns that
        /// table. A null page becomes a fresh default PaginationPage.
        /// </summary>
        private static DataTable List(dynamic svc, object oSearch, PaginationPage pPage = null)
        {
            pPage = pPage ?? new PaginationPage();
            // The dynamic cast lets the runtime pick the GetList overload that matches the search
            // entity's actual type.
            APIResult r = svc.GetList((dynamic)oSearch, ref pPage);
            Assert.Equal(0, r.result);
            Assert.Same(pPage.dt, r.data);
            return pPage.dt;
        }

        /// <summary>
        /// Reads one column from every row as strings, in table order. Callers that compare lists
        /// depend on that row order.
        /// </summary>
        private static List<string> Col(DataTable dt, string sCol)
        {
            return dt.Rows.Cast<DataRow>().Select(dr => dr[sCol].ToString()).ToList();
        }

        /// <summary>
        /// Reads a string property by name through reflection. An unknown name makes GetProperty
        /// return null and the call throw; a property that is not a string fails the cast.
        /// </summary>
        private static string Prop(object o, string sName)
        {
            return (string)o.GetType().GetProperty(sName).GetValue(o);
        }

        /// <summary>
        /// Builds an empty instance of the same entity type as o with only iID set. This is the key
        /// form that Get, UpdateByEntity and DeleteByEntity receive here. The type needs a public
        /// parameterless constructor.
        /// </summary>
        private static dynamic ById(object o, string sID)
        {
            dynamic entity = Activator.CreateInstance(o.GetType());
            entity.iID = sID;
            return entity;
        }

        /// <summary>
        /// Queries the database directly, bypassing the services, to get a reference value to
        /// compare with service output.
        /// </summary>
        private static string Scalar(string sSQL)
        {
            return new UsKDbTools().ExecuteSQLScalar(sSQL);
        }

        /// <summary>
        /// Fetches by id through GetEntityByEntity. Id "0" serves as a not-found probe: the
        /// expected result is -1 for it and 0 for any other id.
        /// </summary>
        private static object Get(dynamic svc, object o, string sID)
        {
            APIResult r = svc.GetEntityByEntity(ById(o, sID));
            Assert.Equal(sID == "0" ? -1 : 0, r.result);
            return r.data;
        }

        /// <summary>
        /// 经服务：增加两行，分页排序列表，查询，更新第二行，逻辑删除第一行；返回列表中的第二行
        /// </summary>
        private DataRow Crud(dynamic svc, Func<int, object> fNew, object oSearch, string sProp, bool bOnly = true, bool bSort = true, string sPageSearch = null, bool bDelete = true)
        {
            // The second entity is created only after the first add succeeds. A factory with side
            // effects, such as the list kept by the SystemTools test, therefore sees the adds in
            // order.
            object[] arr = new object[] { fNew(0), null };
            Assert.Equal(0, ((APIResult)svc.AddByEntity((dynamic)arr[0])).result);
            arr[1] = fNew(1);
            Assert.Equal(0, ((APIResult)svc.AddByEntity((dynamic)arr[1])).result);
            // The ids are read from the entities after the adds, so AddByEntity must write the new
            // iID back onto the object it was given.
            string sID1 = Prop(arr[0], "iID"), sID2 = Prop(arr[1], "iID");
            //按id倒序每页1行：第2页是第一行
            PaginationPage pPage = new PaginationPage { sSearch = sPageSearch, sKeyID = "id", sOrder = "desc", iPageSize = bSort ? 1 : 20, iPageIndex = bSort ? 2 : 1 };
            List<string> lst = Col(List(svc, oSearch, pPage), "id");
            // bOnly false is for searches that may also match rows outside this test, so only a
            // lower bound of 2 is checked.
            Assert.True(bOnly ? pPage.iRecordCount == 2 : pPage.iRecordCount >= 2);
            // Ids are sorted numerically before comparing, so row order does not matter when both
            // rows are on one page of 20. With bSort, page 2 of size 1 under id desc holds only
            // the older row. For example, with ids 41 and 42 it holds 41, which is sID1 when the
            // second add got the larger id.
            Assert.Equal(bSort ? new[] { sID1 } : new[] { sID1, sID2 }, lst.OrderBy(s => int.Parse(s)));
            // Reads the second row back by id and checks the chosen property kept its value. The
            // call after it probes id "0" for the -1 result.
            Assert.Equal(Prop(arr[1], sProp), Prop(Get(svc, arr[1], sID2), sProp));
            Get(svc, arr[1], "0");
            //更新
            dynamic entity = ById(arr[1], sID2);
            // The property to change is named only at runtime, so it is set through reflection.
            // The update entity carries just iID and this one value.
            entity.GetType().GetProperty(sProp).SetValue(entity, "u" + sKey);
            Assert.Equal(0, ((APIResult)svc.UpdateByEntity(entity)).result);
            Assert.Equal("u" + sKey, Prop(Get(svc, arr[1], sID2), sProp));
            //逻辑删除
            if (bDelete)
            {
                // Deletion is logical. The row can still be read by id, and its sIsDel becomes
                // "1".
                Assert.Equal(0, ((APIResult)svc.DeleteByEntity(ById(arr[0], sID1))).result);
                Assert.Equal("1", Prop(Get(svc, arr[0], sID1), "sIsDel"));
            }
            // A fresh page with only sSearch set relists all matches. After a delete, the first id
            // must be missing from it.
            DataTable dt = List(svc, oSearch, new PaginationPage { sSearch = sPageSearch });
            lst = Col(dt, "id");
            Assert.True(!bDelete || !lst.Contains(sID1));
            // Returns the second row as listed, so callers can check list-only columns. If that id
            // were absent, IndexOf would give -1 and Rows[-1] would throw.
            return dt.Rows[lst.IndexOf(sID2)];
        }
        #endregion

        [Fact]
        public void SysRunAddConfig_Crud_RefreshesCache()
        {
            TB_SysRunAddConfigService svc = new TB_SysRunAddConfigService();
            DataRow dr = Crud(svc, i => new TB_SysRunAddConfig { sSACID = "c" + sKey + i, sSACName = "n" + sKey, sSACGroup = "1", sSACValue = "{}", sIsEnable = "1" },
                new TB_SysRunAddConfig { sSACName = "n" + sKey, sSACGroup = "1", sIsEnable = "1" }, "sSACValue");
            // The list is expected to show group "1" by its display name and to leave out the
            // sacvalue column.
            Assert.Equal("系统配置", dr["sacgroupname"]);
            Assert.False(dr.Table.Columns.Contains("sacvalue"));
            //缓存已加载后，增加与更新写入缓存
            RunAddConfigCache.CacheGet("K_Web_Config_Basic");
            // The "x" suffix keeps this id apart from the two Crud ids built from the same key,
            // which end in "0" and "1".
            string sSACID = "c" + sKey + "x";
            Assert.Equal(0, svc.AddByEntity(new TB_SysRunAddConfig { sSACID = sSACID, sSACValue = "{\"a\":1}", sIsEnable = "1" }).result);
            Assert.Equal("{\"a\":1}", RunAddConfigCache.CacheGet(sSACID));
            // The row is looked up by sSACID only, to obtain the iID that UpdateByEntity needs.
            TB_SysRunAddConfig entity = (TB_SysRunAddConfig)svc.GetEntityByEntitySQL(new TB_SysRunAddConfig { sSACID = sSACID }).data;
            Assert.Equal(0, svc.UpdateByEntity(new TB_SysRunAddConfig { iID = entity.iID, sSACID = sSACID, sSACValue = "{\"a\":2}" }).result);
            Assert.Equal("{\"a\":2}", RunAddConfigCache.CacheGet(sSACID));
            //重复或空的编号不能增加
            Assert.Equal(-1, svc.AddByEntity(new TB_SysRunAddConfig { sSACID = sSACID, sSACValue = "{}" }).result);
            Assert.Equal(-1, svc.AddByEntity(new TB_SysRunAddConfig { sSACValue = "{}" }).result);
        }

        [Fact]
        public void SysNewsFlux_Crud()
        {
            TB_SysNewsService news = new TB_SysNewsService();
            TB_SysNews entity = new TB_SysNews { sNName = "F" + sKey, sIsEnable = "1" };
            Assert.Equal(0, news.AddByEntity(entity).result);
            //查询：NName在sIsDel；列表不滤isdel，删除由新闻的计数看
            TB_SysNewsFluxService svc = new TB_SysNewsFluxService();
            // bDelete is false, so Crud deletes nothing here. Deletion is checked through the news
            // count at the end. The date filter uses today, the day these rows are created.
            DataRow dr = Crud(svc, i => new TB_SysNewsFlux { sNewsID = entity.iID, sUserID = "00000001", sOID = "o" + i },
                new TB_SysNewsFlux { sIsDel = "F" + sKey, dCreateDate = DateTime.Now.ToString("yyyy-MM-dd") }, "sOID", true, true, null, false);
            Assert.Equal("F" + sKey, dr["nname"]);
            Assert.Equal(Scalar(sAdminName), dr["username"]);
            TB_SysNews oSearch = new TB_SysNews { sNName = "F" + sKey, sCreateBy = "00000001" };
            // ncount counts flux rows of the news for user 00000001. The two Crud rows give 2, and
            // after one is deleted it falls to 1, so deleted flux rows are not counted.
            Assert.Equal(new[] { "2" }, Col(List(news, oSearch), "ncount"));
            Assert.Equal(0, svc.DeleteByEntity(new TB_SysNewsFlux { iID = dr["id"].ToString() }).result);
            Assert.Equal(new[] { "1" }, Col(List(news, oSearch), "ncount"));
        }

        [Fact]
        public void SysSmsCheck_Crud()
        {
            // The search holds bare sKey while the rows store "u"+sKey and "i"+sKey. The count of
            // exactly 2 therefore requires matching on contained text.
            DataRow dr = Crud(new TB_SysSmsCheckService(), i => new TB_SysSmsCheck { sUserID = "u" + sKey, sUserTel = "1390000000" + i, sSmsCode = "123456", sSmsInfo = "i" + sKey, sIsEnable = "1" },
                new TB_SysSmsCheck { sUserID = sKey, sSmsInfo = sKey, sIsEnable = "1" }, "sSmsCode");
            // sIsEnable "1" is listed with the display name "是".
            Assert.Equal("是", dr["isenablename"]);
        }

        [Fact]
        public void SysNews_Crud_CountsReaderFlux()
        {
            TB_SysNewsService svc = new TB_SysNewsService();
            string sDay = DateTime.Now.ToString("yyyy-MM-dd");
            // The names differ by the index suffix, and the search by sKey alone must match both.
            DataRow dr = Crud(svc, i => new TB_SysNews { sNName = "N" + sKey + i, sNInfo = "i", sIsEnable = "1", sNDate = sDay },
                new TB_SysNews { sNName = sKey, sIsEnable = "1", sNDate = sDay }, "sNInfo");
            Assert.Equal("是", dr["isenablename"]);
            //读者的浏览记录计数
            Assert.Equal(0, new TB_SysNewsFluxService().AddByEntity(new TB_SysNewsFlux { sNewsID = dr["id"].ToString(), sUserID = "r" + sKey }).result);
            // With sCreateBy set, ncount counts that reader's flux rows: one for r+sKey, none for
            // the unknown x+sKey.
            Assert.Equal(new[] { "1" }, Col(List(svc, new TB_SysNews { sNName = sKey, sCreateBy = "r" + sKey }), "ncount"));
            Assert.Equal(new[] { "0" }, Col(List(svc, new TB_SysNews { sNName = sKey, sCreateBy = "x" + sKey }), "ncount"));
        }

        [Fact]
        public void SystemButton_Crud_RefusesDuplicateFCode()
        {
            TB_SystemButtonService svc = new TB_SystemButtonService();
            DataRow dr = Crud(svc, i => new TB_SystemButton { sFuncID = "f" + sKey + i, sFuncName = "n" + sKey, sFCode = "c" + sKey + i, sIsEnable = "1" },
                new TB_SystemButton { sFuncName = sKey, sFCode = "c" + sKey, sIsEnable = "1" }, "sFImages");
            Assert.Equal("是", dr["isenablename"]);
            // "c"+sKey+"1" belongs to the second Crud row, which was not deleted, so the add is
            // refused with -1.
            Assert.Equal(-1, svc.AddByEntity(new TB_SystemButton { sFCode = "c" + sKey + "1" }).result);
        }

        [Fact]
        public void SysCollection_Crud_GetByCKey()
        {
            TB_SysCollectionService svc = new TB_SysCollectionService();
            DataRow dr = Crud(svc, i => new TB_SysCollection { sRoleID = "1", sUserID = "c" + sKey, sCKey = "k" + sKey + i, sCType = "t" },
                new TB_SysCollection { sRoleID = "1", sUserID = "c" + sKey, sCKey = "k" + sKey }, "sCType");
            // Lookup is by sCKey alone. The "1" key belongs to the second row, which is also the
            // row Crud returned, so the ids must agree.
            APIResult r = svc.GetEntityByEntitySQL(new TB_SysCollection { sCKey = "k" + sKey + "1" });
            Assert.Equal(dr["id"].ToString(), ((TB_SysCollection)r.data).iID);
        }

        [Fact]
        public void SystemMenu_Add_Crud()
        {
            DataRow dr = Crud(new TB_SystemMenu_AddService(), i => new TB_SystemMenu_Add { sMenuID = "101", sMAName = "m" + sKey, sMAURL = "/u" + i, sMAType = "1" },
                new TB_SystemMenu_Add { sMenuID = "101", sMAName = "m" + sKey, sMAType = "1" }, "sMAURL");
            // menuname is joined from the live menu 101 and compared with a direct query.
            Assert.Equal(Scalar("select menuname from tb_systemmenu where isdel='0' and menuid='101'"), dr["menuname"]);
        }

        [Fact]
        public void UploadFile_Crud_NewFKey()
        {
            TB_UploadFileService svc = new TB_UploadFileService();
            // Empty entities with bOnly false: the search matches every upload row, so only a
            // lower bound on the count holds.
            Crud(svc, i => new TB_UploadFile(), new TB_UploadFile(), "sfkey", false);
            TB_UploadFile entity = new TB_UploadFile();
            Assert.Equal(0, svc.AddByEntity(entity).result);
            // An add without sfkey fills in a 32-character key. A second add with that same key is
            // refused.
            Assert.Equal(32, entity.sfkey.Length);
            Assert.Equal(-1, svc.AddByEntity(new TB_UploadFile { sfkey = entity.sfkey }).result);
        }

        [Fact]
        public void SystemMenuButton_Crud_ButtonsReplaced()
        {
            TB_SystemMenuButtonService svc = new TB_SystemMenuButtonService();
            string sMenuID = "m" + sKey;
            // Rows are found through the page's sSearch text sKey, not through the empty search
            // entity. bDelete is false.
            Crud(svc, i => new TB_SystemMenuButton { sMenuID = sMenuID, sFuncID = "f" + sKey + i, iShowID = i.ToString() },
                new TB_SystemMenuButton(), "iShowID", true, true, sKey, false);
            //菜单的按钮整体替换，按顺序编号
            svc.AddUpdateTB_SystemMenuButton(sMenuID, "x" + sKey + ",y" + sKey);
            // Sorted by showid ascending, the comma list x,y becomes two rows in the given order
            // with showid 1 and 2. The two Crud rows, which also match sKey, no longer appear.
            DataTable dt = List(svc, new TB_SystemMenuButton(), new PaginationPage { sSearch = sKey, sKeyID = "showid", sOrder = "asc" });
            Assert.Equal(new[] { "x" + sKey, "y" + sKey }, Col(dt, "funcid"));
            Assert.Equal(new[] { "1", "2" }, Col(dt, "showid"));
            // A second call replaces the set instead of appending to it. An empty string then
            // leaves no rows.
            svc.AddUpdateTB_SystemMenuButton(sMenuID, "z" + sKey);
            Assert.Equal(new[] { "z" + sKey }, Col(List(svc, new TB_SystemMenuButton(), new PaginationPage { sSearch = sKey }), "funcid"));
            svc.AddUpdateTB_SystemMenuButton(sMenuID, "");
            Assert.Empty(List(svc, new TB_SystemMenuButton(), new PaginationPage { sSearch = sKey }).Rows);
            //菜单编号以反斜杠结尾
            svc.AddUpdateTB_SystemMenuButton(sMenuID + "\\", "x" + sKey);
            // With the backslash-ended menu id, the second call still replaces the first set and
            // leaves only z+sKey.
            svc.AddUpdateTB_SystemMenuButton(sMenuID + "\\", "z" + sKey);
            Assert.Equal(new[] { "z" + sKey }, Col(List(svc, new TB_SystemMenuButton(), new PaginationPage { sSearch = sKey }), "funcid"));
        }

        [Fact]
        public void UserInfoToken_Crud_RefusesDuplicateToken()
        {
            TB_UserInfo_TokenService svc = new TB_UserInfo_TokenService();
            // The search puts the token prefix "t"+sKey in sTokenInfo. The stored token info is
            // only "i", so the match must come from the token column. bSort false lists both rows
            // on one page of 20.
            DataRow dr = Crud(svc, i => new TB_UserInfo_Token { sToken = "t" + sKey + i, sTokenInfo = "i", sUserID = "00000001", sLoginID = "L" + sKey, sLoginType = "1", sExpiresDate = "2099-01-01 00:00:00" },
                new TB_UserInfo_Token { sTokenInfo = "t" + sKey, sLoginID = "L" + sKey }, "sLoginType", true, false);
            Assert.Equal(Scalar(sAdminName), dr["username"]);
            // The second token is still live, so adding it again returns -1.
            Assert.Equal(-1, svc.AddByEntity(new TB_UserInfo_Token { sToken = "t" + sKey + "1" }).result);
        }

        [Fact]
        public void SystemLog_Crud_BothListForms()
        {
            TB_SystemLogService svc = new TB_SystemLogService();
            DataRow dr = Crud(svc, i => new TB_SystemLog { sUserID = "00000001", sOID = "o" + sKey, sLogTitle = "L" + sKey + i, sLogType = "1", sLogModel = "16" },
                new TB_SystemLog { sUserID = "00000001", sLogTitle = sKey, sLogModel = "16" }, "sLogType");
            // Log model "16" is listed with the display name "登录".
            Assert.Equal("登录", dr["lmodelname"]);
            Assert.Equal(Scalar(sAdminName), dr["username"]);
            //第二种列表：只查日志表，按单位
            PaginationPage pPage = new PaginationPage { sMVCOID = "o" + sKey };
            // This overload filters by the unit in pPage.sMVCOID. Crud deleted the first row, so
            // only the second id is expected. The unit x+sKey then gives a count of 0.
            APIResult r = svc.GetList(new UsOtherKey(), new TB_SystemLog { sUserID = "00000001", sLogTitle = sKey }, ref pPage);
            Assert.Equal(new[] { dr["id"].ToString() }, Col((DataTable)r.data, "id"));
            pPage = new PaginationPage { sMVCOID = "x" + sKey };
            svc.GetList(new UsOtherKey(), new TB_SystemLog { sLogTitle = sKey }, ref pPage);
            Assert.Equal(0, pPage.iRecordCount);
        }

        [Fact]
        public void SystemTools_Crud_NewToolsID_EnabledList()
        {
            TB_SystemToolsService svc = new TB_SystemToolsService();
            List<TB_SystemTools> lst = new List<TB_SystemTools>();
            // The factory keeps each entity so the test can read the sToolsID that the add fills
            // in.
            DataRow dr = Crud(svc, i =>
            {
                TB_SystemTools entity = new TB_SystemTools { sTName = "T" + sKey, sMTarget = "_self", sRoleID = "1", sIsEnable = "1", iShowID = i.ToString() };
                lst.Add(entity);
                return entity;
            }, new TB_SystemTools { sTName = "T" + sKey, sMTarget = "_self", sIsEnable = "1" }, "sRoleID");
            Assert.Equal("当前窗口", dr["mtargetname"]);
            // The second add gets a larger numeric tool id than the first.
            Assert.True(int.Parse(lst[1].sToolsID) > int.Parse(lst[0].sToolsID));
            Assert.Equal(-1, svc.AddByEntity(new TB_SystemTools { sToolsID = lst[1].sToolsID }).result);
            //启用的工具：不含已删除与未启用
            Assert.Equal(0, svc.AddByEntity(new TB_SystemTools { sTName = "T" + sKey, sIsEnable = "0" }).result);
            // Of the deleted first row, the live second row and the disabled third row, only the
            // second is expected in the enabled list.
            PaginationPage pPage = new PaginationPage();
            APIResult r = svc.GetList(new UsOtherKey(), new TB_SystemTools { sTName = sKey }, ref pPage);
            Assert.Equal(new[] { lst[1].iID }, Col((DataTable)r.data, "id"));
        }

        [Fact]
        public void UserRole_Crud_NewRoleID()
        {
            TB_UserRoleService svc = new TB_UserRoleService();
            DataRow dr = Crud(svc, i => new TB_UserRole { sRoleName = "R" + sKey, sRoleType = "1", sIsEnable = "1" },
                new TB_UserRole { sRoleName = sKey, sIsEnable = "1" }, "iShowID", true, false);
            // sRoleType "1" is listed as "普通角色". The roleid column holds the id assigned on add,
            // and reusing it is refused.
            Assert.Equal("普通角色", dr["roletypename"]);
            Assert.Equal(-1, svc.AddByEntity(new TB_UserRole { sRoleID = dr["roleid"].ToString() }).result);
        }

        [Fact]
        public void SystemDictionary_Crud_RefusesDuplicateCode()
        {
            TB_SystemDictionaryService svc = new TB_SystemDictionaryService();
            DataRow dr = Crud(svc, i => new TB_SystemDictionary { sCodeID = "c" + i, sCodeName = "n" + sKey, sCodeOf = "of" + sKey, sCodeType = "t", sCodeState = "1", sIsEnable = "1" },
                new TB_SystemDictionary { sCodeName = sKey, sCodeOf = "of" + sKey, sCodeState = "1", sIsEnable = "1" }, "iShowID");
            Assert.Equal("是", dr["codestatename"]);
            // c1 under the same sCodeOf belongs to the live second row and is refused. c0 belonged
            // to the deleted first row, so adding it again returns 0.
            Assert.Equal(-1, svc.AddByEntity(new TB_SystemDictionary { sCodeID = "c1", sCodeOf = "of" + sKey }).result);
            //已删除的编码可再增加
            Assert.Equal(0, svc.AddByEntity(new TB_SystemDictionary { sCodeID = "c0", sCodeOf = "of" + sKey }).result);
        }

        [Fact]
        public void SysDepartment_Crud_NewDepID_ParentName()
        {
            TB_SysDepartmentService svc = new TB_SysDepartmentService();
            DataRow dr = Crud(svc, i => new TB_SysDepartment { sDepName = "D" + sKey, sParentID = "p" + sKey, sDepType = "2" },
                new TB_SysDepartment { sDepName = sKey, sParentID = "p" + sKey, sDepType = "2" }, "sDepInfo");
            string sDepID = dr["depid"].ToString();
            Assert.Equal("部门", dr["deptypename"]);
            // ucount is 0 because no users belong to the new department. Its assigned depid cannot
            // be added again.
            Assert.Equal("0", dr["ucount"].ToString());
            Assert.Equal(-1, svc.AddByEntity(new TB_SysDepartment { sDepID = sDepID }).result);
            //上级名称：上级部门，无上级时为单位名称
            TB_SysDepartment child = new TB_SysDepartment { sDepName = "C" + sKey, sParentID = sDepID, sDepType = "2" };
            // The child's parent is the department returned by Crud, so parentname resolves to
            // "D"+sKey.
            Assert.Equal(0, svc.AddByEntity(child).result);
            APIResult r = svc.V5_GetEntityByEntityObj(new TB_SysDepartment { iID = child.iID });
            Assert.Equal("D" + sKey, ((Dictionary<string, string>)r.data)["parentname"]);
            r = svc.V5_GetEntityByEntityObj(new TB_SysDepartment { iID = dr["id"].ToString() });
            // The top department's parent "p"+sKey is no department, so its parentname falls back
            // to oname from the basic web config.
            Assert.Equal(KBasicConfigTools.KIOP_K_Web_Config_Config().oname, ((Dictionary<string, string>)r.data)["parentname"]);
        }

        [Fact]
        public void SystemMenu_Crud_NewMenuID_Buttons()
        {
            TB_SystemMenuService svc = new TB_SystemMenuService();
            DataRow dr = Crud(svc, i => new TB_SystemMenu { sMenuName = "M" + sKey, sParentID = "p" + sKey, sIsEnable = "1", sMTarget = "_self", sMNURL = "/m" + sKey, sMenuButton = "add,edit" },
                new TB_SystemMenu { sMenuName = sKey, sParentID = "p" + sKey, sIsEnable = "1", sMTarget = "_self", sMNURL = sKey }, "sMToolTip");
            string sMenuID = dr["menuid"].ToString();
            // int.Parse throws unless the assigned menu id is numeric, and that is the check.
            int.Parse(sMenuID);
            Assert.Equal(32, dr["mguid"].ToString().Length);
            // Reads live button ids joined in showid order. sMenuButton "add,edit" on add becomes
            // two button rows, and an update with "delete" replaces them.
            string sButtons = "select group_concat(funcid order by showid) from tb_systemmenubutton where isdel='0' and menuid='" + sMenuID + "'";
            Assert.Equal("add,edit", Scalar(sButtons));
            Assert.Equal(0, svc.UpdateByEntity(new TB_SystemMenu { iID = dr["id"].ToString(), sMenuID = sMenuID, sMenuButton = "delete" }).result);
            Assert.Equal("delete", Scalar(sButtons));
            Assert.Equal(-1, svc.AddByEntity(new TB_SystemMenu { sMenuID = sMenuID }).result);
            //上级菜单名称
            TB_SystemMenu child = new TB_SystemMenu { sMenuName = "C" + sKey, sParentID = sMenuID, sIsEnable = "1" };
            Assert.Equal(0, svc.AddByEntity(child).result);
            // A child added without sMenuID gets its own new id.
            Assert.NotEqual(sMenuID, child.sMenuID);
            APIResult r = svc.V5_GetEntityByEntityObj(new TB_SystemMenu { iID = child.iID });
            Assert.Equal("M" + sKey, ((Dictionary<string, string>)r.data)["parentname"]);
        }

        [Fact]
        public void AutoID_Crud_RefusesDuplicateAutoID()
        {
            TB_AutoIDService svc = new TB_AutoIDService();
            Crud(svc, i => new TB_AutoID { sAutoID = "A" + sKey + i, sAutoName = "n" + sKey, sAutoAdd = "1", iAutoValue = "10", sAutoInfo = "i" },
                new TB_AutoID { sAutoID = "A" + sKey, sAutoName = "n" + sKey, sAutoAdd = "1" }, "iAutoValue");
            // The second row's id is still live, so the duplicate is refused.
            Assert.Equal(-1, svc.AddByEntity(new TB_AutoID { sAutoID = "A" + sKey + "1" }).result);
        }

        [Fact]
        public void UserInfoBind_Crud_BindAddDelete()
        {
            TB_UserInfoBindService svc = new TB_UserInfoBindService();
            string sUserID = "b" + sKey;
            TB_UserInfoBind oSearch = new TB_UserInfoBind { sUserID = sUserID, sSSOUserID = "s" + sKey, sIsEnable = "1", sIsDel = "0" };
            // The two rows bind types 1 and 2. Crud deletes the type-1 row, which is why
            // NUser_UserIsBind for type 1 is false below, and the returned type-2 row is listed as
            // "微信".
            DataRow dr = Crud(svc, i => new TB_UserInfoBind { sUserID = sUserID, sBindSSOType = (i + 1).ToString(), sSSOUserID = "s" + sKey, sIsEnable = "1" },
                oSearch, "sSSOUserName");
            Assert.Equal("微信", dr["bindssotypename"]);
            Assert.False(svc.NUser_UserIsBind(new TB_UserInfoBind { sUserID = sUserID, sBindSSOType = "1" }));
            //已绑定不再绑定；绑定与解绑
            Assert.Equal(-1, svc.NUser_UserBindAdd(new TB_UserInfoBind { sUserID = sUserID, sBindSSOType = "2" }));
            // Type 2 is still bound by the second Crud row, so binding it again returned -1. Type
            // 3 is free and can be bound and unbound.
            TB_UserInfoBind bind = new TB_UserInfoBind { sUserID = sUserID, sBindSSOType = "3", sIsEnable = "1" };
            Assert.Equal(0, svc.NUser_UserBindAdd(bind));
            Assert.True(svc.NUser_UserIsBind(bind));
            Assert.Equal(0, svc.NUser_UserBindDelete(bind));
            Assert.False(svc.NUser_UserIsBind(bind));
            //增加同一用户同一类型：替换原绑定
            Assert.Equal(0, svc.AddByEntity(new TB_UserInfoBind { sUserID = sUserID, sBindSSOType = "2", sSSOUserID = "s" + sKey, sIsEnable = "1" }).result);
            // Adding type 2 again for the same user replaces the Crud row: one row remains, and
            // its id differs from the returned row.
            List<string> lst = Col(List(svc, oSearch), "id");
            Assert.Single(lst);
            Assert.NotEqual(dr["id"].ToString(), lst[0]);
        }

        [Fact]
        public void BaseServiceV2_UsGetEGID()
        {
            string sOID = "o" + sKey, sUserID = "u" + sKey;
            // Seeds two event groups for one unit. E1 lists the user in fuserid, E2 does not.
            Assert.Equal(0, new UsKDbTools().ExecuteSQL("insert into tb_eventgroupsetting(egid,fuserid,oid) values('E1" + sKey + "','x," + sUserID + "','" + sOID
                + "'),('E2" + sKey + "','x','" + sOID + "')"));
            BaseServiceV2 svc = new BaseServiceV2();
            // Shared start of the returned SQL fragment: the user's own rows or rows of the listed
            // event groups.
            string sHead = " and (UserID='" + sUserID + "' or EGID IN (";
            //管理：单位的全部；运营：用户有权的；前台：无
            Assert.Equal(sHead + "'E1" + sKey + "','E2" + sKey + "'))", svc.UsGetEGID(sOID, sUserID, "1"));
            Assert.Equal(sHead + "'E1" + sKey + "'))", svc.UsGetEGID(sOID, sUserID, UserType.UserYunOprUser));
            Assert.Equal(sHead + "'-1'))", svc.UsGetEGID(sOID, sUserID, UserType.UserYunFrontUser));
            // A unit with no group rows yields '0000' in the IN list.
            Assert.Equal(" and (UserID='n" + sKey + "' or EGID IN ('0000'))", svc.UsGetEGID("n" + sKey, "n" + sKey, "1"));
        }

        [Theory]
        [InlineData("192.168.1.1", true)]
        [InlineData("256.1.1.1", false)]
        [InlineData("1.2.3", false)]
        [InlineData(null, false)]
        public void BaseServiceV2_UsToolsIsUserIP(string sIP, bool bIP)
        {
            // Cases are an in-range four-part address, an octet over 255, only three parts, and
            // null. Null is expected to give false rather than throw.
            Assert.Equal(bIP, new BaseServiceV2().UsToolsIsUserIP(sIP));
        }

        [Fact]
        public void BaseServiceV2_DeleteByEntity()
        {
            TB_SysNewsService news = new TB_SysNewsService();
            TB_SysNews n1 = new TB_SysNews { sNName = "V" + sKey }, n2 = new TB_SysNews { sNName = "V" + sKey };
            Assert.Equal(0, news.AddByEntity(n1).result);
            Assert.Equal(0, news.AddByEntity(n2).result);
            BaseServiceV2 svc = new BaseServiceV2();
            // Takes a table name and a comma-separated id list, then marks both rows deleted. An
            // unknown table returns 1.
            Assert.Equal(0, svc.DeleteByEntity("tb_sysnews", n1.iID + "," + n2.iID));
            Assert.Equal("1", ((TB_SysNews)news.GetEntityByEntity(new TB_SysNews { iID = n1.iID }).data).sIsDel);
            Assert.Equal("1", ((TB_SysNews)news.GetEntityByEntity(new TB_SysNews { iID = n2.iID }).data).sIsDel);
            Assert.Equal(1, svc.DeleteByEntity("tb_none" + sKey, "1"));
        }

        [Fact]
        public void BaseServiceV2_UsRemove_SkySortInit()
        {
            BaseServiceV2 svc = new BaseServiceV2();
            PaginationPage pPage = new PaginationPage { dt = new DataTable() };
            pPage.dt.Columns.Add("RowNumber");
            pPage.dt.Columns.Add("id");
            // With -1 the RowNumber column stays. With 0 it is dropped while the other columns
            // remain.
            svc.UsRemove(-1, ref pPage);
            Assert.True(pPage.dt.Columns.Contains("RowNumber"));
            svc.UsRemove(0, ref pPage);
            Assert.False(pPage.dt.Columns.Contains("RowNumber"));
            Assert.True(pPage.dt.Columns.Contains("id"));
            //默认按id倒序，已给的不变
            svc.SkySortInit(ref pPage);
            Assert.Equal(new[] { "id", "desc" }, new[] { pPage.sKeyID, pPage.sOrder });
            pPage = new PaginationPage { sKeyID = "showid", sOrder = "asc" };
            svc.SkySortInit(ref pPage);
            Assert.Equal(new[] { "showid", "asc" }, new[] { pPage.sKeyID, pPage.sOrder });
        }
    }
}
