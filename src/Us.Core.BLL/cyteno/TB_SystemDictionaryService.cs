/*
 * Manages system dictionary entries and their category groups. It covers a paged list, single
 * fetch, add with a duplicate check on the CodeID plus CodeOf pair, update, delete, and Excel
 * import and export. UsOther is one entry point that chooses, from a key value, between building
 * the group tree, moving groups, rendering a sort list and saving a new order. All SQL is
 * assembled as text in the shared sSQL field and run through res. Import is two-staged:
 * UsImportGetList previews a spreadsheet with existence flags, and UsImportUpdate then adds or
 * updates one row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;

using Us.Core.FrameWork;
using Us.Core.Entity;
using Us.Core.FrameWork.UsOBasic;
using Us.Standard.UsTools;
using Us.Core.FrameWork.UsOBasic.K_I18N_Core;
using Us.Core.FrameWork.UsTools.WebMVC;
using Us.Core.FrameWork.UsOBasic.K_I18N_Basic;
using Us.Standard.UsTools.Core;

namespace Us.Core.BLL.cyteno
{
    public class TB_SystemDictionaryService : BaseService, IBLLService<TB_SystemDictionary>, IImportService<TB_SystemDictionary> {

        /// <summary>
        /// Passed into both the import settings and the single-row existence check, so both stages
        /// treat existing rows the same way. Here it is fixed at false.
        /// </summary>
        private bool IsCheckUpdateKey = false;

        public APIResult GetList(TB_SystemDictionary entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            sSearch = "";
            // Both yes/no name columns are computed in the inner select, so filters and sorting
            // can use codestatename and isenablename.
            sSQL = @"select * from (select * 
,(select codename from tb_systemdictionary c where c.codeid=t.codestate and codeof='yesno') as codestatename
,(select codename from tb_systemdictionary c where c.codeid=t.isenable and codeof='yesno') as isenablename
 from tb_systemdictionary t) as newtable where isdel='0'";

            sSearch += UsSQLCharTools.UsSQLSearchJoin("CodeID", entity.sCodeID, UsSQLCharOType.Like);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("CodeName", entity.sCodeName, UsSQLCharOType.Like);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("CodeType", entity.sCodeType, UsSQLCharOType.Like);
            // A CodeOf of null or "0" adds no category filter, so "0" lists every category.
            if (entity.sCodeOf != null && entity.sCodeOf != "0") {
                sSearch += UsSQLCharTools.UsSQLSearchJoin("CodeOf", entity.sCodeOf);
            }
            sSearch += UsSQLCharTools.UsSQLSearchJoin("IsEnable", entity.sIsEnable);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("CodeState", entity.sCodeState);
            SkySortInit(ref pPage);
            sSearch += UsSearchOrderBy(pPage);
            sSQL += sSearch;
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);
            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }
        public APIResult GetEntityByEntity(TB_SystemDictionary entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult GetEntityByEntitySQL(TB_SystemDictionary entity) {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult AddByEntity(TB_SystemDictionary entity) {
            // The composite key is joined with a hyphen, and KeyIDIsHave splits it at the last
            // hyphen. CodeID may therefore contain hyphens but CodeOf may not: "A-B-yesno" splits
            // into "A-B" and "yesno".
            if (KeyIDIsHave(entity.sCodeID + "-" + entity.sCodeOf)) {
                return V3Basic_AddByEntityHave();
            } else {
                int r = res.AddByEntity(entity);
                return V3Basic_AddByEntityAPIResult(r);
            }
        }
        public APIResult UpdateByEntity(TB_SystemDictionary entity) {
            int r=res.UpdateByEntity(entity);
            return V3Basic_UpdateByEntityAPIResult(r);
        }
        public bool KeyIDIsHave(string sKeyID) {
            // A key with no hyphen gives -1 here, and Substring(0, -1) throws
            // ArgumentOutOfRangeException.
            int iSplit = sKeyID.LastIndexOf("-");
            string[] sZ = new string[] { sKeyID.Substring(0, iSplit), sKeyID.Substring(iSplit + 1) };
            sSQL = "select count(*) from tb_systemdictionary where isdel='0' and CodeID='{0}' and CodeOf='{1}'";
            sSQL = string.Format(sSQL, UsSQLQuote(sZ[0]), UsSQLQuote(sZ[1]));
            sSQL = res.ExecuteSQLScalar(sSQL);
            if (sSQL == "0") {
                return false;
            } else {
                return true;
            }
        }
        public APIResult DeleteByEntity(TB_SystemDictionary entity) {
            return DeleteByEntity(entity.GetType().Name, entity.iID, true, "");
        }

        /// <summary>
        /// 通用的其他功能 都可以在此实现
        /// </summary>
        /// <param name="Key">key</param>
        /// <returns>返回值</returns>
        public APIResult UsOther(UsOtherKey Key)
        {
            var rKeyEntity = new APIResult();
            // Key One puts the group tree in data, and Two saves group moves into result. Three
            // returns the sort-list HTML in msg, and Four saves a new order into result. Any other
            // key returns an empty APIResult. For Two to Four, a wrong oKey type throws
            // InvalidCastException.
            if (Key.Key == UsEnumOtherKey.One)
            {
                rKeyEntity = UsGetTree();
            }
            else if (Key.Key == UsEnumOtherKey.Two)
            {
                var iKey = (KCore_UserMenu_Add)Key.oKey;
                rKeyEntity.result = UsSaveTreeMove(iKey.sParentID, iKey.sCurrentID);

            }
            else if (Key.Key == UsEnumOtherKey.Three)
            {
                var iKey = (KCore_SystemDictionary_Add)Key.oKey;
                rKeyEntity.msg = UsSortGetInfo(iKey.sCodeOf);

            }
            else if (Key.Key == UsEnumOtherKey.Four)
            {
                var iKey = (KCore_SystemDictionary_Add)Key.oKey;
                rKeyEntity.result = UsEditSortSave(iKey.sValue);

            }

            return rKeyEntity;
        }

        /// <summary>
        /// Returns one flat node per live group, ordered by showid and then newest id first. A
        /// node's id is its CodeOf, pId is ParentID, and _id is the row id, so parent links go
        /// through CodeOf rather than the numeric id.
        /// </summary>
        private APIResult UsGetTree()
        {
            APIResult rKeyEntity = new APIResult();
            sSQL = "select * from tb_systemdictionarygroup where IsDel='0' order by showid asc,id desc";
            DataTable dt = new DataTable();

            res.ExecuteSQL(sSQL, ref dt);
            List<ZtreeItemICON> treelist = new List<ZtreeItemICON>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];

                ZtreeItemICON tt = new ZtreeItemICON() 
                { 
                    id = dr["CodeOf"].Ext_IsDBNull(),
                    name = dr["CodeOfName"].Ext_IsDBNull(), 
                    pId = dr["ParentID"].Ext_IsDBNull(), 
                    open = true,
                    _id = dr["id"].Ext_IsDBNull()
                };

                // Searches the same table for rows whose ParentID equals this node's CodeOf. Only
                // nodes that have children get the icon. This scans the table once per row.
                DataRow[] ddr=dt.Select("ParentID='" + tt.id + "'");
                if (ddr.Length>0) {
                    tt.usicon = "&#xe67f;";
                }
                treelist.Add(tt);
            }
            rKeyEntity.data = treelist;
            return rKeyEntity;
        }

        public int UsSaveTreeMove(string sPID, string sCID)
        {
            var result = 0;

            // sCID is a comma list of CodeOf values in their new order under sPID. Each gets that
            // parent and a 1-based ShowID from its position, so "a,b" gives a ShowID 1 and b
            // ShowID 2. All the updates are joined with semicolons and sent in one ExecuteSQL
            // call.
            string[] ssCID = sCID.Split(",".ToCharArray());
            string sSQLS = "";
            for (int i = 0; i < ssCID.Length; i++)
            {
                sSQL = "update tb_systemdictionarygroup set ParentID='" + UsSQLQuote(sPID) + "',ShowID=" + (i + 1) + " where CodeOf='" + UsSQLQuote(ssCID[i]) + "'";
                sSQLS = sSQLS + sSQL + ";";
            }
            res.ExecuteSQL(sSQLS);


            // Always returns 0, whatever the update did.
            return result;
        }

        public string UsSortGetInfo(string CodeOf)
        {
            var sResult = "";
            // Lists the live entries of one category in display order, with ties broken by
            // ascending id. Each becomes an li whose key is the row id and whose text is the
            // HTML-encoded CodeName. An empty category gives an empty string.
            sSQL = "select * from tb_systemdictionary where isdel='0' and CodeOf='" + UsSQLQuote(CodeOf) + "'  order by showid asc,id asc";
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQL, ref dt);
            string xItem = "<li key=\"{0}\">{1}</li>";
            string sItem = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                sItem = string.Format(xItem, dt.Rows[i]["id"].ToString(), HttpUtility.HtmlEncode(dt.Rows[i]["CodeName"].ToString()));
                sResult += sItem + "\r\n";
            }
            return sResult;
        }

        public int UsEditSortSave(string sValue)
        {

            // sValue is a comma list of row ids in the wanted order, and each row's ShowID becomes
            // its 1-based position. The method returns 0 regardless of the outcome.
            string[] sV = sValue.Split(",".ToCharArray());
            string sSQLS = "";
            for (int i = 0; i < sV.Length; i++)
            {
                sSQLS += "update tb_systemdictionary set ShowID=" + (i + 1) + " where id='" + UsSQLQuote(sV[i]) + "';";
            }
            res.ExecuteSQL(sSQLS);
            return 0;
        }

        private static string UsSQLQuote(string sValue)
        {
            if (sValue == null)
            {
                return sValue;
            }
            return sValue.Replace("\\", "\\\\").Replace("'", "''");
        }
        #region 导入导出

        public APIResult UsImportGetList(TB_SystemDictionary entity, ref PaginationPage pPage) {
            APIResult rr = new APIResult();

            //获取传入参数 进行解析
            var FilePath = entity.iID;

            // In this import path, iID carries the uploaded spreadsheet's file path, not a record
            // id.
            System.Data.DataTable tableData = UsToolsExcel2DataTable(FilePath);
            UsImportSet_Object uxs = new UsImportSet_Object();
            UsImportSet_ImpIn ss1 = new UsImportSet_ImpIn()
            {
                FieldChina = "字典编号,字典名称,字典分类,字典类型,显示顺序,是否启用,系统字典",
                FieldEnglish = "codeid,codename,codeof,codetype,showid,isenable,codestate",
                DictionarySQL = @"select codeid,codename,codeof,isdel from tb_systemdictionary where codeof in ('yesno')",
                RowIsExistSQL = @"select codeid,codeof from tb_systemdictionary where 1=1",
                RowIsExistKey = @"codeid,codeof",
                RowClearKey = @"codeid",
                IsCheckUpdateKey=IsCheckUpdateKey
            };
            // Spreadsheet headers are matched against this localised list, which maps position by
            // position onto the FieldEnglish names.
            ss1.FieldChina = K_I18N_Basic.i18n.basic.Dictionary_Import_China;
            uxs.ImpSetting = ss1;


            // Each later step works on the English column names set up here. Any step that returns
            // a nonzero result ends the preview early.
            rr = UsImport_TitleCToEName(ref tableData, ref uxs);
            if (rr.result != 0) {
                return rr;
            }

            //处理字典
            List<UsImport_FieldTranslate> trans = new List<UsImport_FieldTranslate>();
            // The spreadsheet holds yes/no names for codestate and isenable. These are trimmed and
            // translated back into codes using the yesno dictionary.
            trans.Add(new UsImport_FieldTranslate() { EnglishKey = "codestate", ChinaKey = "codestatename", DictionaryKey = "yesno" ,needTrim=true});
            trans.Add(new UsImport_FieldTranslate() { EnglishKey = "isenable", ChinaKey = "isenablename", DictionaryKey = "yesno", needTrim = true });
            rr = UsImport_FieldTranslate(ref tableData, ref uxs, trans);
            if (rr.result != 0) {
                return rr;
            }

            List<Us_N_Export_DBCheckType> rchecks = new List<Us_N_Export_DBCheckType>();
            rchecks.Add(new Us_N_Export_DBCheckType(){ rname="showid",ctype=Us_N_Export_CKType.Int});
            rr = UsImport_DataCheck(ref tableData, rchecks);

            //处理是否存在数据的业务逻辑
            //第一步 增加一个表头中没有的数据
            UsImport_DataTableIDAdd(ref tableData, "id", "isexist");
            //2、判断是否存在
            rr = UsImport_CheckIsExist(ref tableData, ref uxs, "isexist");
            if (rr.result != 0) {
                return rr;
            }



            #region tableData额外处理
            // 清理空行
            tableData = UsImport_ClearNULLRow(tableData, ss1.RowClearKey);

            #endregion
            // The preview table and its row count are returned through pPage rather than in rr.
            pPage.dt = tableData;
            pPage.iRecordCount = tableData.Rows.Count;



            return rr;
        }

        public APIResult UsImportUpdate(TB_SystemDictionary entity) {
            var rr = new APIResult();
            rr.result = -1;

            // Required fields are checked in order, and the first empty one returns -1 with a
            // localised prompt naming that field.
            if (string.IsNullOrEmpty(entity.sCodeID)) {
                rr.msg= K_I18N_Basic.i18n.common.Common_Please_Input+ K_I18N_Basic.i18n.basic.Dictionary_CodeID; 
                return rr;
            }
            if (string.IsNullOrEmpty(entity.sCodeName)) {
                rr.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.basic.Dictionary_CodeName;
                return rr;
            }

            if (string.IsNullOrEmpty(entity.sCodeOf)) {
                rr.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.basic.Dictionary_CodeOf;
                return rr;
            }

            if (string.IsNullOrEmpty(entity.iShowID)) {
                rr.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.common.Common_ShowID;
                return rr;
            }

            if (string.IsNullOrEmpty(entity.sCodeState)) {
                rr.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.basic.Dictionary_CodeState;
                return rr;
            }

            // ShowID arrives as text and is normalised through an integer, so "03" is stored as
            // "3".
            entity.iShowID = entity.iShowID.Ext_ToInt().ToString();

            // Existence is decided by the CodeID plus CodeOf pair, the same key used by the
            // preview and by AddByEntity.
            string sSQLCheck = "codeid='" + UsSQLCharSearchBad.UsSQLSearchBadCharV2(entity.sCodeID) + "' and codeof='" + UsSQLCharSearchBad.UsSQLSearchBadCharV2(entity.sCodeOf) + "'";

             var ssCheck = new UsImport_IsExist()
            {
                ExistSQL = "select ID from tb_systemdictionary where " + sSQLCheck,
                 MainKey = entity.sCodeID,
                 IsCheckUpdateKey=IsCheckUpdateKey
            };
            APIResult rIsExist = UsImport_CheckIsExist(ref ssCheck, null);
            if (rIsExist.result == 0) {
                rIsExist.msg = UsConst.sHTMLAddstr;
                if (ssCheck.IsExist == UsImport_DataType.NotExist) {
                    // For a new row, the ID is cleared so the insert does not carry over an
                    // incoming value.
                    entity.iID = null;
                    rIsExist = AddByEntity(entity);
                } else if (ssCheck.IsExist == UsImport_DataType.IsExist) {
                    entity.iID = ssCheck.ExistValue;
                    // A match may be a soft-deleted row, and setting isdel to "0" brings it back
                    // as live during the update.
                    entity.sIsDel = "0";//恢复的逻辑
                    rIsExist.msg = UsConst.sHTMLEditstr;
                    rIsExist = UpdateByEntity(entity);

                } else if (ssCheck.IsExist == UsImport_DataType.IsExistNoUpdate) {
                    // -9 marks a row that exists but is not to be updated, so it is told apart
                    // from a failure.
                    rIsExist.result = -9;
                    rIsExist.msg = UsConst.sHTMLImportstr;
                }


            }

            return rIsExist;
        }

        /// <summary>
        /// Exports live entries sorted by category, display order and name. The yes/no columns are
        /// written as names, isenablename and codestatename, rather than codes, so an exported file
        /// can be re-imported through the name translation above.
        /// </summary>
        public APIResult UsExportFile(TB_SystemDictionary entity,string sTitle) {
            //1、基本的设置
            UsImportSet_Object uxs = new UsImportSet_Object();
            uxs.isImport = false;

            //1.1设置导出的信息
            UsImportSet_ImpOut oo = new UsImportSet_ImpOut()
            {
                sShowName = sTitle,
                ExportSQL= @"select * from (select * 
,(select codename from tb_systemdictionary c where c.codeid=t.codestate and codeof='yesno') as codestatename
,(select codename from tb_systemdictionary c where c.codeid=t.isenable and codeof='yesno') as isenablename
 from tb_systemdictionary t) as newtable where isdel='0' order by codeof asc ,showid asc,codename asc",
                FieldChina= "字典编号,字典名称,字典分类,字典类型,显示顺序,是否启用,系统字典",
                FieldEnglish= "codeid,codename,codeof,codetype,showid,isenablename,codestatename",
                sExcelWidthKey= "20,20,20,20,20,20,20"
            };
            uxs.ExpSetting = oo;
            oo.FieldChina = K_I18N_Basic.i18n.basic.Dictionary_Import_China;

            //2、校验
            Us_N_ExportSettingBLL uls = new Us_N_ExportSettingBLL();
            uls.resDB = res;
            // iColumn is the position in FieldEnglish. Column 0, codeid, must be 1 to 500
            // characters and column 1, codename, 2 to 30. Column 4, showid, must be an integer,
            // and columns 5 and 6 must be yes/no dictionary values.
            uls.list.Add(new Us_N_Export_Item() { type= Us_N_Export_CKType.CharAndMore,typemore=new Us_N_Export_CKType_More() { iMin=1,iMax=500,CName=K_I18N_Basic.i18n.basic.Dictionary_CodeID},iColumn=0 });
            uls.list.Add(new Us_N_Export_Item() { type = Us_N_Export_CKType.CharAndMore, typemore = new Us_N_Export_CKType_More() { iMin=2,iMax=30, CName = K_I18N_Basic.i18n.basic.Dictionary_CodeName }, iColumn = 1 });
            uls.list.Add(new Us_N_Export_Item() { type = Us_N_Export_CKType.Int, iColumn = 4 });
            uls.list.Add(new Us_N_Export_Item() { key= Us_N_Export_Enum.Dictionary, ckey= Us_N_Export_Dict.yesno, iColumn = 5 });
            uls.list.Add(new Us_N_Export_Item() { key= Us_N_Export_Enum.Dictionary, ckey= Us_N_Export_Dict.yesno, iColumn = 6 });

            APIResult rr = UsExport_Interface(ref uxs,uls);
            return rr;
        }
        #endregion
    }
}
