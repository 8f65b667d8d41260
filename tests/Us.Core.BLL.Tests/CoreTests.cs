/*
 * Exercises the shared data layer against a live database through a few table services. It covers
 * search conditions built from entity fields, paging and sorting, logical delete, generated IDs,
 * column lookup and the -1 error convention. Each test tags the rows it inserts with a random
 * ten-character key, so matching on that key separates them from other data. List runs GetList and
 * unwraps its DataTable, and AddCollection inserts a collection row; both first assert a result of
 * 0.
 */
using System;
using System.Data;
using Us.Core.BLL;
using Us.Core.BLL.cyteno;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Xunit;

namespace Us.Core.BLL.Tests
{
    /// <summary>
    /// 数据核心的规则：查询条件、分页排序、逻辑删除、自动编号、数据库错误
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// xUnit creates a new class instance for every test, so each test gets a fresh key and its
        /// inserted rows cannot match another test's queries.
        /// </summary>
        private readonly string sKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public CoreTests()
        {
            // Runs before every test, because xUnit calls the constructor once per test.
            TestInit.Start();
        }

        private static DataTable List(TB_SysCollection entity, PaginationPage pPage = null)
        {
            // GetList takes the page by ref and fills it with the record count and pPage.dt, so a
            // null page is replaced; callers that pass a page read those values afterwards.
            pPage = pPage ?? new PaginationPage();
            APIResult r = new TB_SysCollectionService().GetList(entity, ref pPage);
            Assert.Equal(0, r.result);
            return (DataTable)r.data;
        }

        private TB_SysCollection AddCollection(string sCKey)
        {
            // sCType and sUserID carry the key too, so within one test only sCKey differs between
            // rows.
            TB_SysCollection entity = new TB_SysCollection { sCKey = sCKey, sCType = "t" + sKey, sUserID = "u" + sKey };
            // AddByEntity writes generated values back into the entity; Delete_Is_Logical relies
            // on iID being set after this call.
            Assert.Equal(0, new TB_SysCollectionService().AddByEntity(entity).result);
            return entity;
        }

        [Fact]
        public void SearchJoin_StartLike_Like_Equal_Escape()
        {
            AddCollection("ab" + sKey);
            //前缀：开头匹配，中间不匹配
            Assert.Single(List(new TB_SysCollection { sCKey = "ab" + sKey.Substring(0, 4) }).Rows);
            Assert.Empty(List(new TB_SysCollection { sCKey = "b" + sKey }).Rows);
            //包含：中间匹配
            TB_SystemButtonService bs = new TB_SystemButtonService();
            Assert.Equal(0, bs.AddByEntity(new TB_SystemButton { sFuncID = "f" + sKey, sFuncName = "O'Brien" + sKey, sFCode = "c" + sKey, sIsEnable = "1" }).result);
            PaginationPage pPage = new PaginationPage();
            // Contains match: 'Brien'+sKey is found inside "O'Brien"+sKey, and the full value with
            // its apostrophe still matches, so the quote in the search value does not break the
            // query.
            Assert.Single(((DataTable)bs.GetList(new TB_SystemButton { sFuncName = "Brien" + sKey }, ref pPage).data).Rows);
            pPage = new PaginationPage();
            Assert.Single(((DataTable)bs.GetList(new TB_SystemButton { sFuncName = "O'Brien" + sKey }, ref pPage).data).Rows);
            //等于：部分值不匹配
            TB_SysRunAddConfigService cs = new TB_SysRunAddConfigService();
            Assert.Equal(0, cs.AddByEntity(new TB_SysRunAddConfig { sSACID = "sac" + sKey, sSACName = "n", sIsEnable = "1", sSACValue = "{}" }).result);
            pPage = new PaginationPage();
            // Equality: dropping the first key character must give no row; only the exact ID
            // matches.
            Assert.Empty(((DataTable)cs.GetList(new TB_SysRunAddConfig { sSACID = "sac" + sKey.Substring(1) }, ref pPage).data).Rows);
            pPage = new PaginationPage();
            Assert.Single(((DataTable)cs.GetList(new TB_SysRunAddConfig { sSACID = "sac" + sKey }, ref pPage).data).Rows);
        }

        [Fact]
        public void SearchJoin_DateRange_ByDay()
        {
            // Inserted with raw SQL and no createdate, so the test relies on the database setting
            // the current day.
            new UsKDbTools().ExecuteSQL("insert into tb_systemlog(userid,logtitle,logtype,logmodel) values('00000001','" + sKey + "','1','16')");
            TB_SystemLogService ls = new TB_SystemLogService();
            string sToday = DateTime.Now.ToString("yyyy-MM-dd");
            PaginationPage pPage = new PaginationPage();
            // A range is two dates joined by 至 and covers whole days; a single date matches that
            // day alone; a range in 2000 excludes today's row.
            Assert.Single(((DataTable)ls.GetList(new TB_SystemLog { sLogTitle = sKey, dCreateDate = sToday + "至" + sToday }, ref pPage).data).Rows);
            pPage = new PaginationPage();
            Assert.Single(((DataTable)ls.GetList(new TB_SystemLog { sLogTitle = sKey, dCreateDate = sToday }, ref pPage).data).Rows);
            pPage = new PaginationPage();
            Assert.Empty(((DataTable)ls.GetList(new TB_SystemLog { sLogTitle = sKey, dCreateDate = "2000-01-01至2000-01-02" }, ref pPage).data).Rows);
        }

        [Fact]
        public void Paging_And_Sort()
        {
            AddCollection("p" + sKey + "1");
            AddCollection("p" + sKey + "3");
            AddCollection("p" + sKey + "2");
            // Sorted ascending by ckey, the three rows are 1,2,3; with two per page, page 2 holds
            // only row 3, while iRecordCount still reports all 3 matches.
            PaginationPage pPage = new PaginationPage { iPageIndex = 2, iPageSize = 2, sKeyID = "ckey", sOrder = "asc" };
            DataTable dt = List(new TB_SysCollection { sCKey = "p" + sKey }, pPage);
            Assert.Equal(3, pPage.iRecordCount);
            Assert.Single(dt.Rows);
            Assert.Equal("p" + sKey + "3", dt.Rows[0]["ckey"]);
            //排序列只能是列名，方向只能是asc/desc
            pPage = new PaginationPage { sKeyID = "id;delete from tb_syscollection", sOrder = "up" };
            Assert.Equal(3, List(new TB_SysCollection { sCKey = "p" + sKey }, pPage).Rows.Count);
            // GetList also exposes the page rows through pPage.dt.
            Assert.Equal("p" + sKey + "2", pPage.dt.Rows[0]["ckey"]);
        }

        [Fact]
        public void Delete_Is_Logical()
        {
            TB_SysCollection entity = AddCollection("d" + sKey);
            // Delete sets isdel to 1 instead of removing the row, so the list no longer shows it
            // but a direct select still finds it.
            Assert.Equal(0, new TB_SysCollectionService().DeleteByEntity(entity).result);
            Assert.Empty(List(new TB_SysCollection { sCKey = "d" + sKey }).Rows);
            Assert.Equal("1", new UsKDbTools().ExecuteSQLScalar("select isdel from tb_syscollection where id=" + entity.iID));
        }

        [Fact]
        public void AutoID_Increases()
        {
            TB_UserRoleService rs = new TB_UserRoleService();
            TB_UserRole r1 = new TB_UserRole { sRoleName = "r" + sKey, sIsEnable = "1" };
            TB_UserRole r2 = new TB_UserRole { sRoleName = "r" + sKey, sIsEnable = "1" };
            Assert.Equal(0, rs.AddByEntity(r1).result);
            Assert.Equal(0, rs.AddByEntity(r2).result);
            // Two adds in a row get consecutive numeric role IDs, which AddByEntity fills into
            // sRoleID; equal role names are accepted.
            Assert.Equal(int.Parse(r1.sRoleID) + 1, int.Parse(r2.sRoleID));
        }

        /// <summary>
        /// 表结构缓存测试用实体
        /// </summary>
        public class TB_ColumnCache
        {
            /// <summary>
            /// iID maps to the auto-increment id column and sName to name in the tb_columncache
            /// table created below.
            /// </summary>
            public string iID { get; set; }
            public string sName { get; set; }
        }

        [Fact]
        public void TableColumns_LookupFindingNone_IsReadAgain()
        {
            IDbTools res = new UsKDbTools();
            // Starts without the table, so the first column lookup finds no columns.
            res.ExecuteSQL("drop table if exists tb_columncache");
            // The insert fails with -1 while the table is missing. Once the table exists the same
            // entity type inserts, so the empty lookup was not kept and the columns were read
            // again.
            Assert.Equal(-1, res.AddByEntity(new TB_ColumnCache { sName = sKey }));
            res.ExecuteSQL("create table tb_columncache(id int auto_increment primary key, name varchar(50))");
            Assert.Equal(0, res.AddByEntity(new TB_ColumnCache { sName = sKey }));
            Assert.Equal(sKey, res.ExecuteSQLScalar("select name from tb_columncache"));
            res.ExecuteSQL("drop table tb_columncache");
        }

        [Fact]
        public void DatabaseError_Is_Minus1()
        {
            // Uses the service's own DB tools to show the same convention holds there.
            IDbTools res = new TB_SysNewsService().UsGetDBTools();
            DataTable dt = null;
            // Every failure path reports -1: both ExecuteSQL overloads return it, and the scalar
            // variant returns the string "-1".
            Assert.Equal(-1, res.ExecuteSQL("select * from tb_nosuchtable"));
            Assert.Equal(-1, res.ExecuteSQL("select * from tb_nosuchtable", ref dt));
            Assert.Equal("-1", res.ExecuteSQLScalar("select * from tb_nosuchtable"));
            //写入失败（值超长）
            Assert.Equal(-1, new TB_SystemButtonService().AddByEntity(new TB_SystemButton { sFCode = "e" + sKey, sIsEnable = new string('1', 100) }).result);
        }
    }
}
