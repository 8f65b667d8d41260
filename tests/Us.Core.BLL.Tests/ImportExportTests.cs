/*
 * Round-trips the import and export paths of four services (auto IDs, departments, dictionary,
 * menus) through Excel files. Exp, Imp and Upd map a short service key to the matching service
 * call, and any other key falls to the menu service. Imp passes the file path in the entity's iID.
 * Xls writes test workbooks with NPOI into the temp folder. The tests then check how the import
 * preview flags rows (isexist, checkmsg, mapped codes) and how UsImportUpdate adds or updates a
 * single row.
 */
using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Us.Core.BLL.cyteno;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic.K_I18N_Basic;
using Us.Standard.UsTools;
using Xunit;

namespace Us.Core.BLL.Tests
{
    public class ImportExportTests
    {
        /// <summary>
        /// Fresh per test; it serves as the new record's key and is embedded in names, so lookups
        /// by name find only this test's row.
        /// </summary>
        private readonly string sKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public ImportExportTests()
        {
            TestInit.Start();
        }

        private static APIResult Exp(string sService)
        {
            switch (sService)
            {
                // The second argument names the export; the returned msg is the path of the
                // written file.
                case "autoid": return new TB_AutoIDService().UsExportFile(new TB_AutoID(), "autoid");
                case "dep": return new TB_SysDepartmentService().UsExportFile(new TB_SysDepartment(), "dep");
                case "dict": return new TB_SystemDictionaryService().UsExportFile(new TB_SystemDictionary(), "dict");
                default: return new TB_SystemMenuService().UsExportFile(new TB_SystemMenu(), "menu");
            }
        }

        private static APIResult Imp(string sService, string sPath, ref PaginationPage pPage)
        {
            switch (sService)
            {
                // The import preview reads the file whose path is placed in iID, not a record id.
                case "autoid": return new TB_AutoIDService().UsImportGetList(new TB_AutoID { iID = sPath }, ref pPage);
                case "dep": return new TB_SysDepartmentService().UsImportGetList(new TB_SysDepartment { iID = sPath }, ref pPage);
                case "dict": return new TB_SystemDictionaryService().UsImportGetList(new TB_SystemDictionary { iID = sPath }, ref pPage);
                default: return new TB_SystemMenuService().UsImportGetList(new TB_SystemMenu { iID = sPath }, ref pPage);
            }
        }

        private static APIResult Upd(string sService, string sKeyID, string sName)
        {
            switch (sService)
            {
                // Each entity fills the fields the import update needs besides key and name; the
                // name may be null to test refusal.
                case "autoid": return new TB_AutoIDService().UsImportUpdate(new TB_AutoID { sAutoID = sKeyID, sAutoName = sName, iAutoValue = "1" });
                case "dep": return new TB_SysDepartmentService().UsImportUpdate(new TB_SysDepartment { sDepID = sKeyID, sDepName = sName, sParentID = "0", sDepType = "1" });
                case "dict": return new TB_SystemDictionaryService().UsImportUpdate(new TB_SystemDictionary { sCodeID = sKeyID, sCodeName = sName, sCodeOf = "h2test", iShowID = "1", sCodeState = "0" });
                default: return new TB_SystemMenuService().UsImportUpdate(new TB_SystemMenu { sMenuID = sKeyID, sMenuName = sName, sParentID = "0", sIsEnable = "1", iShowID = "1", sMNURL = "/h2" });
            }
        }

        /// <summary>
        /// 用NPOI生成导入文件，每行为逗号分隔
        /// </summary>
        private static string Xls(string sExt, params string[] sRows)
        {
            // The extension picks the format: .xls gives the binary HSSF workbook, any other
            // extension gives XLSX.
            IWorkbook wb = sExt == ".xls" ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            ISheet sheet = wb.CreateSheet("Sheet1");
            for (int i = 0; i < sRows.Length; i++)
            {
                // Split keeps empty segments, so ',,,,' yields five empty cells rather than a
                // shorter row.
                string[] sCells = sRows[i].Split(',');
                IRow row = sheet.CreateRow(i);
                for (int j = 0; j < sCells.Length; j++) { row.CreateCell(j).SetCellValue(sCells[j]); }
            }
            // A random file name keeps repeated or parallel tests from overwriting each other's
            // files.
            string sPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + sExt);
            using (FileStream fs = new FileStream(sPath, FileMode.Create)) { wb.Write(fs); }
            return sPath;
        }

        private static string Scalar(string sSQL)
        {
            return new UsKDbTools().ExecuteSQLScalar(sSQL);
        }

        [Theory]
        [InlineData("autoid", 3)]
        [InlineData("dep", 4)]
        [InlineData("dict", 5)]
        [InlineData("menu", 5)]
        public void Export_ThenImport_MarksEveryRowExisting(string sService, int iValidations)
        {
            APIResult r = Exp(sService);
            Assert.Equal(0, r.result);
            int iRows;
            // msg is an application path that is mapped to a physical path for opening, while Imp
            // receives it unmapped.
            using (FileStream fs = new FileStream(UsKMapPath.UsPath(r.msg), FileMode.Open))
            {
                ISheet sheet = new XSSFWorkbook(fs).GetSheetAt(0);
                // The exported sheet must carry the number of data validations given for that
                // service (3, 4, 5 or 5).
                Assert.Equal(iValidations, sheet.GetDataValidations().Count);
                // LastRowNum is the zero-based index of the last row, so with one title row it
                // equals the data row count: a title plus 10 rows gives 10.
                iRows = sheet.LastRowNum;
            }
            Assert.True(iRows > 0);

            PaginationPage pPage = new PaginationPage();
            r = Imp(sService, r.msg, ref pPage);
            Assert.Equal(0, r.result);
            // Every exported row comes back in the preview flagged isexist 1, since its key is
            // already in the table.
            Assert.Equal(iRows, pPage.iRecordCount);
            foreach (DataRow dr in pPage.dt.Rows) { Assert.Equal("1", dr["isexist"].ToString()); }
        }

        [Theory]
        [InlineData("autoid", "tb_autoid", "autoid", "autoname")]
        [InlineData("dep", "tb_sysdepartment", "depid", "depname")]
        [InlineData("dict", "tb_systemdictionary", "codeid", "codename")]
        [InlineData("menu", "tb_systemmenu", "menuid", "menuname")]
        public void ImportUpdate_AddsNewRow_ThenUpdatesIt(string sService, string sTable, string sKeyCol, string sNameCol)
        {
            // The first call, with a key not yet stored, adds a row named n1.
            Assert.Equal(0, Upd(sService, sKey, "n1" + sKey).result);
            // The stored key is read back by name rather than assumed to be sKey, and the second
            // call uses it.
            string sKeyID = Scalar("select " + sKeyCol + " from " + sTable + " where " + sNameCol + "='n1" + sKey + "'");
            Assert.NotEqual("", sKeyID);

            APIResult r = Upd(sService, sKeyID, "n2" + sKey);
            Assert.Equal(0, r.result);
            // The second call updates that same row: no n1 row remains and exactly one row has the
            // key with name n2.
            Assert.Equal("0", Scalar("select count(*) from " + sTable + " where " + sNameCol + "='n1" + sKey + "'"));
            Assert.Equal("1", Scalar("select count(*) from " + sTable + " where " + sKeyCol + "='" + sKeyID + "' and " + sNameCol + "='n2" + sKey + "'"));
        }

        [Theory]
        [InlineData("autoid")]
        [InlineData("dep")]
        [InlineData("dict")]
        [InlineData("menu")]
        public void ImportUpdate_MissingName_IsRefused(string sService)
        {
            APIResult r = Upd(sService, sKey, null);
            // A null name is refused with -1 and a message beginning with the please-input text.
            Assert.Equal(-1, r.result);
            Assert.StartsWith(i18n.common.Common_Please_Input, r.msg);
        }

        [Fact]
        public void ImportGetList_WrongTitles_IsRefused()
        {
            PaginationPage pPage = new PaginationPage();
            // A two-column title row that differs from the expected import titles makes the whole
            // preview fail with a non-zero result and a message.
            APIResult r = Imp("autoid", Xls(".xlsx", "编号,名称", "a,b"), ref pPage);
            Assert.NotEqual(0, r.result);
            Assert.False(string.IsNullOrEmpty(r.msg));
        }

        [Fact]
        public void ImportGetList_NonNumber_IsMarkedInRow()
        {
            PaginationPage pPage = new PaginationPage();
            // The title line comes from the i18n text; the fourth column holds abc in row a and 12
            // in row b.
            APIResult r = Imp("autoid", Xls(".xlsx", i18n.basic.AutoID_Import_China, "a" + sKey + ",n,p,abc,i", "b" + sKey + ",n,p,12,i"), ref pPage);
            Assert.Equal(0, r.result);
            // The bad row is kept but carries a check message; the numeric row has none and is new
            // (isexist 0).
            Assert.NotEqual("", pPage.dt.Rows[0]["checkmsg"].ToString());
            Assert.Equal("", pPage.dt.Rows[1]["checkmsg"].ToString());
            Assert.Equal("0", pPage.dt.Rows[1]["isexist"].ToString());
        }

        [Fact]
        public void ImportGetList_UnknownDictionaryName_IsMarkedAndNotCoded()
        {
            string sDepType = Scalar("select codename from tb_systemdictionary where isdel='0' and codeof='deptype' limit 1");
            string sCode = Scalar("select codeid from tb_systemdictionary where isdel='0' and codeof='deptype' limit 1");
            PaginationPage pPage = new PaginationPage();
            // 无此类型 is a department type name absent from the deptype dictionary, while row b uses
            // a real name read from it.
            APIResult r = Imp("dep", Xls(".xlsx", i18n.basic.Department_Import_China,
                "a" + sKey + ",n,0,,,无此类型,1,,", "b" + sKey + ",n,0,,," + sDepType + ",1,,"), ref pPage);
            Assert.Equal(0, r.result);
            // An unknown name leaves deptype empty and appears in checkmsg; a known name is
            // replaced by its code, and parent 0 passes through unchanged.
            Assert.Equal("", pPage.dt.Rows[0]["deptype"].ToString());
            Assert.Contains("无此类型", pPage.dt.Rows[0]["checkmsg"].ToString());
            Assert.Equal(sCode, pPage.dt.Rows[1]["deptype"].ToString());
            Assert.Equal("0", pPage.dt.Rows[1]["parentid"].ToString());
            Assert.Equal("", pPage.dt.Rows[1]["checkmsg"].ToString());
        }

        [Fact]
        public void ImportGetList_EmptyRows_AreDropped()
        {
            PaginationPage pPage = new PaginationPage();
            // The rows are a filled row, an all-empty row and a row with only a name; the autoid
            // import keeps 2, dropping just the all-empty one.
            Imp("autoid", Xls(".xls", i18n.basic.AutoID_Import_China, "a" + sKey + ",n,p,1,i", ",,,,", ",n2,,,"), ref pPage);
            Assert.Equal(2, pPage.iRecordCount);

            pPage = new PaginationPage();
            // The dictionary import drops the row whose first cell is empty even though its other
            // cells are filled, leaving 1.
            Imp("dict", Xls(".xlsx", i18n.basic.Dictionary_Import_China, "a" + sKey + ",n,h2test,,1,是,否", ",n2,h2test,,1,是,否"), ref pPage);
            Assert.Equal(1, pPage.iRecordCount);
        }
    }
}
