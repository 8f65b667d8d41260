/*
 * Imports and exports spreadsheets for a service built on OBaseService. An import reads a sheet
 * into a table whose cells are all text, and renames the Chinese titles to English column names.
 * That renaming must come first, because the later steps look columns up by their English names:
 * translating dictionary names to codes, checking integers, dropping empty rows and tagging each
 * row as new, update or keep. Row problems go into a checkmsg column and do not stop the run.
 * Export runs a query, lets the resolver hook rewrite the table, and writes an xlsx with titles,
 * widths and cell validation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork
{
    /// <summary>
    /// 带Excel导入导出的基础服务
    /// </summary>
    public class OBaseImportService : OBaseService
    {
        /// <summary>
        /// 导入检查信息列
        /// </summary>
        private const string sCheckColumn = "checkmsg";

        /// <summary>
        /// SQL的第一行转为字典
        /// </summary>
        public APIResult UsK_SQLToDict(string sSQLDict)
        {
            DataTable dt = new DataTable();
            // ExecuteSQL returning anything but 0 counts as failure. Both a failure and an empty
            // result go to the base helper with null.
            if (res.ExecuteSQL(sSQLDict, ref dt) != 0 || dt.Rows.Count == 0)
            {
                return V3Basic_GetEntityToAPIResult(null);
            }
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (DataColumn dc in dt.Columns)
            {
                // Each column name maps to the first row's value as text. Later rows are ignored,
                // and column names are unique, so no key is overwritten.
                dict[dc.ColumnName] = UsKDbTools.ToText(dt.Rows[0][dc]);
            }
            return new APIResult { result = 0, data = dict };
        }

        /// <summary>
        /// 读取Excel(xls/xlsx)到表，首行为标题，单元格均为文本
        /// </summary>
        public DataTable UsToolsExcel2DataTable(string sFilePath, string sSheetName = null)
        {
            DataTable dt = new DataTable();
            try
            {
                // A path that exists on disk is used as given. Any other path is treated as
                // site-relative and mapped through UsKMapPath.
                string sPath = File.Exists(sFilePath) ? sFilePath : UsKMapPath.UsPath(sFilePath);
                using (FileStream fs = new FileStream(sPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // WorkbookFactory picks the xls or xlsx reader from the stream content, so one
                    // code path reads both formats.
                    IWorkbook wb = WorkbookFactory.Create(fs);
                    // An empty name selects the first sheet. An unknown name gives a null sheet,
                    // whose use below throws and lands in the catch.
                    ISheet sheet = string.IsNullOrEmpty(sSheetName) ? wb.GetSheetAt(0) : wb.GetSheet(sSheetName);
                    DataFormatter fmt = new DataFormatter();
                    // The first physical row gives the headers. LastCellNum is one past the last
                    // cell index, so j covers every header cell. DataFormatter returns each cell
                    // as its displayed text, which makes every column a string. Two identical
                    // header texts make Columns.Add throw.
                    IRow rowTitle = sheet.GetRow(sheet.FirstRowNum);
                    for (int j = 0; j < rowTitle.LastCellNum; j++)
                    {
                        dt.Columns.Add(fmt.FormatCellValue(rowTitle.GetCell(j)).Trim());
                    }
                    // Data starts on the row after the header. A row missing from the sheet still
                    // adds an all-empty DataRow, which UsImport_ClearNULLRow can remove later.
                    // Cells to the right of the last header are dropped.
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        IRow row = sheet.GetRow(i);
                        DataRow dr = dt.NewRow();
                        for (int j = 0; row != null && j < dt.Columns.Count; j++)
                        {
                            dr[j] = fmt.FormatCellValue(row.GetCell(j));
                        }
                        dt.Rows.Add(dr);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the caller gets an empty table, the same result as
                // an empty sheet.
                UsKLogTools.E("UsToolsExcel2DataTable " + sFilePath + " " + ex.Message);
                return new DataTable();
            }
            return dt;
        }

        /// <summary>
        /// 中文标题转为英文列名
        /// </summary>
        public APIResult UsImport_TitleCToEName(ref DataTable dt, ref UsImportSet_Object settings)
        {
            APIResult r = new APIResult();
            // FieldChina and FieldEnglish are parallel comma lists, so the title at index i
            // becomes the column name at index i.
            string[] sChina = settings.ImpSetting.FieldChina.Split(',');
            string[] sEnglish = settings.ImpSetting.FieldEnglish.Split(',');
            string sMiss = "";
            for (int i = 0; i < sChina.Length; i++)
            {
                // Titles that are found are renamed even when others are missing, so a result of
                // -1 can leave the table partly renamed.
                if (dt.Columns.Contains(sChina[i])) { dt.Columns[sChina[i]].ColumnName = sEnglish[i]; }
                else { sMiss += "," + sChina[i]; }
            }
            // Missing titles are gathered with a leading comma, which Substring(1) strips. Missing
            // 部门编号 and 部门名称 gives a message ending in 缺少：部门编号,部门名称.
            if (sMiss != "")
            {
                r.result = -1;
                r.msg = "Excel标题不正确，缺少：" + sMiss.Substring(1);
            }
            return r;
        }

        /// <summary>
        /// 字典名称转为编号，名称列存名称；拆分列(编号,名称)取编号
        /// </summary>
        public APIResult UsImport_FieldTranslate(ref DataTable dt, ref UsImportSet_Object settings, List<UsImport_FieldTranslate> list)
        {
            APIResult r = new APIResult();
            DataTable dtDict = new DataTable();
            // The whole dictionary is read once for every translate item. Its rows must carry
            // isdel, codeof, codeid and codename.
            r.result = res.ExecuteSQL(settings.ImpSetting.DictionarySQL, ref dtDict);
            if (r.result != 0) { r.msg = "字典读取失败"; return r; }
            foreach (UsImport_FieldTranslate ft in list)
            {
                // An item whose code column is not in the sheet is skipped. The name column is
                // created when needed, so the name can be kept beside the code.
                if (!dt.Columns.Contains(ft.EnglishKey)) { continue; }
                if (!dt.Columns.Contains(ft.ChinaKey)) { dt.Columns.Add(ft.ChinaKey); }
                foreach (DataRow dr in dt.Rows)
                {
                    string sName = dr[ft.EnglishKey].Ext_IsDBNull();
                    if (ft.needTrim) { sName = sName.Trim(); }
                    if (sName == "") { continue; }
                    // In split mode the part before the first comma is the code, so 01,研发部 gives
                    // 01.
                    string sCode = sName.Split(',')[0];
                    DataRow drDict = null;
                    foreach (DataRow d in dtDict.Rows)
                    {
                        // Rows with isdel 1 are passed over, and codeof must equal DictionaryKey.
                        // Split mode then matches codeid against the code, and the other mode
                        // matches codename against the whole text. Every comparison ignores case.
                        if (d["isdel"].Ext_IsDBNull() != "1" && UsEq(d["codeof"], ft.DictionaryKey)
                            && (ft.IsSplitDict ? UsEq(d["codeid"], sCode) : UsEq(d["codename"], sName)))
                        { drDict = d; break; }
                    }
                    // On a match, the name column gets the dictionary name and the code column
                    // gets its codeid. With no match, the name column keeps the raw text. Split
                    // mode then keeps the parsed code and sets no mark. Name mode blanks the code
                    // and marks the row, for example 研发部不存在.
                    dr[ft.ChinaKey] = drDict == null ? sName : drDict["codename"];
                    dr[ft.EnglishKey] = drDict != null ? drDict["codeid"] : ft.IsSplitDict ? sCode : "";
                    if (drDict == null && !ft.IsSplitDict) { UsImport_Mark(dr, sName + "不存在"); }
                }
            }
            return r;
        }

        /// <summary>
        /// 数据类型检查，错误写入检查信息列
        /// </summary>
        public APIResult UsImport_DataCheck(ref DataTable dt, List<Us_N_Export_DBCheckType> checks)
        {
            foreach (Us_N_Export_DBCheckType ck in checks)
            {
                // Only Int checks on columns that exist are applied here. CharAndMore checks are
                // passed over.
                if (ck.ctype != Us_N_Export_CKType.Int || !dt.Columns.Contains(ck.rname)) { continue; }
                foreach (DataRow dr in dt.Rows)
                {
                    string sValue = dr[ck.rname].Ext_IsDBNull().Trim();
                    long lValue;
                    // Blank cells pass, and other cells must parse as a long. So 12a is marked,
                    // while 3000000000 passes even though it is beyond the int range. Errors go
                    // only to checkmsg, and the result is always success.
                    if (sValue != "" && !long.TryParse(sValue, out lValue)) { UsImport_Mark(dr, ck.rname + "不是整数"); }
                }
            }
            return new APIResult();
        }

        /// <summary>
        /// 表的存在检查：存在列写入 0新增 1修改 2存在不更新
        /// </summary>
        public APIResult UsImport_CheckIsExist(ref DataTable dt, ref UsImportSet_Object settings, string sExistColumn = "isexist")
        {
            UsImportSet_ImpIn si = settings.ImpSetting;
            APIResult r = new APIResult();
            DataTable dtHave = new DataTable();
            // Rows already in the database are read once and reduced to composite keys in a set
            // that ignores case. Each import row is then checked against the set with no further
            // query.
            r.result = res.ExecuteSQL(si.RowIsExistSQL, ref dtHave);
            if (r.result != 0) { r.msg = "存在检查失败"; return r; }
            // Both the existence query and the import table must have the RowIsExistKey columns
            // under the same names.
            string[] sKeys = si.RowIsExistKey.Split(',');
            HashSet<string> hs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow dr in dtHave.Rows) { hs.Add(UsImport_RowKey(dr, sKeys)); }
            if (!dt.Columns.Contains(sExistColumn)) { dt.Columns.Add(sExistColumn); }
            foreach (DataRow dr in dt.Rows)
            {
                // Blank rows are skipped and keep an empty value. Duplicate rows within one import
                // all get the same value, because the set holds only database rows. The value is
                // written as the number's text.
                if (UsImport_RowIsNull(dr, "")) { continue; }
                dr[sExistColumn] = ((int)UsImport_Type(hs.Contains(UsImport_RowKey(dr, sKeys)), si.IsCheckUpdateKey)).ToString();
            }
            return r;
        }

        /// <summary>
        /// 单行的存在检查：填写IsExist与ExistValue
        /// </summary>
        public APIResult UsImport_CheckIsExist(ref UsImport_IsExist isExist, object oPara = null)
        {
            APIResult r = new APIResult();
            DataTable dt = new DataTable();
            // Any returned row means the record exists. ExistValue is the first column of the
            // first row as text, or null when no row came back.
            r.result = res.ExecuteSQL(isExist.ExistSQL, ref dt);
            if (r.result != 0) { r.msg = "存在检查失败"; return r; }
            isExist.IsExist = UsImport_Type(dt.Rows.Count > 0, isExist.IsCheckUpdateKey);
            isExist.ExistValue = dt.Rows.Count > 0 ? dt.Rows[0][0].Ext_IsDBNull() : null;
            return r;
        }

        /// <summary>
        /// 清理空行（给定列为空，或整行为空）
        /// </summary>
        public DataTable UsImport_ClearNULLRow(DataTable dt, string sRowClearKey)
        {
            // The loop walks backwards so that RemoveAt does not shift rows not yet visited. With
            // an empty key, a row goes only when every column is blank. With a key, only that
            // column counts. A key that is not among the columns leaves no column to test, so
            // every row is removed.
            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                if (UsImport_RowIsNull(dt.Rows[i], sRowClearKey)) { dt.Rows.RemoveAt(i); }
            }
            return dt;
        }

        /// <summary>
        /// 增加表头中没有的列
        /// </summary>
        public void UsImport_DataTableIDAdd(ref DataTable dt, params string[] sColumns)
        {
            foreach (string sColumn in sColumns)
            {
                // Columns that are already present are left untouched, so the call can be
                // repeated.
                if (!dt.Columns.Contains(sColumn)) { dt.Columns.Add(sColumn); }
            }
        }

        /// <summary>
        /// 导出Excel到 /upload/export/，返回虚拟路径
        /// </summary>
        public APIResult UsExport_Interface(ref UsImportSet_Object settings, Us_N_ExportSettingBLL checks)
        {
            UsImportSet_ImpOut so = settings.ExpSetting;
            APIResult r = new APIResult();
            DataTable dt = new DataTable();
            // A failed query returns before any file is created.
            r.result = res.ExecuteSQL(so.ExportSQL, ref dt);
            if (r.result != 0) { r.msg = "导出数据读取失败"; return r; }
            // The hook runs only when the serializer settings hold a
            // UsImportContractResolverDefault or a subclass of it. The base hook changes nothing.
            UsImportContractResolverDefault cr = settings.ResolverSettings.ContractResolver as UsImportContractResolverDefault;
            if (cr != null) { cr.Def_EXP_DataTableUpdate(ref dt); }
            string[] sChina = so.FieldChina.Split(',');
            string[] sEnglish = so.FieldEnglish.Split(',');
            // Widths are given in characters. NPOI measures width in 1/256 of a character, so 20
            // becomes 5120. Titles beyond the width list keep the default width.
            string[] sWidth = so.sExcelWidthKey.Split(',');
            XSSFWorkbook wb = new XSSFWorkbook();
            ISheet sheet = wb.CreateSheet("Sheet1");
            IRow rowTitle = sheet.CreateRow(0);
            // Headers come from the Chinese list and data cells from the English list, matched by
            // index. An English name that is not in the query result passes null for that cell.
            for (int j = 0; j < sChina.Length; j++)
            {
                rowTitle.CreateCell(j).SetCellValue(sChina[j]);
                if (j < sWidth.Length) { sheet.SetColumnWidth(j, sWidth[j].Ext_ToInt() * 256); }
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Data rows start at row 1, below the title row.
                IRow row = sheet.CreateRow(i + 1);
                for (int j = 0; j < sEnglish.Length; j++)
                {
                    row.CreateCell(j).SetCellValue(dt.Columns.Contains(sEnglish[j]) ? UsKDbTools.ToText(dt.Rows[i][sEnglish[j]]) : null);
                }
            }
            UsExport_Validation(sheet, checks);
            // The name is the show name with invalid file-name characters removed, followed by a
            // yyyyMMddHHmmssfff timestamp and .xlsx. A null show name leaves only the timestamp.
            string sVirtual = "/upload/export/" + string.Concat((so.sShowName ?? "").Split(Path.GetInvalidFileNameChars()))
                + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xlsx";
            string sPath = UsKMapPath.UsPath(sVirtual);
            // The target folder is made sure of before writing. The same virtual path is returned
            // in both msg and data.
            UsKDirTools.UsKDirCheck_FilePath(sPath, true);
            using (FileStream fs = new FileStream(sPath, FileMode.Create))
            {
                wb.Write(fs);
            }
            r.msg = sVirtual;
            r.data = sVirtual;
            return r;
        }

        /// <summary>
        /// 导出校验写为数据有效性：字典下拉、整数、文本长度
        /// </summary>
        private void UsExport_Validation(ISheet sheet, Us_N_ExportSettingBLL checks)
        {
            IDataValidationHelper dvh = sheet.GetDataValidationHelper();
            foreach (Us_N_Export_Item item in checks.list)
            {
                IDataValidationConstraint dvc = null;
                // The Dictionary key takes precedence over type. Such an item becomes a dropdown
                // of the non-deleted codename values whose codeof equals the ckey enum name, in
                // showid then id order. An empty list gives no rule.
                if (item.key == Us_N_Export_Enum.Dictionary)
                {
                    DataTable dt = new DataTable();
                    checks.resDB.ExecuteSQL("select codename from tb_systemdictionary where isdel='0' and codeof='" + item.ckey + "' order by showid asc,id asc", ref dt);
                    List<string> lst = new List<string>();
                    foreach (DataRow dr in dt.Rows) { lst.Add(dr[0].Ext_IsDBNull()); }
                    if (lst.Count > 0) { dvc = dvh.CreateExplicitListConstraint(lst.ToArray()); }
                }
                else if (item.type == Us_N_Export_CKType.Int)
                {
                    // Any whole number in the Int32 range is allowed.
                    dvc = dvh.CreateintConstraint(OperatorType.BETWEEN, int.MinValue.ToString(), int.MaxValue.ToString());
                }
                else if (item.type == Us_N_Export_CKType.CharAndMore)
                {
                    // Text length must lie between typemore.iMin and typemore.iMax, inclusive.
                    dvc = dvh.CreateTextLengthConstraint(OperatorType.BETWEEN, item.typemore.iMin.ToString(), item.typemore.iMax.ToString());
                }
                if (dvc == null) { continue; }
                // The rule covers zero-based rows 1 to 65535 of the item's zero-based column,
                // which leaves the title row free.
                IDataValidation dv = dvh.CreateValidation(dvc, new CellRangeAddressList(1, 65535, item.iColumn, item.iColumn));
                dv.ShowErrorBox = true;
                // When typemore is set, the error box uses CName as its title and min-max as its
                // text, for example 1-50.
                if (item.typemore != null) { dv.CreateErrorBox(item.typemore.CName, item.typemore.iMin + "-" + item.typemore.iMax); }
                sheet.AddValidationData(dv);
            }
        }

        /// <summary>
        /// 存在与否转为导入类型
        /// </summary>
        private static UsImport_DataType UsImport_Type(bool bHave, bool bCheckUpdateKey)
        {
            // Found with bCheckUpdateKey set gives IsExistNoUpdate (2). Found without it gives
            // IsExist (1). Not found gives NotExist (0).
            if (!bHave) { return UsImport_DataType.NotExist; }
            return bCheckUpdateKey ? UsImport_DataType.IsExistNoUpdate : UsImport_DataType.IsExist;
        }

        /// <summary>
        /// 行的主键值
        /// </summary>
        private static string UsImport_RowKey(DataRow dr, string[] sKeys)
        {
            string sKey = "";
            foreach (string s in sKeys) { sKey += dr[s].Ext_IsDBNull() + "\u0001"; }
            return sKey;
        }

        /// <summary>
        /// 行（或给定列）是否为空
        /// </summary>
        private static bool UsImport_RowIsNull(DataRow dr, string sKey)
        {
            foreach (DataColumn dc in dr.Table.Columns)
            {
                // Every column counts, including checkmsg and isexist, so a row that carries only
                // a check message is not empty.
                if ((string.IsNullOrEmpty(sKey) || dc.ColumnName == sKey) && dr[dc].Ext_IsDBNull().Trim() != "") { return false; }
            }
            return true;
        }

        /// <summary>
        /// 在检查信息列追加信息
        /// </summary>
        private static void UsImport_Mark(DataRow dr, string sMsg)
        {
            // The check column is added on first use. Messages are appended after a space, and
            // Trim drops the leading one, so two marks read A不存在 B不是整数.
            if (!dr.Table.Columns.Contains(sCheckColumn)) { dr.Table.Columns.Add(sCheckColumn); }
            dr[sCheckColumn] = (dr[sCheckColumn].Ext_IsDBNull() + " " + sMsg).Trim();
        }

        /// <summary>
        /// 不区分大小写比较
        /// </summary>
        private static bool UsEq(object o, string s)
        {
            // The value is turned into text with Ext_IsDBNull, then compared ordinally, ignoring
            // case.
            return string.Equals(o.Ext_IsDBNull(), s, StringComparison.OrdinalIgnoreCase);
        }
    }
}
