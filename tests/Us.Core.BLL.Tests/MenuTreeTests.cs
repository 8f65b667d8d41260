/*
 * Tests the tree, sort and suggestion features of the menu, dictionary, department and role
 * services, plus the dashboard figures. Each test inserts rows with raw SQL and checks the shapes
 * the services return. Every inserted id and name contains the per-test prefix P: Sql and One fill
 * {0} with it, One strips it from results, Mine keeps only list items whose field contains it, and
 * Ids joins a field with P removed. This lets expectations be written as short names such as A,B
 * while unrelated rows in shared tables are ignored. Menus, Groups, Dicts, Roles and Nics build
 * fixtures for the tests that call them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Us.Core.BLL.cyteno;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Xunit;

namespace Us.Core.BLL.Tests
{
    public class MenuTreeTests
    {
        /// <summary>
        /// A fresh value per test instance. It is 't' plus lowercase hex, so lowercasing by a
        /// service leaves it unchanged, which the expected url in
        /// LayUIMenu_ItemsCarryButtonsTargetAndUrl relies on.
        /// </summary>
        private readonly string P = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly IDbTools db = new UsKDbTools();
        private readonly TB_SystemMenuService M = new TB_SystemMenuService();

        public MenuTreeTests() { TestInit.Start(); }

        /// <summary>
        /// Each fixture statement must report 0, so a failed insert stops the test at once instead
        /// of surfacing later as a wrong tree.
        /// </summary>
        private void Sql(string s) { Assert.Equal(0, db.ExecuteSQL(string.Format(s, P))); }
        /// <summary>
        /// Removing P lets expectations be written as 'A/C/2' instead of with the prefix.
        /// </summary>
        private string One(string s) { return db.ExecuteSQLScalar(string.Format(s, P)).Replace(P, ""); }
        private static UsOtherKey K(UsEnumOtherKey k, object o = null) { return new UsOtherKey { Key = k, oKey = o }; }
        /// <summary>
        /// Casts the service data to List&lt;T&gt; and keeps only this test's items, which matters
        /// where a service returns every row of a table.
        /// </summary>
        private List<T> Mine<T>(object o, Func<T, string> f) { return ((List<T>)o).Where(x => f(x).Contains(P)).ToList(); }
        private string Ids<T>(IEnumerable<T> lst, Func<T, string> f) { return string.Join(",", lst.Select(x => f(x).Replace(P, ""))); }

        /// <summary>A(顶级,'#') B(A下) C(不在角色) D(停用); 角色 {0}r 有 A,B,D</summary>
        private void Menus()
        {
            // A points at '#' and lists buttons b1,b2. The role grants b1 on A and holds funcid
            // ',add,modify,' on B. A and D are open, D is disabled, and only A and B have mguid
            // values.
            Sql(@"insert into tb_systemmenu(menuid,menuname,parentid,showid,isenable,mtarget,mnurl,larryicon,menubutton,isopen,mguid) values
('{0}A','{0}A','0',1,'1','_self','#','ia','{0}b1,{0}b2','1','g-{0}A'),('{0}B','{0}B','{0}A',2,'1','_blank','/b.html','','','0','g-{0}B'),
('{0}C','{0}C','0',3,'1','_self','/c.html','','','0',''),('{0}D','{0}D','0',4,'0','_self','/d.html','','','1','');
insert into tb_userrolemenu(roleid,menuid,showid,funcid) values('{0}r','{0}A',1,'{0}b1'),('{0}r','{0}B',2,',add,modify,'),('{0}r','{0}D',3,'');
insert into tb_systembutton(funcid,funcname,fimages,fcode,isenable,showid) values('{0}b1','n1','i1','{0}B1','1',1),('{0}b2','n2','i2','{0}B2','1',2)");
        }

        [Fact]
        public void MenuButtonHTML_ListsEnabledButtonsAsCheckboxes()
        {
            Sql("insert into tb_systembutton(funcid,funcname,fcode,isenable,showid) values('{0}x','X{0}','{0}X','1',1),('{0}y','Y{0}','{0}Y','0',1)");
            // Calls the menu service's other-key dispatch with no payload.
            string s = M.UsOther(K(UsEnumOtherKey.MenuButtonHTML)).msg;
            Assert.StartsWith("<ul class='ulkinfo'>", s);
            // Each enabled button becomes a checkbox named by its funcid and titled by its
            // funcname; the disabled button y is left out.
            Assert.Contains("<li><input type=\"checkbox\" name=\"" + P + "x\" title=\"X" + P + "\" ></li>", s);
            Assert.DoesNotContain("Y" + P, s);
        }

        [Theory]
        [InlineData(UsEnumOtherKey.ZTreeSelectLoad, "A,B", "")]
        [InlineData(UsEnumOtherKey.ZTreeSelect2Load, "A,B", "A")]
        [InlineData(UsEnumOtherKey.ZTreeSelectLoadMove, "A,B,C", "")]
        [InlineData(UsEnumOtherKey.MoveTree, "A,B,C,D", "")]
        public void MenuTreeSelect_FiltersByRoleAndEnabled(UsEnumOtherKey k, string sIds, string sNoCheck)
        {
            Menus();
            // The key carries the role id, and the name filter P limits the tree to this fixture.
            List<ZtreeItemV> lst = (List<ZtreeItemV>)M.UsEditTreeSelect(
                K(k, P + "r"), new TB_SystemMenu { sMenuName = P }).data;
            // ZTreeSelectLoad and ZTreeSelect2Load give the role's enabled menus A,B (C is not
            // granted, D is disabled), and ZTreeSelect2Load also sets nocheck on A.
            // ZTreeSelectLoadMove gives all enabled menus A,B,C, and MoveTree gives all four.
            Assert.Equal(sIds, Ids(lst, x => x.id));
            Assert.Equal(sNoCheck, Ids(lst.Where(x => x.nocheck), x => x.id));
            // In every mode the first node is open, sits at root pId 0 and carries the table's
            // numeric id in _id.
            Assert.True(lst[0].open);
            Assert.Equal("0", lst[0].pId);
            Assert.Equal(One("select id from tb_systemmenu where menuid='{0}A'"), lst[0]._id);
        }

        [Fact]
        public void MenuTreeMoveSave_SetsParentAndOrder()
        {
            Menus();
            // The order of cid sets the new showid: B, listed first, gets 1 and A gets 2, both
            // under C; C keeps parent 0 and showid 3.
            APIResult r = M.UsEditTreeMoveSave(new ZtreeMoveSaveEntity { pid = P + "C", cid = P + "B," + P + "A" });
            Assert.Equal(K_I18N_Basic.i18n.common.HTML_Save_Success, r.msg);
            Assert.Equal("A/C/2,B/C/1,C/0/3", One("select group_concat(concat(menuid,'/',parentid,'/',showid) order by menuid) from tb_systemmenu where menuid in('{0}A','{0}B','{0}C')"));
        }

        private string Tree(List<IKN_LayUI_Item> lst)
        {
            // Renders ids with P removed and children in brackets, so A with child B reads A[B].
            return string.Join(",", lst.Select(x => x.id.Replace(P, "") + (x.children == null ? "" : "[" + Tree(x.children) + "]")));
        }

        [Theory]
        [InlineData("", "", "A[B]")]
        [InlineData(",B,", "", "")]
        [InlineData("", "app", "A")]
        public void LayUIMenu_RoleTreeNarrowedBySelectionAndApp(string sSel, string sApp, string sTree)
        {
            Menus();
            Sql("insert into tb_ssoapp(appid,treeid) values('{0}app','{0}A')");
            // The selection is a comma-wrapped list of menu ids; AppID is null when no app is
            // wanted, and the app row points at tree A.
            IKN_Menu_Para para = new IKN_Menu_Para { iType = "2", sRoleID = P + "r", sProductListID = sSel.Replace("B", P + "B"), AppID = sApp == "" ? null : P + sApp };
            List<IKN_LayUI_Item> lst = (List<IKN_LayUI_Item>)M.GetLayUIMenu(para).data;
            // Without narrowing the result is the full role tree A[B]; selecting only B yields an
            // empty tree; the app limits it to A with no children.
            Assert.Equal(sTree, Tree(lst));
        }

        [Fact]
        public void LayUIMenu_SelectedIdHoldingTheRolePlaceholderDigits()
        {
            // A menu whose id ends in the digits 1001, granted to the role.
            Sql("insert into tb_systemmenu(menuid,menuname,parentid,showid,isenable) values('{0}1001','x','0',1,'1');insert into tb_userrolemenu(roleid,menuid,showid) values('{0}r','{0}1001',1)");
            IKN_Menu_Para para = new IKN_Menu_Para { iType = "2", sRoleID = P + "r", sProductListID = P + "1001" };
            // Selecting that id returns it as the only top-level item.
            Assert.Equal("1001", Tree((List<IKN_LayUI_Item>)M.GetLayUIMenu(para).data));
        }

        [Fact]
        public void LayUIMenu_ItemsCarryButtonsTargetAndUrl()
        {
            Menus();
            // An empty role id yields null data, not an empty list.
            Assert.Null(M.GetLayUIMenu(new IKN_Menu_Para { iType = "2", sRoleID = "" }).data);
            IKN_LayUI_Item a = ((List<IKN_LayUI_Item>)M.GetLayUIMenu(new IKN_Menu_Para { iType = "2", sRoleID = P + "r" }).data)[0];
            IKN_LayUI_Item b = a.children[0];
            // func comes from the role's funcid. A's b1 is kept as stored, while B's
            // ',add,modify,' loses its edge commas and shows modify as update.
            Assert.Equal(P + "b1", a.func);
            // The url is mnurl, then menuid built from mguid 'g-{P}A' with the hyphen dropped and
            // lowercased, then larryicon as icon.
            Assert.Equal("#?menuid=g" + P + "a&icon=ia", a.url);
            Assert.Equal("add,update", b.func);
            // t joins the target, without its underscore, to the menu id.
            Assert.Equal("blank" + P + "B", b.t);
        }

        [Fact]
        public void ZtreeMenuEdit_AllMenusWithOpenState()
        {
            Menus();
            // The edit tree lists every menu, including the disabled D.
            List<ZtreeItemICON> lst = Mine<ZtreeItemICON>(M.GetKN_ZtreeMenuEdit().data, x => x.id);
            Assert.Equal("A,B,C,D", Ids(lst, x => x.id));
            // open follows isopen: A and D were inserted with 1.
            Assert.Equal("A,D", Ids(lst.Where(x => x.open), x => x.id));
            // usicon carries larryicon, and B's parent is A.
            Assert.Equal("ia", lst[0].usicon);
            Assert.Equal("A", lst[1].pId.Replace(P, ""));
        }

        [Fact]
        public void ZtreeMenuPowerKey7_ChecksRoleMenusAndMarksItsButtons()
        {
            Menus();
            // Sorting by id puts A,B,C in order, since all share P.
            List<KIOP_SystemMenu_Config> lst = Mine<KIOP_SystemMenu_Config>(M.GetKN_ZtreeMenuPower_Key7(new IKN_Menu_Para { sRoleID = P + "r" }).data, x => x.id)
                .OrderBy(x => x.id).ToList();
            // Menus the role holds are checked, C appears unchecked, and the disabled D does not
            // appear.
            Assert.Equal("A:true,B:true,C:false", Ids(lst, x => x.id + ":" + x.ischeck));
            // Each of a menu's buttons becomes a button element. The one the role grants (b1)
            // carries the usbutton class and the menu id, while b2 has an empty class slot.
            Assert.Contains("layui-btn-sm usbutton' type='button' pid='" + P + "b1' mid='" + P + "A'", lst[0].btn);
            Assert.Contains("layui-btn-sm ' type='button' pid='" + P + "b2'", lst[0].btn);
            // A menu with no menubutton gets an empty string.
            Assert.Equal("", lst[2].btn);
        }

        [Fact]
        public void ZtreeMenuSSOKey6_EnabledMenusOpen()
        {
            Menus();
            // The SSO tree lists enabled menus only and opens every node regardless of isopen.
            List<ZtreeItemICON> lst = Mine<ZtreeItemICON>(M.GetKN_ZtreeMenuSSO_Key6(new IKN_Menu_Para()).data, x => x.id);
            Assert.Equal("A,B,C", Ids(lst, x => x.id));
            Assert.True(lst.All(x => x.open));
        }

        /// <summary>
        /// g1 is top-level and g2 sits under g1.
        /// </summary>
        private void Groups() { Sql("insert into tb_systemdictionarygroup(codeof,codeofname,parentid,showid) values('{0}g1','G1','0',1),('{0}g2','G2','{0}g1',2)"); }

        [Fact]
        public void DictionaryOne_GroupTreeMarksParents()
        {
            Groups();
            List<ZtreeItemICON> lst = Mine<ZtreeItemICON>(new TB_SystemDictionaryService().UsOther(K(UsEnumOtherKey.One)).data, x => x.id);
            // The parent g1 gets the icon value and the childless g2 gets none; pId and name come
            // from parentid and codeofname.
            Assert.Equal("g1:0:G1:&#xe67f;,g2:g1:G2:", Ids(lst, x => x.id + ":" + x.pId + ":" + x.name + ":" + x.usicon));
        }

        [Fact]
        public void DictionaryTwo_MovesGroups()
        {
            Groups();
            // The order of sCurrentID sets showid under the given parent: g2 becomes 1 and g1
            // becomes 2, both moved to root 0.
            APIResult r = new TB_SystemDictionaryService().UsOther(K(UsEnumOtherKey.Two, new KCore_UserMenu_Add { sParentID = "0", sCurrentID = P + "g2," + P + "g1" }));
            Assert.Equal(0, r.result);
            Assert.Equal("g1/0/2,g2/0/1", One("select group_concat(concat(codeof,'/',parentid,'/',showid) order by codeof) from tb_systemdictionarygroup where codeof like '{0}%'"));
        }

        private string[] Dicts()
        {
            // Row 3 is marked deleted; the returned ids are the two live rows in codeid order, so
            // ids[0] is codeid 1 and ids[1] is codeid 2.
            Sql("insert into tb_systemdictionary(codeid,codename,codeof,showid,isenable,isdel) values('1','x1','{0}c',2,'1','0'),('2','x2','{0}c',1,'1','0'),('3','x3','{0}c',0,'1','1')");
            return One("select group_concat(id order by codeid) from tb_systemdictionary where codeof='{0}c' and isdel='0'").Split(',');
        }

        [Fact]
        public void DictionaryThree_SortListByShowID()
        {
            string[] ids = Dicts();
            string s = new TB_SystemDictionaryService().UsOther(K(UsEnumOtherKey.Three, new KCore_SystemDictionary_Add { sCodeOf = P + "c" })).msg;
            // Live rows are ordered by showid (x2 at 1 before x1 at 2), each li is keyed by table
            // id and ends with CRLF, and the deleted x3 is left out.
            Assert.Equal("<li key=\"" + ids[1] + "\">x2</li>\r\n<li key=\"" + ids[0] + "\">x1</li>\r\n", s);
            // A name with HTML special characters checks that the output is encoded.
            Sql("insert into tb_systemdictionary(codeid,codename,codeof) values('4','R&D <1>','{0}e')");
            s = new TB_SystemDictionaryService().UsOther(K(UsEnumOtherKey.Three, new KCore_SystemDictionary_Add { sCodeOf = P + "e" })).msg;
            Assert.EndsWith("\">R&amp;D &lt;1&gt;</li>\r\n", s);
        }

        [Fact]
        public void DictionaryFour_SavesSortOrder()
        {
            string[] ids = Dicts();
            // Position in sValue becomes showid: codeid 1 gets 1 and codeid 2 gets 2.
            new TB_SystemDictionaryService().UsOther(K(UsEnumOtherKey.Four, new KCore_SystemDictionary_Add { sValue = ids[0] + "," + ids[1] }));
            Assert.Equal("1:1,2:2", One("select group_concat(concat(codeid,':',showid) order by codeid) from tb_systemdictionary where codeof='{0}c' and isdel='0'"));
        }

        [Theory]
        [InlineData(UsEnumOtherKey.ZTreeSelectLoad, "", "0,x,y")]
        [InlineData(UsEnumOtherKey.MoveTree, "", "0,x")]
        [InlineData(UsEnumOtherKey.ZTreeSelectLoad, "none", "0")]
        public void DepartmentTreeSelect_RootThenDepartments(UsEnumOtherKey k, string sSearch, string sIds)
        {
            // y sits under x.
            Sql("insert into tb_sysdepartment(depid,depname,parentid,showid,deptype) values('{0}x','{0}X','0',1,'1'),('{0}y','{0}Y','{0}x',2,'1')");
            List<ZtreeItemV> lst = (List<ZtreeItemV>)new TB_SysDepartmentService().UsEditTreeSelect(K(k), new TB_SysDepartment { sDepName = sSearch + P }).data;
            // ZTreeSelectLoad lists root 0, then x and y; MoveTree lists the root and x only; a
            // search matching no department leaves just the root.
            Assert.Equal(sIds, Ids(lst, x => x.id));
            // The root node is named after the configured oname.
            Assert.Equal(KBasicConfigTools.KIOP_K_Web_Config_Config().oname, lst[0].name);
            Assert.True(lst.All(x => x.open));
        }

        [Fact]
        public void DepartmentTreeMoveSave_SetsParentAndOrder()
        {
            Sql("insert into tb_sysdepartment(depid,depname,parentid,showid) values('{0}x','X','0',1),('{0}y','Y','{0}x',2)");
            // The same cid-order rule applies: y becomes 1 and x becomes 2, both at root.
            APIResult r = new TB_SysDepartmentService().UsEditTreeMoveSave(new ZtreeMoveSaveEntity { pid = "0", cid = P + "y," + P + "x" });
            Assert.Equal(UsConst.sHTMLSaveSuccessstr, r.msg);
            Assert.Equal("x/0/2,y/0/1", One("select group_concat(concat(depid,'/',parentid,'/',showid) order by depid) from tb_sysdepartment where depid like '{0}%'"));
        }

        [Theory]
        [InlineData("M1,M2", "M1#Add,M1#Del,M3#Edit", "m1:1:add,del|m2:2:|m3:3:edit")]
        [InlineData("", "", "")]
        public void SetSystemMenuRoleID_ReplacesRoleMenus(string sMenu, string sButton, string sRows)
        {
            // This row must vanish, showing the role's menus are replaced rather than merged.
            Sql("insert into tb_userrolemenu(roleid,menuid,showid,funcid) values('{0}r','{0}old',1,'add')");
            // Replacing M with P plus m both prefixes the ids and lowercases them, so M1#Add
            // targets menu {P}m1.
            APIResult r = new TB_UserRoleService().UsOther(K(UsEnumOtherKey.SetSystemMenuRoleID,
                new KCore_UserRole_Add { sRoleID = P + "r", sMenuID = sMenu.Replace("M", P + "m"), sButtonID = sButton.Replace("M", P + "m") }));
            Assert.Equal(0, r.result);
            // Menus get showid by position, and each menu#Button pair adds that button,
            // lowercased, to the menu's funcid list. m3, named only among the buttons, still gets
            // a row with showid 3. Empty lists leave the role with no rows.
            Assert.Equal(sRows, One("select group_concat(concat(menuid,':',showid,':',funcid) order by menuid separator '|') from tb_userrolemenu where isdel='0' and roleid='{0}r'"));
        }

        private string[] Roles()
        {
            // Role 3 is disabled; ids come back in roleid order, so ids[0] is role 1 and ids[1] is
            // role 2.
            Sql("insert into tb_userrole(roleid,rolename,isenable,showid) values('{0}1','N1{0}','1',2),('{0}2','N2{0}','1',1),('{0}3','N3{0}','0',0)");
            return One("select group_concat(id order by roleid) from tb_userrole where roleid like '{0}%'").Split(',');
        }

        [Fact]
        public void RoleSort_ListsEnabledRolesByShowID()
        {
            string[] ids = Roles();
            string s = new TB_UserRoleService().UsKEditSort(new UsKSortPara()).data.ToString();
            int i2 = s.IndexOf("<li key=\"" + ids[1] + "\">N2" + P + "</li>"), i1 = s.IndexOf("<li key=\"" + ids[0] + "\">N1" + P + "</li>");
            // Enabled roles are listed by showid, so N2 (showid 1) precedes N1 (showid 2); the
            // disabled N3 is absent.
            Assert.True(i2 >= 0 && i1 > i2);
            Assert.DoesNotContain("N3" + P, s);
        }

        [Fact]
        public void RoleSortSave_WritesShowID()
        {
            string[] ids = Roles();
            // Position in value sets showid: role 2 gets 1 and role 1 gets 2.
            APIResult r = new TB_UserRoleService().UsKEditSortSave(new UsKSortPara { value = ids[1] + "," + ids[0] });
            Assert.Equal(UsConst.sHTMLSaveSuccessstr, r.msg);
            Assert.Equal("1:2,2:1", One("select group_concat(concat(roleid,':',showid) order by roleid) from tb_userrole where roleid in('{0}1','{0}2')"));
        }

        private List<KSuggestion_Item> Suggest(int iType, string sKey, string sSearch)
        {
            KSuggestionMain m = new KSuggestionMain { data = new KSuggestion_Para { key = sKey, search = sSearch } };
            KSuggestionMainService svc = new KSuggestionMainService();
            // 1 selects the dictionary suggestion, 2 the user one, and any other value the select
            // one; results are filtered to values containing P.
            APIResult r = iType == 1 ? svc.GetDictSuggestion(m, null) : iType == 2 ? svc.GetUserSuggestion(m, null) : svc.GetSelectSuggestion(m, null);
            return Mine<KSuggestion_Item>(r.data, x => x.v);
        }

        [Fact]
        public void DictSuggestion_EnabledRowsByShowID()
        {
            Sql("insert into tb_systemdictionary(codeid,codename,codeof,showid,isenable) values('1','y{0}','{0}s',2,'1'),('2','z{0}','{0}s',1,'1'),('3','w{0}','{0}s',0,'0')");
            // Enabled entries of the key's dictionary come in showid order: codeid 2 (z, showid 1)
            // before codeid 1 (y, showid 2), and the disabled w is dropped. k is codeid and v is
            // codename.
            Assert.Equal("2:z,1:y", Ids(Suggest(1, P + "s", null), x => x.k + ":" + x.v));
        }

        private void Nics()
        {
            // The user's nickname n also exists as a dictionary entry, while d exists only in the
            // dictionary.
            Sql(@"insert into tb_userinfo(userid,loginid,username,usernic) values('{0}u','{0}u','u','n{0}');
insert into tb_systemdictionary(codeid,codename,codeof,showid,isenable) values('{0}1','n{0}','usernic',1,'1'),('{0}2','d{0}','usernic',2,'1')");
        }

        [Fact]
        public void UserSuggestion_UserValuesThenNewDictValues()
        {
            Nics();
            // User values come first with k equal to v. Dictionary values follow only when not
            // already present, so n appears once and d keeps its codeid as k.
            Assert.Equal("n:n,2:d", Ids(Suggest(2, "usernic", null), x => x.k + ":" + x.v));
        }

        [Theory]
        [InlineData("", "n,d")]
        [InlineData("d", "d")]
        [InlineData("zz", "")]
        public void SelectSuggestion_KeepsMatchesOfSearch(string sSearch, string sExpect)
        {
            Nics();
            // Matching uses the search text, which includes P: an empty prefix keeps n and d, 'd'
            // keeps d, and 'zz' keeps nothing.
            Assert.Equal(sExpect, Ids(Suggest(3, "usernic", sSearch + P), x => x.v));
        }

        private APIResult Analy(string sType, string sStart, string sEnd)
        {
            // ustype 1 asks for totals and 2 for the per-day series between usdates and usdatee.
            return new DashboardIndexService().GetAnaly(K(UsEnumOtherKey.One, new Us_DashboardInfo_Para { ustype = sType, usdates = sStart, usdatee = sEnd }));
        }

        [Fact]
        public void DashboardSum_CountsRows()
        {
            DataTable dt = (DataTable)Analy("1", null, null).data;
            // Totals exclude deleted rows, matching counts of isdel 0 taken directly.
            Assert.Equal(One("select count(*) from tb_userinfo where isdel='0'"), dt.Rows[0]["usercount"].ToString());
            Assert.Equal(One("select count(*) from tb_sysdepartment where isdel='0'"), dt.Rows[0]["depcount"].ToString());
        }

        [Theory]
        [InlineData("19710301", "19710303", "1971-03-01,1971-03-02,1971-03-03", "2,0,0", "0,0,1")]
        [InlineData("19710310", "19710311", "1971-03-10,1971-03-11", "0,0", "0,0")]
        public void DashboardOpr_LoginAndOperationPerDay(string sStart, string sEnd, string sDays, string sLogin, string sOpr)
        {
            // Rows before 1972 are cleared so only this fixture falls in 1971. Logmodel 16 rows
            // count as logins and logmodel 1 rows as operations.
            Sql(@"delete from tb_systemlog where createdate<'1972-01-01';
insert into tb_systemlog(logtitle,logmodel,isdel,createdate) values('{0}','16','0','1971-03-01 08:00:00'),('{0}','16','0','1971-03-01 09:00:00'),
('{0}','1','0','1971-03-03 10:00:00'),('{0}','1','1','1971-03-03 11:00:00'),('{0}','1','0','1971-03-04 10:00:00')");
            Us_Dashboard_Info info = (Us_Dashboard_Info)Analy("2", sStart, sEnd).data;
            // Labels list every day from start to end inclusive as yyyy-MM-dd, with zero on days
            // without rows. For 1 to 3 March, two logins fall on the 1st and the single live
            // operation on the 3rd; the deleted row and the 4 March row are not counted.
            Assert.Equal(sDays, string.Join(",", info.labels));
            Assert.Equal(K_I18N_Basic.i18n.basic.DashboardIndex_LoginInfo + ":" + sLogin + "|" + K_I18N_Basic.i18n.basic.DashboardIndex_OprInfo + ":" + sOpr,
                string.Join("|", info.datasets.Select(x => x.label + ":" + string.Join(",", x.data))));
        }
    }
}
