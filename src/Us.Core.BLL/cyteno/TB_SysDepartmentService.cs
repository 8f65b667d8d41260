using System.Data;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;

namespace Us.Core.BLL.cyteno
{
    public class TB_SysDepartmentService : OBaseImportService, IBLLService<TB_SysDepartment>, IImportService<TB_SysDepartment>, ITreeSelectService<TB_SysDepartment>
    {
        /// <summary>
        /// Copied into both the batch import settings and the per-row existence check, so one flag
        /// governs both import stages; nothing in this class changes it from false.
        /// </summary>
        private bool IsCheckUpdateKey = false;

        /// <summary>
        /// Lists undeleted departments, each with its dictionary type name and its count of
        /// undeleted users, then appends the optional filters, sorting and paging and wraps the
        /// page in an APIResult.
        /// </summary>
        public APIResult GetList(TB_SysDepartment entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            sSearch = "";
            sSQL = @"select * 
                ,(select codename from tb_systemdictionary c where c.codeid=t.deptype and codeof='deptype') as deptypename
                ,(select count(*) from tb_userinfo c where c.isdel='0' and c.depid=t.depid) as ucount
                from tb_sysdepartment t where isdel='0' ";
            // Name, ID, alias and English name are LIKE filters, while the type filter below uses
            // equality.
            sSearch += UsSQLCharTools.UsSQLSearchJoin("DepName", entity.sDepName, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("DepID", entity.sDepID, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("DepAliasName", entity.sDepAliasName, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("DepEName", entity.sDepEName, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("DepType", entity.sDepType, UsSQLCharOType.Equal, UsSQLCharLType.And);
            // "0" is the root parent (the import dictionary names it the top-level department),
            // and passing it skips the parent filter so departments at every level are listed.
            if (entity.sParentID != "0")
            {
                sSearch += UsSQLCharTools.UsSQLSearchJoin("ParentID", entity.sParentID, UsSQLCharOType.Equal, UsSQLCharLType.And);
            }
            // Sorting settings on pPage are prepared before UsSearchOrderBy turns them into the
            // ORDER BY that must come after all filters.
            SkySortInit(ref pPage);
            sSearch += UsSearchOrderBy(pPage);
            sSQL += sSearch;
            pPage.sSQL = sSQL;
            // res.PaginationPage fills pPage with the requested page, and its status code becomes
            // the result code before conversion.
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);
            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }

        public APIResult GetEntityByEntity(TB_SysDepartment entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }

        /// <summary>
        /// Behaves exactly like GetEntityByEntity, going through res.GetEntityByEntity rather than
        /// custom SQL.
        /// </summary>
        public APIResult GetEntityByEntitySQL(TB_SysDepartment entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }

        /// <summary>
        /// Returns one undeleted department by ID as a dictionary with an added parentname; the
        /// argument must be a TB_SysDepartment, otherwise the cast throws InvalidCastException.
        /// </summary>
        public APIResult V5_GetEntityByEntityObj(object entity)
        {
            TB_SysDepartment dentity = (TB_SysDepartment)entity;
            K_Web_Config_Basic kwc = KBasicConfigTools.KIOP_K_Web_Config_Config();
            // When no undeleted department matches parentid, as with the root value "0", ifnull
            // falls back to the configured organisation name that string.Format puts into {0}.
            sSQL = @"select *
,ifnull((select depname from tb_sysdepartment c where c.isdel='0' and c.depid=t.parentid),'{0}') as parentname 
from tb_sysdepartment t where  isdel='0' ";
            sSQL = string.Format(sSQL, kwc.oname);
            sSQL += UsSQLCharTools.UsSQLSearchJoin("ID", dentity.iID, UsSQLCharOType.Equal, UsSQLCharLType.And, null, true);
            return UsK_SQLToDict(sSQL);
        }

        public APIResult AddByEntity(TB_SysDepartment entity)
        {
            // An empty DepID gets the next value of the TB_SysDepartmentID auto-ID sequence.
            if (string.IsNullOrEmpty(entity.sDepID))
            {
                entity.sDepID = KAutoIDTools.UsGetAutoID("TB_SysDepartmentID");
            }
            // KeyIDIsHave counts deleted rows too, so a DepID held by a soft-deleted department is
            // also rejected instead of inserted.
            if (KeyIDIsHave(entity.sDepID))
            {
                return V3Basic_AddByEntityHave();
            }
            else
            {
                return V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
            }
        }

        public APIResult UpdateByEntity(TB_SysDepartment entity)
        {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }

        /// <summary>
        /// Counts rows with this DepID with no isdel filter, and returns false only when the scalar
        /// text is exactly "0". It overwrites sSQL, so callers must not rely on sSQL afterwards.
        /// </summary>
        public bool KeyIDIsHave(string sKeyID)
        {
            sSQL = "select count(*) from tb_sysdepartment where DepID='{0}'";
            sSQL = string.Format(sSQL, sKeyID == null ? null : sKeyID.Ext_SQLBadChar());
            sSQL = res.ExecuteSQLScalar(sSQL);
            if (sSQL == "0")
            { return false; }
            return true;
        }

        public APIResult DeleteByEntity(TB_SysDepartment entity)
        {
            // Delegates to the base delete using the entity's type name and its iID.
            return base.DeleteByEntity(entity.GetType().Name, entity.iID);
        }

        #region Import 导入

        /// <summary>
        /// Reads the spreadsheet, then runs a fixed pipeline over its DataTable: map column titles
        /// to English field names, translate display names back to codes, type-check showid, mark
        /// rows whose depid already exists, and drop blank rows.
        /// </summary>
        public APIResult UsImportGetList(TB_SysDepartment entity, ref PaginationPage pPage)
        {
            APIResult apires = new APIResult();
            // On import, iID carries the uploaded file path, not a row ID.
            string sFilePath = entity.iID;
            DataTable dt = UsToolsExcel2DataTable(sFilePath);
            UsImportSet_Object ipold = new UsImportSet_Object();
            // The dictionary query unions department types, every department (including deleted
            // ones) as codeof 'depid', and a synthetic root '0', so parent names in the sheet,
            // including the top level, translate to parent IDs; depid is the key checked against
            // RowIsExistSQL.
            UsImportSet_ImpIn sipi = new UsImportSet_ImpIn
            {
                FieldChina = "部门编号,部门名称,隶属部门,部门别名,英文名称,部门类型,显示顺序,部门领导,部门备注",
                FieldEnglish = "depid,depname,parentid,depaliasname,depename,deptype,showid,depleader,depinfo",
                DictionarySQL = @"select codeid,codename,codeof,isdel from tb_systemdictionary where codeof in ('deptype') 
union
select depid codeid ,depname codename,'depid' codeof ,isdel from tb_sysdepartment
union
select '0','顶级部门','depid','0' ",
                RowIsExistSQL = @"select depid from tb_sysdepartment t where 1=1 ",
                RowIsExistKey = "depid",
                RowClearKey = ""
            };
            sipi.IsCheckUpdateKey = IsCheckUpdateKey;
            // The hardcoded titles are replaced by the localized list, so spreadsheet headers must
            // match the current language's Department_Import_China.
            sipi.FieldChina = K_I18N_Basic.i18n.basic.Department_Import_China;
            ipold.ImpSetting = sipi;
            apires = UsImport_TitleCToEName(ref dt, ref ipold);

            // A failure to map the column titles ends the preview here with that step's message.
            if (apires.result != 0) return apires;
            var FTranslate = new System.Collections.Generic.List<UsImport_FieldTranslate>();
            FTranslate.Add(new UsImport_FieldTranslate { EnglishKey = "deptype", ChinaKey = "deptypename", DictionaryKey = "deptype" });
            // Parent cells are translated with IsSplitDict against the 'depid' entries; export
            // writes parents as "depid,depname", or "0,顶级部门" for the root.
            FTranslate.Add(new UsImport_FieldTranslate { EnglishKey = "parentid", ChinaKey = "parentname", DictionaryKey = "depid", IsSplitDict = true });
            apires = UsImport_FieldTranslate(ref dt, ref ipold, FTranslate);
            if (apires.result != 0) return apires;
            //检查数据类型
            System.Collections.Generic.List<Us_N_Export_DBCheckType> ckdata = new System.Collections.Generic.List<Us_N_Export_DBCheckType>();
            ckdata.Add(new Us_N_Export_DBCheckType { rname = "showid", ctype = Us_N_Export_CKType.Int });
            apires = UsImport_DataCheck(ref dt, ckdata);

            apires = UsImport_CheckIsExist(ref dt, ref ipold);
            if (apires.result != 0) return apires;
            // Blank rows are dropped after the existence check, and the remaining row count
            // becomes the page's record count.
            dt = UsImport_ClearNULLRow(dt, sipi.RowClearKey);
            pPage.dt = dt;
            pPage.iRecordCount = dt.Rows.Count;
            return apires;
        }

        /// <summary>
        /// Saves one imported row: DepID, DepName, ParentID and DepType are checked in that order,
        /// and the first empty one returns result -1 with a "please input" message naming that
        /// field.
        /// </summary>
        public APIResult UsImportUpdate(TB_SysDepartment entity)
        {
            APIResult apires = new APIResult();
            apires.result = -1;
            if (string.IsNullOrEmpty(entity.sDepID))
            {
                apires.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.basic.Department_DepID; return apires;
            }
            else if (string.IsNullOrEmpty(entity.sDepName))
            {
                apires.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.basic.Department_DepName; return apires;
            }
            else if (string.IsNullOrEmpty(entity.sParentID))
            {
                apires.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.basic.Department_ParentID; return apires;
            }
            else if (string.IsNullOrEmpty(entity.sDepType))
            {
                apires.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.basic.Department_DepType; return apires;
            }
            // Normalizes showid through Ext_ToInt so the numeric column receives an integer
            // string.
            entity.iShowID = entity.iShowID.Ext_ToInt().ToString();
            UsImport_IsExist usip = new UsImport_IsExist
            {
                ExistSQL = "select ID from tb_sysdepartment T where DepID='" + entity.sDepID.Ext_SQLBadChar() + "'",
                MainKey = entity.sDepID
            };
            usip.IsCheckUpdateKey = IsCheckUpdateKey;
            apires = UsImport_CheckIsExist(ref usip);
            if (apires.result == 0)
            {
                apires.msg = UsConst.sHTMLAddstr;
                switch (usip.IsExist)
                {
                    // A new department clears iID and goes through AddByEntity, which still
                    // rejects a DepID that already exists.
                    case UsImport_DataType.NotExist:
                        entity.iID = null;
                        apires = AddByEntity(entity);
                        break;
                    case UsImport_DataType.IsExist:
                        entity.iID = usip.ExistValue;
                        // Updating an existing row also sets isdel to "0", which restores a
                        // soft-deleted department found by the lookup.
                        entity.sIsDel = "0";
                        apires.msg = UsConst.sHTMLEditstr;
                        apires = UpdateByEntity(entity);
                        break;
                    case UsImport_DataType.IsExistNoUpdate:
                        // -9 marks a row that exists but must not be updated, kept apart from the
                        // -1 validation failures.
                        apires.result = -9;
                        apires.msg = UsConst.sHTMLImportstr;
                        break;
                }
            }
            return apires;
        }

        #endregion Import 导入

        #region Export 导出

        /// <summary>
        /// Exports undeleted departments ordered by parentid, showing type and parent as names;
        /// parents are written as "depid,depname" and top-level ones as "0,顶级部门", which is the form
        /// the import translation reads.
        /// </summary>
        public APIResult UsExportFile(TB_SysDepartment entity, string sTitle)
        {
            UsImportSet_Object ipold = new UsImportSet_Object();
            ipold.isImport = false;
            UsImportSet_ImpOut sexport = new UsImportSet_ImpOut
            {
                sShowName = sTitle,
                FieldChina = "部门编号,部门名称,隶属部门,部门别名,英文名称,部门类型,显示顺序,部门领导,部门备注",
                FieldEnglish = "depid,depname,parentname,depaliasname,depename,deptypename,showid,depleader,depinfo",
                sExcelWidthKey = "10,25,25,25,25,25,10,20,30",
                ExportSQL = @"
select * from (select * 
,(select codename from tb_systemdictionary c where c.codeid=t.deptype and codeof='deptype') as deptypename
, ifnull((select  concat_ws(',',depid,depname) from tb_sysdepartment c where c.depID=t.parentid and t.parentid!='0'),'0,顶级部门')  as parentname
from tb_sysdepartment t) as newtable where isdel='0' order by parentid asc
						"
            };
            sexport.FieldChina = K_I18N_Basic.i18n.basic.Department_Import_China;
            ipold.ExpSetting = sexport;
            Us_N_ExportSettingBLL exportBLL = new Us_N_ExportSettingBLL
            {
                resDB = res
            };
            // Column indexes count from 0 in FieldEnglish order: 2 is parentname with a ShowID
            // item, 5 uses the deptype dictionary, 6 is an integer check, 0 limits DepID to 1–500
            // characters and 1 limits DepName to 2–30.
            exportBLL.list.Add(new Us_N_Export_Item { key = Us_N_Export_Enum.ShowID, iColumn = 2 });
            exportBLL.list.Add(new Us_N_Export_Item { key = Us_N_Export_Enum.Dictionary, ckey = Us_N_Export_Dict.deptype, iColumn = 5 });
            exportBLL.list.Add(new Us_N_Export_Item { type = Us_N_Export_CKType.Int, iColumn = 6 });
            exportBLL.list.Add(new Us_N_Export_Item { type = Us_N_Export_CKType.CharAndMore, typemore = new Us_N_Export_CKType_More { iMin = 1, iMax = 500, CName = K_I18N_Basic.i18n.basic.Department_DepID }, iColumn = 0 });
            exportBLL.list.Add(new Us_N_Export_Item { type = Us_N_Export_CKType.CharAndMore, typemore = new Us_N_Export_CKType_More { iMin = 2, iMax = 30, CName = K_I18N_Basic.i18n.basic.Department_DepName }, iColumn = 1 });

            APIResult apires = UsExport_Interface(ref ipold, exportBLL);
            return apires;
        }

        #endregion Export 导出

        #region ztree目录树或其他树状结构

        /// <summary>
        /// Returns a flat ztree node list: a synthetic root with id "0", pId "-1" and the
        /// organisation name, then departments whose pid links them to their parent, so top-level
        /// departments (pid "0") hang under the root.
        /// </summary>
        public APIResult UsEditTreeSelect(UsOtherKey Key, TB_SysDepartment entity)
        {
            APIResult apires = new APIResult();
            K_Web_Config_Basic kwc = KBasicConfigTools.KIOP_K_Web_Config_Config();
            sSQL = @"
                select depid as id,depname as name,parentid as pid,1 as open,id AS _id,'d' AS d ,'&#xe70c;' AS usicon
                ,showid
                 from tb_sysdepartment where isdel='0' ";
            // For MoveTree only top-level departments are listed.
            if (Key.Key == UsEnumOtherKey.MoveTree)
            {
                sSQL = @"
                select depid as id,depname as name,parentid as pid,1 as open,id AS _id,'d' AS d ,'&#xe70c;' AS usicon
                ,showid
                 from tb_sysdepartment where isdel='0' and parentid='0'";
            }
            sSearch = "";
            sSearch += UsSQLCharTools.UsSQLSearchJoin("DepID", entity.sDepID, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("DepName", entity.sDepName, UsSQLCharOType.Like, UsSQLCharLType.And);
            // Here the type filter uses LIKE, unlike the equality filter in GetList.
            sSearch += UsSQLCharTools.UsSQLSearchJoin("DepType", entity.sDepType, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSQL += sSearch;
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQL, ref dt);
            System.Collections.Generic.List<ZtreeItemV> list = new System.Collections.Generic.List<ZtreeItemV>();
            ZtreeItemV rootV = new ZtreeItemV { id = "0", pId = "-1", d = "d", name = kwc.oname, open = true, usicon = "&#xe8fc;", _id = "0" };
            list.Add(rootV);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow rowt = dt.Rows[i];
                ZtreeItemV temp = new ZtreeItemV();
                temp = (ZtreeItemV)res.DataRowToEntityV2(rowt, temp, false);
                // The query selects the constant 1 as open, so nodes whose value reads back as "1"
                // are shown expanded.
                if (rowt["open"].Ext_IsDBNull() == "1")
                {
                    temp.open = true;
                }
                list.Add(temp);
            }
            apires.msg = "";
            apires.data = list;
            return apires;
        }

        /// <summary>
        /// Reparents the listed departments under pid and renumbers their showid by position; for
        /// example, cid "A,B" gives A showid 1 and B showid 2. All updates are sent as one
        /// semicolon-joined batch.
        /// </summary>
        public APIResult UsEditTreeMoveSave(ZtreeMoveSaveEntity tentity)
        {
            string pid = tentity.pid.Ext_SQLBadChar();
            string[] arrid = tentity.cid.Split(",".ToCharArray());
            string sqlall = "";
            string scom = @"update tb_sysdepartment set parentid='{0}',showid={1} where depid='{2}'";
            for (int i = 0; i < arrid.Length; i++)
            {
                string sqlcur = string.Format(scom, pid, (i + 1).ToString(), arrid[i].Ext_SQLBadChar());
                sqlall = sqlall + sqlcur + ";";
            }
            res.ExecuteSQL(sqlall);
            APIResult api = new APIResult { msg = UsConst.sHTMLSaveSuccessstr };
            return api;
        }

        #endregion ztree目录树或其他树状结构
    }
}
