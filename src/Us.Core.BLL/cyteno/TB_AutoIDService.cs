/*
 * Manages the tb_autoid table. It lists rows whose isdel is '0', using prefix filters and paging,
 * and it reads, adds, updates and deletes rows through the res data object and the V3Basic_ result
 * wrappers. Excel import runs in two steps: UsImportGetList reads an uploaded sheet, maps its
 * headers, checks values and marks rows that already exist, and then UsImportUpdate is called for
 * one row to validate it and either add it or update the matching record. UsExportFile builds
 * column settings and per-column checks and passes them to UsExport_Interface. The methods share
 * the instance fields sSQL, sSearch and _apiresult, and each call overwrites them.
 */
using Us.Core.FrameWork;
using Us.Core.Entity;
using Us.Standard.UsTools;
using Us.Standard.UsTools.UsFile;
using Us.Core.FrameWork.UsOBasic;
using Us.Core.FrameWork.UsOBasic.K_I18N_Basic;
using Us.Core.FrameWork.Utils;
using System.Data;
using System.Collections.Generic;

namespace Us.Core.BLL.cyteno
{
    public class TB_AutoIDService : BaseService, IBLLService<TB_AutoID>, IImportService<TB_AutoID>
    {
        /// <summary>
        /// Passed unchanged into both the sheet-level existence settings and the per-row existence
        /// check, so one value governs both import steps.
        /// </summary>
        private bool IsCheckUpdateKey = false;
        /// <summary>
        /// 列表
        /// </summary>
        public APIResult GetList(TB_AutoID entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            // The base query already ends in a WHERE condition, so every later filter and the
            // ORDER BY are appended straight after it.
            sSQL = "select *  from tb_autoid where isdel='0' ";
            sSearch = "";
            // Each filter uses StartLike matching on its column, and the conditions are
            // concatenated in this order.
            sSearch += UsSQLCharTools.UsSQLSearchJoin("AutoID", entity.sAutoID, UsSQLCharOType.StartLike);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("AutoName", entity.sAutoName, UsSQLCharOType.StartLike);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("AutoAdd", entity.sAutoAdd, UsSQLCharOType.StartLike);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("AutoInfo", entity.sAutoInfo, UsSQLCharOType.StartLike);
            // iAutoValue is a string (see the IsNullOrEmpty check in UsImportUpdate), so the value
            // column is matched as text like the others.
            sSearch += UsSQLCharTools.UsSQLSearchJoin("AutoValue", entity.iAutoValue, UsSQLCharOType.StartLike);
            // Sets up the sort on pPage before UsSearchOrderBy reads it to build the ORDER BY.
            SkySortInit(ref pPage);
            sSearch += UsSearchOrderBy(pPage);
            sSQL += sSearch;
            pPage.sSQL = sSQL;
            // PaginationPage fills pPage with the page of rows and returns a result code, which
            // the next line wraps together with pPage.
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);
            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }

        /// <summary>
        /// 通过实体获取实体
        /// </summary>
        public APIResult GetEntityByEntity(TB_AutoID entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        /// <summary>
        /// 通过实体获取实体 - 自定义SQL
        /// </summary>
        public APIResult GetEntityByEntitySQL(TB_AutoID entity)
        {
            // Makes the same call as GetEntityByEntity; no custom SQL is passed.
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        /// <summary>
        /// 通过实体进行添加
        /// </summary>
        public APIResult AddByEntity(TB_AutoID entity)
        {
            // Blocks a second live row with the same AutoID and returns the "already exists"
            // result instead of inserting.
            if (KeyIDIsHave(entity.sAutoID) == true)
            {
                return V3Basic_AddByEntityHave();
            }

            return V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
        }
        /// <summary>
        /// 更新-通过实体
        /// </summary>
        public APIResult UpdateByEntity(TB_AutoID entity)
        {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }
        /// <summary>
        /// Counts rows with this AutoID and isdel '0'. Only the exact text "0" returns false, so a
        /// count of "2" returns true. A null key is escaped to an empty string and queried as
        /// AutoID=''.
        /// </summary>
        public bool KeyIDIsHave(string sKeyID)
        {
            sSQL = "select count(*) from tb_autoid where isdel='0' and AutoID='{0}'";
            sSQL = string.Format(sSQL, UsSqlEscape(sKeyID));

            // sSQL is reused to hold the scalar result text.
            sSQL = res.ExecuteSQLScalar(sSQL);
            if (sSQL == "0") { return false; }
            return true;
        }
        /// <summary>
        /// 通过实体删除
        /// </summary>
        public APIResult DeleteByEntity(TB_AutoID entity)
        {
            // Delegates to the base overload with the type name "TB_AutoID" and the row's iID.
            return DeleteByEntity(entity.GetType().Name, entity.iID, "");
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a single-quoted SQL literal, so O'Neil
        /// becomes O''Neil. Null becomes an empty string.
        /// </summary>
        private static string UsSqlEscape(string sValue)
        {
            return (sValue ?? "").Replace("'", "''");
        }

        #region  导入

        /// <summary>
        /// First import step: it turns the uploaded sheet into a checked DataTable and returns it
        /// through pPage for preview.
        /// </summary>
        public APIResult UsImportGetList(TB_AutoID entity, ref PaginationPage pPage)
        {
            APIResult _apires = new APIResult();
            // Here iID carries the uploaded file's path, not a row id.
            string sUpPath = entity.iID;
            //读取
            DataTable dtc = UsToolsExcel2DataTable(sUpPath);
            //导入数据设置
            UsImportSet_Object settings = new UsImportSet_Object();
            // FieldChina titles and FieldEnglish columns pair by position, five to five.
            // RowIsExistSQL and RowIsExistKey say how existing rows are found by autoid.
            UsImportSet_ImpIn sets = new UsImportSet_ImpIn()
            {
                FieldChina = "引用编号,编号名称,编号前缀,编号数值,编号说明",
                FieldEnglish = "autoid,autoname,autoadd,autovalue,autoinfo",
                DictionarySQL = "select codeid,codename,codeof,isdel from tb_systemdictionary where " +
                                "codeof in ('scgroup','skydunit','yesno')",
                RowIsExistSQL = "select autoid from  tb_autoid t where 1=1 ",
                RowIsExistKey = "autoid",
                IsCheckUpdateKey = IsCheckUpdateKey,
                RowClearKey = "",
            };
            // Replaces the literal title list with the localized one, so the sheet's header row
            // must match the i18n text.
            sets.FieldChina = i18n.basic.AutoID_Import_China;
            settings.ImpSetting = sets;
            //转换
            _apires = UsImport_TitleCToEName(ref dtc, ref settings);
            // Stops if the headers could not be mapped to column names.
            if (_apires.result != 0) { return _apires; }
            //检查
            List<Us_N_Export_DBCheckType> dBCheckTypes = new List<Us_N_Export_DBCheckType>();
            dBCheckTypes.Add(new Us_N_Export_DBCheckType()
            {
                rname = "autovalue",
                ctype = Us_N_Export_CKType.Int
            });
            // Applies the single integer rule added above to the autovalue column.
            _apires = UsImport_DataCheck(ref dtc, dBCheckTypes);
            // Checks each row's autoid against tb_autoid, using "isexist" as the name handed to
            // the helper for that result.
            _apires = UsImport_CheckIsExist(ref dtc, ref settings, "isexist");
            if (_apires.result != 0) { return _apires; }
            //清理空行
            dtc = UsImport_ClearNULLRow(dtc, sets.RowClearKey);
            //分页类型的设定
            pPage.dt = dtc;
            // The whole table and its row count go onto the page object; no slicing to a page
            // happens here.
            pPage.iRecordCount = dtc.Rows.Count;
            return _apires;
        }

        /// <summary>
        /// Second import step for a single row. It sends the row to AddByEntity or UpdateByEntity
        /// depending on whether its autoid is found.
        /// </summary>
        public APIResult UsImportUpdate(TB_AutoID entity)
        {
            //-----------------基础检查
            APIResult _apires = new APIResult();
            // Starts at -1 so any early return from the required-field checks reports failure
            // along with its message.
            _apires.result = -1;
            if (string.IsNullOrEmpty(entity.sAutoID) == true)
            {
                _apires.msg = i18n.common.Common_Please_Input + i18n.basic.AutoID_AutoID; return _apires;
            }
            if (string.IsNullOrEmpty(entity.sAutoName) == true)
            {
                _apires.msg = i18n.common.Common_Please_Input + i18n.basic.AutoID_AutoName; return _apires;
            }
            if (string.IsNullOrEmpty(entity.iAutoValue) == true)
            {
                _apires.msg = i18n.common.Common_Please_Input + i18n.basic.AutoID_AutoValue; return _apires;
            }
            //----------------存在检查
            UsImport_IsExist usImport_IsExist = new UsImport_IsExist()
            {
                ExistSQL = "select id from tb_autoid t where autoid='" + UsSqlEscape(entity.sAutoID) + "'",
                MainKey = entity.sAutoID,
                IsCheckUpdateKey = IsCheckUpdateKey
            };
            // ExistSQL has no isdel filter, so a row marked deleted is also found. In that case
            // the update branch sets sIsDel back to "0".
            _apires = UsImport_CheckIsExist(ref usImport_IsExist);
            //----------------存在处理
            if (_apires.result == 0)
            {
                _apires.msg = UsConst.sHTMLAddstr;
                switch (usImport_IsExist.IsExist)
                {
                    case UsImport_DataType.NotExist:
                        // Clears the id so a new row is inserted. AddByEntity still runs its own
                        // KeyIDIsHave check.
                        entity.iID = null;
                        _apires = AddByEntity(entity);
                        break;
                    case UsImport_DataType.IsExist:
                        // Reuses the found row's id so the update targets that record.
                        entity.iID = usImport_IsExist.ExistValue;
                        entity.sIsDel = "0";
                        _apires.msg = UsConst.sHTMLEditstr;
                        _apires = UpdateByEntity(entity);
                        break;
                    case UsImport_DataType.IsExistNoUpdate:
                        // -9 tells apart a row that exists but may not be updated from a -1
                        // validation failure.
                        _apires.result = -9;
                        _apires.msg = UsConst.sHTMLImportstr;
                        break;
                }
            }
            // If the existence check failed, its result is returned unchanged.
            return _apires;
        }
        #endregion

        #region  导出
        /// <summary>
        /// Exports the live rows, ordered by id, to a file titled sTitle, using the localized
        /// column titles.
        /// </summary>
        public APIResult UsExportFile(TB_AutoID entity, string sTitle)
        {
            UsImportSet_Object settings = new UsImportSet_Object()
            {
                isImport = false,
            };
            // Installs the no-op resolver below, so the default export step that updates the
            // DataTable leaves it unchanged.
            settings.ResolverSettings.ContractResolver = new UsAutoIDContractResolver();

            UsImportSet_ImpOut settingsOut = new UsImportSet_ImpOut()
            {
                sShowName = sTitle,
                FieldChina = "引用编号,编号名称,编号前缀,编号数值,编号说明",
                FieldEnglish = "autoid,autoname,autoadd,autovalue,autoinfo",
                sExcelWidthKey = "20,20,20,20,20",
                ExportSQL = "select * from  tb_autoid t where isdel='0' order by id asc",
            };
            settingsOut.FieldChina = i18n.basic.AutoID_Import_China;
            settings.ExpSetting = settingsOut;

            Us_N_ExportSettingBLL us_N_Export = new Us_N_ExportSettingBLL();
            us_N_Export.resDB = res;
            // Checks are tied to zero-based columns: 0 (autoid) and 1 (autoname) take CharAndMore
            // with iMin 2 and iMax 30, and 3 (autovalue) takes Int. Columns 2 and 4 have no check.
            us_N_Export.list.Add(new Us_N_Export_Item()
            {
                type = Us_N_Export_CKType.CharAndMore,
                typemore = new Us_N_Export_CKType_More()
                {
                    iMin = 2,
                    iMax = 30,
                    CName = i18n.basic.AutoID_AutoID
                },
                iColumn = 0
            });
            us_N_Export.list.Add(new Us_N_Export_Item()
            {
                type = Us_N_Export_CKType.CharAndMore,
                typemore = new Us_N_Export_CKType_More()
                {
                    iMin = 2,
                    iMax = 30,
                    CName = i18n.basic.AutoID_AutoName
                },
                iColumn = 1
            });
            us_N_Export.list.Add(new Us_N_Export_Item()
            {
                type = Us_N_Export_CKType.Int,
                iColumn = 3
            });

            APIResult apiResults = UsExport_Interface(ref settings, us_N_Export);
            return apiResults;
        }
        #endregion
        #region 专对导入导出的服务
        /// <summary>
        /// Overrides only Def_EXP_DataTableUpdate, turning it into a no-op.
        /// </summary>
        private class UsAutoIDContractResolver : UsImportContractResolverDefault
        {
            public override void Def_EXP_DataTableUpdate(ref DataTable dt)
            {
                return;
            }
        }
        #endregion
    }
}
