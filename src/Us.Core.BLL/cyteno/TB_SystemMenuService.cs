/*
 * Business logic for the system menu table, covering listing, single-record reads, add and update,
 * import and export through Excel, and the tree and LayUI menu structures shown to the front end.
 * Most methods build MySQL text in the inherited sSQL and sSearch fields, run it through the
 * inherited res data object, and wrap rows in an APIResult. Because sSQL and sSearch are shared
 * instance fields, each method resets or reassigns them before use, and two calls on the same
 * instance must not overlap. Import runs in two stages: UsImportGetList parses and checks the
 * sheet, then UsImportUpdate saves each row through AddByEntity or UpdateByEntity. Menu button
 * choices are saved by a separate button service whenever a menu is added or updated.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Standard.UsTools;
using Us.Core.FrameWork.UsTools;
using Us.Core.Entity;
using Us.Core.FrameWork.Utils;

namespace Us.Core.BLL.cyteno
{
	/// <summary>
	/// 3层表数据表逻辑层
	/// </summary>
    public class TB_SystemMenuService : BaseService, IBLLService<TB_SystemMenu>, IImportService<TB_SystemMenu>, ITreeSelectService<TB_SystemMenu>, IKN_MenuService
    {
        #region 接口实现
        // ------INSERT------
        /***********************************
         * 接口实现
         ***********************************/
        public APIResult GetList(TB_SystemMenu entity, ref PaginationPage pPage)
        {
            // Reset the result code first, because _apiresult is a shared field that may still
            // hold the result of an earlier call.
            _apiresult.result = 0;
            //页面请求传递参数SQL
            sSearch = "";
            // The inner select adds the display names for isenable and mtarget from the dictionary
            // table, plus ccount, the number of live tb_systemmenu_add rows with matype '1' for
            // this menu. Wrapping it as newtable lets the appended filters and ORDER BY use those
            // computed columns too.
            sSQL = @"select * from (select * 
,(select  codename from tb_systemdictionary c where c.codeid=t.isenable and codeof='YesNo') as isenablename
,(select  codename from tb_systemdictionary c where c.codeid=t.mtarget and codeof='MTarget') as mtargetname
,(select count(*) from tb_systemmenu_add c where c.isdel='0' and c.matype='1' and c.menuid=t.menuid) as ccount
 from tb_systemmenu t) as newtable where isdel='0'";

            // Each search join appends one AND condition to sSearch. Name, URL and tooltip use
            // Like, while the enable flag and target use Equal.
            sSearch += UsSQLCharTools.UsSQLSearchJoin("MenuName", entity.sMenuName, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("IsEnable", entity.sIsEnable, UsSQLCharOType.Equal, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("MTarget", entity.sMTarget, UsSQLCharOType.Equal, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("MNURL", entity.sMNURL, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("MToolTip", entity.sMToolTip, UsSQLCharOType.Like, UsSQLCharLType.And);

            //树的SQL条件
            if (entity.sParentID != null && entity.sParentID != "0")
            {
                // The parent filter is added only for a real tree node. A null parent or "0" lists
                // menus under every parent.
                sSearch += UsSQLCharTools.UsSQLSearchJoin("ParentID", entity.sParentID, UsSQLCharOType.Equal, UsSQLCharLType.And);
            }

            //处理Skyui 前端界面限制建工作表单排序问题
            this.SkySortInit(ref pPage);
            //处理排序问题
            sSearch += this.UsSearchOrderBy(pPage);

            // The ORDER BY has to be appended after all the conditions, so sSearch is completed
            // before it is joined to the base query.
            sSQL += sSearch;
            // The final SQL is stored on the page object as well, so the paging helper and later
            // steps can see the exact query that was run.
            pPage.sSQL = sSQL;
            // Paging fills pPage with rows and counts. The base helper then turns that page into
            // the APIResult payload.
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);
            _apiresult = base.V3Basic_GetListToAPIResult(_apiresult, ref pPage);

            return _apiresult;
        }
        /// <summary>
        /// Reads one menu by the given entity through the data object and wraps it in the standard
        /// single-entity result.
        /// </summary>
        public APIResult GetEntityByEntity(TB_SystemMenu entity)
        {
            return base.V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        /// <summary>
        /// Makes the same res.GetEntityByEntity call as GetEntityByEntity, so both return the same
        /// shape.
        /// </summary>
        public APIResult GetEntityByEntitySQL(TB_SystemMenu entity)
        {
            return base.V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult V5_GetEntityByEntityObj(object entity)
        {
            // A direct cast, so passing any other type throws InvalidCastException.
            TB_SystemMenu objSql = (TB_SystemMenu)entity;
            //自框架生成 DataToInspection_GetEntityByEntity模板
            sSQL = @"select *
,ifnull((select MenuName from tb_systemmenu c where c.isdel='0' and c.MenuID=t.parentid),'顶级菜单') as parentname 
from tb_systemmenu t where  isdel='0' ";
            // Filters on ID only. The extra arguments go to the search join helper as given, and
            // the result comes back as a dictionary through UsK_SQLToDict.
            sSQL += UsSQLCharTools.UsSQLSearchJoin("ID", objSql.iID, UsSQLCharOType.Equal, UsSQLCharLType.And, null, true);
            return base.UsK_SQLToDict(sSQL);
        }
        /// <summary>
        /// Adds a menu only when its MenuID is not already live. Otherwise it returns the base
        /// "already exists" result without writing anything.
        /// </summary>
        public APIResult AddByEntity(TB_SystemMenu entity)
        {
            //判断是否存在该主键值，使用项目GUID判断
            if (KeyIDIsHave(entity.sMenuID))
            {
                return base.V3Basic_AddByEntityHave();
            }
            // A fresh MenuID and MGUID are always generated here, so any MenuID supplied by the
            // caller is used only for the duplicate check above.
            entity.sMenuID = KAutoIDTools.UsGetAutoID("MenuID");
            entity.sMGUID = UsKGUIDTools.UsGetGUID(32);
            // Button rows are saved before the menu row, using the new MenuID, so they are written
            // even if the insert that follows fails.
            AddUpdateTB_SystemMenuButton(entity.sMenuID, entity.sMenuButton);
            return base.V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
        }
        public APIResult UpdateByEntity(TB_SystemMenu entity)
        {
            // Button rows are saved for the caller's MenuID first, and then the menu row is
            // updated.
            AddUpdateTB_SystemMenuButton(entity.sMenuID, entity.sMenuButton);
            return base.V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }
        public void AddUpdateTB_SystemMenuButton(string MenuID, string FuncID)
        {
            // A new button service instance is created for each call, so its own SQL fields do not
            // collide with this instance's sSQL.
            TB_SystemMenuButtonService vTB_SystemMenuButtonService = new TB_SystemMenuButtonService();
            vTB_SystemMenuButtonService.AddUpdateTB_SystemMenuButton(MenuID, FuncID);

        }
        /// <summary>
        /// Counts live rows with this MenuID. Only the exact string "0" counts as absent, and any
        /// other scalar text is treated as present.
        /// </summary>
        public bool KeyIDIsHave(string sKeyID)
        {
            sSQL = "select count(*) from tb_systemmenu where isdel='0' and MenuID='{0}'";
            // The key is escaped with UsSQLValue before being placed in the quoted literal, so a
            // quote in the id becomes a doubled quote.
            sSQL = string.Format(sSQL, UsSQLValue(sKeyID));
            sSQL = res.ExecuteSQLScalar(sSQL);
            if (sSQL == "0") { return false; }
            return true;
        }
        public APIResult DeleteByEntity(TB_SystemMenu entity)
        {
            // Deletion goes through the base class by table type name ("TB_SystemMenu") and the
            // row's ID.
            return base.DeleteByEntity(entity.GetType().Name, entity.iID);
        }
        #endregion
        #region 扩展接口实现
        // ------API------
        /***********************************
         * 扩展接口实现
         ***********************************/

        // 需要处理扩展按键的返回数据
        public APIResult UsOther(UsOtherKey Key)
        {
            // Any key other than MenuButtonHTML returns this empty APIResult unchanged.
            APIResult vv = new APIResult();
            if (Key.Key == UsEnumOtherKey.MenuButtonHTML)
            {
                vv = this.GetKN_GetSystemMenuButton();
            }
            return vv;
        }
        // 数据表对象的外部扩展接口 导入Excel导入内容 UsImportGetList
        public APIResult UsImportGetList(TB_SystemMenu entity, ref PaginationPage pPage)
        {
            // The uploaded file path arrives in entity.iID, and only the sheet named Sheet1 is
            // read.
            APIResult vv = new APIResult();


            //1. 解析上传的 Excel
            string sFile = entity.iID;
            //把Excel文件到一个表
            DataTable Excel_DT = base.UsToolsExcel2DataTable(sFile, "Sheet1");
            //2. 转换标题 将中文更改为对应表的英文标题
            UsImportSet_Object sOBJ = new UsImportSet_Object();
            // The two comma lists line up by position, so the Nth header title is renamed to the
            // Nth column name. DictionarySQL merges the mtarget and yesno dictionaries with a
            // pseudo dictionary named parentid made from live menus, which lets parent names be
            // translated like any other code.
            UsImportSet_ImpIn impIn = new UsImportSet_ImpIn()
            {
                FieldChina = "菜单编号,菜单图标,菜单名称,父级菜单,显示顺序,是否启用,打开方式,连接地址,菜单提示,菜单按钮",
                FieldEnglish = "menuid,larryicon,menuname,parentid,showid,isenable,mtarget,mnurl,mtooltip,menubutton",
                DictionarySQL = @"select codeid,codename,codeof,isdel from tb_systemdictionary where codeof in ('mtarget','yesno') 
                            union select menuid codeid,menuname codename,'parentid' codeof ,'0' isdel from  tb_systemmenu where isdel='0'",
                RowIsExistSQL = "select menuid from tb_systemmenu t where 1=1 ",
                RowIsExistKey = "menuid",
                RowClearKey = "",
                IsCheckUpdateKey = IsCheckUpdateKey
            };
            // The header titles are replaced with the localized list, so the literal FieldChina
            // above is not what gets matched.
            impIn.FieldChina = Us.Core.FrameWork.UsOBasic.K_I18N_Basic.i18n.basic.Menu_Import_China;
            sOBJ.ImpSetting = impIn;
            // Renames the DataTable columns in place. A nonzero result stops the import before any
            // translation happens.
            vv = base.UsImport_TitleCToEName(ref Excel_DT, ref sOBJ);
            if (vv.result != 0) { return vv; }

            //3. 字典翻译 将基础资料进行转换 不要写具体业务字典
            List<UsImport_FieldTranslate> vlist = new List<UsImport_FieldTranslate>()
            {
                new UsImport_FieldTranslate(){EnglishKey="isenable",ChinaKey="isenablename",DictionaryKey="yesno"},
                new UsImport_FieldTranslate(){EnglishKey="mtarget",ChinaKey="mtargetname",DictionaryKey="mtarget"},
                new UsImport_FieldTranslate(){EnglishKey="parentid",ChinaKey="parentname",DictionaryKey="parentid",IsSplitDict=true}
            };
            // Translates the display names in isenable, mtarget and parentid back into codes using
            // the dictionaries loaded from DictionarySQL.
            vv = base.UsImport_FieldTranslate(ref Excel_DT, ref sOBJ, vlist);
            if (vv.result != 0) { return vv; }

            //4. 各种数据合法性验证

            List<Us_N_Export_DBCheckType> DBCheckList = new List<Us_N_Export_DBCheckType>();
            // showid must be an integer, because it is used as the display order.
            DBCheckList.Add(new Us_N_Export_DBCheckType() { rname = "showid", ctype = Us_N_Export_CKType.Int });
            vv = base.UsImport_DataCheck(ref Excel_DT, DBCheckList);

            //5. 是否存在判断 返回存在、新增、错误
            vv = this.UsImport_CheckIsExist(ref Excel_DT, ref sOBJ, "isexist");

            // Only the result of the existence check decides whether the import preview stops
            // here.
            if (vv.result != 0) { return vv; }


            //6. 其他处理

            //   空行处理
            Excel_DT = base.UsImport_ClearNULLRow(Excel_DT, impIn.RowClearKey);


            //7.返回内容到前置界面
            pPage.dt = Excel_DT;
            // The record count is taken after empty rows are removed, so it matches the rows the
            // front end will show.
            pPage.iRecordCount = Excel_DT.Rows.Count;
            return vv;
        }
        /// <summary>
        /// 数据表对象的外部扩展接口 导入Excel的时候进行 数据修改
        /// </summary>
        /// <returns></returns>
        public APIResult UsImportUpdate(TB_SystemMenu entity)
        {
            APIResult vv = new APIResult();
            // Starts as failure, so each missing-field branch only has to set the message before
            // returning.
            vv.result = -1;
            if (string.IsNullOrEmpty(entity.sMenuName))
            {
                vv.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.basic.Menu_MenuName; return vv;
            }
            if (string.IsNullOrEmpty(entity.sParentID))
            {
                vv.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.basic.Menu_ParentID; return vv;
            }
            if (string.IsNullOrEmpty(entity.sIsEnable))
            {
                vv.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.common.Common_IsEnable; return vv;
            }
            // iShowID is a string property, which is why it goes through the same emptiness check
            // as the text fields.
            if (string.IsNullOrEmpty(entity.iShowID))
            {
                vv.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.common.Common_ShowID; return vv;
            }
            if (string.IsNullOrEmpty(entity.sMNURL))
            {
                vv.msg = K_I18N_Basic.i18n.common.Common_Please_Input + K_I18N_Basic.i18n.common.Common_LinkURL; return vv;
            }
            // Imported rows carry only MNURL, so it is copied into MURL to keep both link columns
            // the same.
            entity.sMURL = entity.sMNURL;
            // Normalizes the display order through Ext_ToInt, so for example "05" is stored as
            // "5".
            entity.iShowID = Standard.UsTools.UsKExten.Ext_ToInt(entity.iShowID).ToString();
            // The existence lookup matches MenuID regardless of isdel, so a soft-deleted menu with
            // the same id is found and revived by the update branch below.
            string sExistSQL = "select ID from tb_systemmenu T where MenuID='" + UsSQLValue(entity.sMenuID) + "'";
            
            UsImport_IsExist ss = new UsImport_IsExist()
            {
                ExistSQL = sExistSQL,
                MainKey = entity.sMenuID,
                IsCheckUpdateKey = IsCheckUpdateKey
            };
            vv = this.UsImport_CheckIsExist(ref ss);
            // The row is saved only when the existence check itself succeeded. Otherwise the
            // check's own result is returned.
            if (vv.result == 0)
            {
                vv.msg = UsConst.sHTMLAddstr;
                switch (ss.IsExist)
                {
                    // This is a new menu: iID is cleared and fresh ids are assigned, then the menu
                    // is inserted through AddByEntity, which also saves its buttons.
                    case UsImport_DataType.NotExist:
                        entity.iID = null;
                        entity.sMenuID = KAutoIDTools.UsGetAutoID("MenuID");
                        entity.sMGUID = UsKGUIDTools.UsGetGUID(32);
                        vv = this.AddByEntity(entity);
                        break;
                    case UsImport_DataType.IsExist:
                        // This is an existing menu: its ID is reused and isdel is set back to "0"
                        // before the normal update.
                        entity.iID = ss.ExistValue;
                        entity.sIsDel = "0";
                        vv.msg = UsConst.sHTMLEditstr;
                        vv = this.UpdateByEntity(entity);
                        break;
                    case UsImport_DataType.IsExistNoUpdate:
                        // The row exists but updating is not allowed, so -9 marks it as skipped
                        // rather than failed.
                        vv.result = -9; vv.msg = UsConst.sHTMLImportstr; break;
                }
            }


            return vv;
        }

        // 数据表对象的外部扩展接口 数据导出到Excel
        public APIResult UsExportFile(TB_SystemMenu entity, string sTitle)
        {

            // isImport = false switches the shared import/export settings object into export mode.
            UsImportSet_Object sOBJ = new UsImportSet_Object() { isImport = false };
            // Exported columns are the display forms. parentname is written as "parentid,menuname"
            // (for example "12,Users") through concat_ws, and the root menu '0' is left out. Rows
            // are ordered by parent and then by descending showid.
            UsImportSet_ImpOut ImpOut = new UsImportSet_ImpOut()
            {
                sShowName = sTitle,
                FieldChina = "菜单编号,菜单图标,菜单名称,父级菜单,显示顺序,是否启用,打开方式,连接地址,菜单提示,菜单按钮",
                FieldEnglish = "menuid,larryicon,menuname,parentname,showid,isenablename,mtargetname,mnurl,mtooltip,menubutton",
                sExcelWidthKey = "14,14,20,20,10,14,14,30,20,20",
                ExportSQL = @"select * from (select * 
                        ,(select  codename from tb_systemdictionary c where c.codeid=t.isenable and codeof='yesno') as isenablename
                        ,(select  codename from tb_systemdictionary c where c.codeid=t.mtarget and codeof='mtarget') as mtargetname
                        ,concat_ws(',',parentid,(select  menuname from tb_systemmenu c where c.menuid=t.parentid))  as parentname
                         from tb_systemmenu t) as newtable where isdel='0' and menuid!='0' 
                         order by parentid asc,showid desc "
            };

            // As in import, the localized title list replaces the literal FieldChina, so exported
            // headers match what import expects.
            ImpOut.FieldChina = Us.Core.FrameWork.UsOBasic.K_I18N_Basic.i18n.basic.Menu_Import_China;
            Us_N_ExportSettingBLL exportBLL = new Us_N_ExportSettingBLL();
            exportBLL.resDB = res;
            // Column indexes follow the FieldEnglish order: 0 menuid, 2 menuname, 3 parentname, 4
            // showid, 5 isenablename, 6 mtargetname.
            exportBLL.list.Add(new Us_N_Export_Item() { key = Us_N_Export_Enum.ClearToNoColumn, iColumn = 3, ext = "1001" });
            exportBLL.list.Add(new Us_N_Export_Item() { key = Us_N_Export_Enum.Dictionary, ckey = Us_N_Export_Dict.yesno, iColumn = 5 });
            exportBLL.list.Add(new Us_N_Export_Item() { key = Us_N_Export_Enum.Dictionary, ckey = Us_N_Export_Dict.mtarget, iColumn = 6 });
            exportBLL.list.Add(new Us_N_Export_Item() { type = Us_N_Export_CKType.Int, iColumn = 4 });
            // Menu id cells are constrained to 1 to 8 characters and menu name cells to 2 to 30,
            // with these captions used in the sheet's rules.
            exportBLL.list.Add(new Us_N_Export_Item() { type = Us_N_Export_CKType.CharAndMore, typemore = new Us_N_Export_CKType_More() { iMin = 1, iMax = 8, CName = "菜单编号" }, iColumn = 0 });
            exportBLL.list.Add(new Us_N_Export_Item() { type = Us_N_Export_CKType.CharAndMore, typemore = new Us_N_Export_CKType_More() { iMin = 2, iMax = 30, CName = "菜单名称" }, iColumn = 2 });
            sOBJ.ExpSetting = ImpOut;
            APIResult vv = base.UsExport_Interface(ref sOBJ, exportBLL);
            return vv;

        }

        //操作TreeSelect插件方式的API
        public APIResult UsEditTreeSelect(UsOtherKey Key, TB_SystemMenu entity)
        {
            // Loads flat tree nodes for the ztree plugin, aliasing columns to id, name, pid, open
            // and _id so each row maps directly onto ZtreeItemV.
            APIResult vv = new APIResult();
            sSQL = @"
                select menuid as id,menuname as name,parentid as pid,isopen as open,id as _id,'m' as d ,larryicon as usicon
                ,showid,mnurl
                 from tb_systemmenu where isdel='0' 
                 ";
            sSearch = "";
            sSearch += UsSQLCharTools.UsSQLSearchJoin("MenuID", entity.sMenuID, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("MenuName", entity.sMenuName, UsSQLCharOType.Like, UsSQLCharLType.And);
            sSearch += UsSQLCharTools.UsSQLSearchJoin("MTarget", entity.sMTarget, UsSQLCharOType.Like, UsSQLCharLType.And);

            // Both select-load modes force enabled menus and keep only menus granted to the role
            // whose id is passed in Key.oKey.
            if (Key.Key == UsEnumOtherKey.ZTreeSelectLoad || Key.Key == UsEnumOtherKey.ZTreeSelect2Load)
            {
                entity.sIsEnable = "1";
                sSearch += UsSQLCharTools.UsSQLSearchJoin("IsEnable", entity.sIsEnable, UsSQLCharOType.Equal, UsSQLCharLType.And);
                //只显示角色具有权限的菜单
                sSearch += "and menuid in(select menuid from tb_userrolemenu where isdel='0' and roleid='" + UsSQLValue(Key.oKey.ToString()) + "')";
            }
            else if (Key.Key == UsEnumOtherKey.ZTreeSelectLoadMove)
            {
                // Move mode also forces enabled menus but does no role filtering. Any other key
                // applies only the search fields.
                entity.sIsEnable = "1";
                sSearch += UsSQLCharTools.UsSQLSearchJoin("IsEnable", entity.sIsEnable, UsSQLCharOType.Equal, UsSQLCharLType.And);
            }
            sSQL += sSearch;
            // Siblings come out in showid order, and ties are broken by the newest ID first.
            sSQL += " order by showid asc,id desc";
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQL, ref dt);
            List<ZtreeItemV> vlist = new List<ZtreeItemV>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow drOne = dt.Rows[i];
                ZtreeItemV item = new ZtreeItemV();
                item = (ZtreeItemV)res.DataRowToEntityV2(drOne, item);
                //菜单树 弹出菜单 链接为空的级联节点变灰
                if (Key.Key == UsEnumOtherKey.ZTreeSelect2Load)
                {
                    // In the second select mode, nodes with no link or a "#" link are marked
                    // nocheck, so only menus that open a page can be ticked.
                    string s = drOne["mnurl"].Ext_IsDBNull();
                    if (string.IsNullOrEmpty(s) || s == "#") { item.nocheck = true; }
                }
                vlist.Add(item);
            }
            vv.msg = "";
            vv.data = vlist;
            return vv;
        }
        //操作TreeSelect插件方式的API
        public APIResult UsEditTreeMoveSave(ZtreeMoveSaveEntity tentity)
        {
            // Saves a drag-and-drop reorder. Each child listed in cid gets the new parent and a
            // showid equal to its 1-based position. For example, cid "7,3" gives menu 7 showid 1
            // and menu 3 showid 2.
            string sPID = tentity.pid.Ext_SQLBadChar();
            string[] ss = tentity.cid.Split(",".ToCharArray());
            // This local sSQL hides the inherited field, so the batch built here does not
            // overwrite the shared query text.
            string sSQL = "";
            string sSQLUpdate = "update tb_systemmenu set parentid='{0}',showid={1} where menuid='{2}'";
            for (int i = 0; i < ss.Length; i++)
            {
                string s = ss[i].Ext_SQLBadChar();
                string ssql = string.Format(sSQLUpdate, sPID, (i + 1).ToString(), s);
                sSQL += ssql + ";";
            }
            // All updates are joined with ";" and sent in one call. The success message is
            // returned without checking that result.
            res.ExecuteSQL(sSQL);
            APIResult vv = new APIResult() { msg = Us.Core.FrameWork.UsOBasic.K_I18N_Basic.i18n.common.HTML_Save_Success };
            return vv;
        }
        // 获取3级的KN菜单 因为权限菜单处理不了
        public APIResult GetLayUIMenu(IKN_Menu_Para para)
        {
            // Builds the nested LayUI navigation for a role, limited to enabled menus that the
            // role has been granted.
            APIResult vv = new APIResult();
            
            // For type "2", an empty role id returns an empty result with no data.
            if (para.iType == "2" && para.sRoleID == "") { return vv; }


            //已经选中的菜单
            string sProductList = "";
            // Turns a comma list into a quoted IN list. For example ",3,5," is trimmed to "3,5",
            // escaped, and becomes "3','5", which gives " and menuid in('3','5')".
            if (string.IsNullOrEmpty(para.sProductListID)) { para.sProductListID = ""; }
            para.sProductListID = para.sProductListID.Trim(",".ToCharArray());
            para.sProductListID = UsSQLValue(para.sProductListID);
            para.sProductListID = para.sProductListID.Replace(",", "','");
            //获取角色拥有的菜单
            sProductList = " and menuid in('" + para.sProductListID + "')";
            // After trimming, an empty id list drops the product filter completely, instead of
            // using in('').
            if (string.IsNullOrEmpty(para.sProductListID)) { sProductList = ""; }
            //2021-9-29 新增APPID 菜单处理 多项目共用一个websso的改法
            if (!string.IsNullOrEmpty(para.AppID))
            {
                string sSQLAPPID = "select treeid from tb_ssoapp where isdel='0' and appid='" + UsSQLValue(para.AppID) + "'";
                sSQLAPPID = res.ExecuteSQLScalar(sSQLAPPID);
                if (!string.IsNullOrEmpty(sSQLAPPID))
                {
                    // The app's treeid list is expanded by UsSplitIn and added as a second IN
                    // filter, so menus must pass both filters.
                    sSQLAPPID = sSQLAPPID.UsSplitIn();
                    sProductList += " and menuid in(" + sSQLAPPID + ")";
                }
            }

            // The func column carries the role's button list for each menu. The roleid='1001' text
            // in this template is swapped for the caller's role on the next steps.
            sSQL = @"select *,
(select funcid from tb_userrolemenu where isdel='0' and menuid = t.menuid and roleid='1001') as func 
from tb_systemmenu t where isdel='0' and isenable='1'
and menuid in(select menuid from tb_userrolemenu where isdel='0' and roleid='1001') {0}
order by showid asc,id desc";
            sSQL = string.Format(sSQL, sProductList);
            // Replace changes both occurrences of the template role clause, the func subquery and
            // the IN filter.
            sSQL = sSQL.Replace("roleid='1001'", "roleid='" + UsSQLValue(para.sRoleID) + "'");
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQL, ref dt);

            List<IKN_LayUI_Item> all = new List<IKN_LayUI_Item>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow drOne = dt.Rows[i];
                IKN_LayUI_Item item = DataTableRow_To_IKN_LayUI_Item(drOne);
                all.Add(item);
            }
            List<IKN_LayUI_Item> data = new List<IKN_LayUI_Item>();
            // Top-level items are those whose pid is "0". Their descendants are attached in place
            // by GetLayUIMenu_AddMenu.
            data.AddRange(all.Where(x => x.pid == "0").ToList());
            GetLayUIMenu_AddMenu(all, data);
            vv.data = data;

            return vv;
        }
        // 系统管理员编辑系统菜单专用
        public APIResult GetKN_ZtreeMenuEdit()
        {
            // Returns every non-deleted menu, disabled ones included, as a flat list for the
            // administrator's editing tree.
            APIResult vv = new APIResult();

            sSQL = @"select * from tb_systemmenu t where isdel='0'  order by showid asc,id desc";
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQL, ref dt);
            List<ZtreeItemICON> all = new List<ZtreeItemICON>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                ZtreeItemICON item = new ZtreeItemICON()
                {
                    id = dr["menuid"].Ext_IsDBNull(),
                    name = dr["menuname"].Ext_IsDBNull(),
                    pId = dr["parentid"].Ext_IsDBNull(),
                    _id = dr["id"].Ext_IsDBNull(),
                    usicon = dr["larryicon"].Ext_IsDBNull(),
                    open = (dr["isopen"].Ext_IsDBNull() == "1" ? true : false)
                };
                all.Add(item);
            }
            vv.data = all;
            return vv;
        }
        //给角色分配菜单专用
        public APIResult GetKN_ZtreeMenuPower_Key7(IKN_Menu_Para para)
        {
            // acount counts the role's grants for each menu, which sets the checkbox state. Menus
            // whose parent is '-1' are left out, and rows are grouped by parent.
            sSQL = @"select *
,(select count(*) from tb_userrolemenu b where isdel='0' and b.menuid=t.menuid and roleid='{0}') as acount
from tb_systemmenu t where isdel='0' and isenable='1' and parentid!='-1' order by parentid asc,showid asc,id desc";
            sSQL = string.Format(sSQL, UsSQLValue(para.sRoleID));
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQL, ref dt);

            // The role's granted menus and their chosen buttons are loaded once, so
            // Us_ZtreeMenuBtn can look them up in memory for each row.
            sSQL = @"select id,roleid,menuid,showid,funcid from tb_userrolemenu  
where isdel='0' and roleid='{0}' order by showid,roleid asc,id asc";
            sSQL = string.Format(sSQL, UsSQLValue(para.sRoleID));
            DataTable dt_rolemenu = new DataTable();
            res.ExecuteSQL(sSQL, ref dt_rolemenu);

            // All enabled system buttons are loaded once for the same in-memory lookup.
            sSQL = @"select id,funcid,funcname,fimages from tb_systembutton
where isdel='0' and isenable='1' order by showid";
            DataTable dt_sysbutton = new DataTable();
            res.ExecuteSQL(sSQL, ref dt_sysbutton);

            List<KIOP_SystemMenu_Config> vlist = new List<KIOP_SystemMenu_Config>();
            string btn = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                string parentid = dr["parentid"].Ext_IsDBNull();
                string menuid = dr["menuid"].Ext_IsDBNull();
                // Builds this menu's button HTML, marking the buttons the role already has.
                btn = Us_ZtreeMenuBtn(dr, dt_rolemenu, dt_sysbutton);
                KIOP_SystemMenu_Config item = new KIOP_SystemMenu_Config()
                {
                    id = menuid,
                    isParent = false,
                    name = dr["menuname"].Ext_IsDBNull(),
                    open = false,
                    pId = parentid,
                    ischeck = (dr["acount"].Ext_IsDBNull().Ext_ToInt() > 0 ? "true" : "false"),
                    icon = dr["larryicon"].Ext_IsDBNull(),
                    showid = dr["showid"].Ext_IsDBNull().Ext_ToInt(),
                    btn = btn
                };
                vlist.Add(item);
            }
            APIResult vv = new APIResult();
            vv.data = vlist;
            return vv;
        }
        //SSO单点登录专用
        public APIResult GetKN_ZtreeMenuSSO_Key6(IKN_Menu_Para para)
        {
            // Lists all enabled menus for single sign-on, with every node expanded.
            sSQL = @"select * from tb_systemmenu t where isdel='0' and isenable='1' order by showid asc,id desc";
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQL, ref dt);
            List<ZtreeItemICON> all = new List<ZtreeItemICON>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                ZtreeItemICON item = new ZtreeItemICON()
                {
                    id = dr["menuid"].Ext_IsDBNull(),
                    name = dr["menuname"].Ext_IsDBNull(),
                    pId = dr["parentid"].Ext_IsDBNull(),
                    _id = dr["id"].Ext_IsDBNull(),
                    usicon = dr["larryicon"].Ext_IsDBNull(),
                    open = true
                };
                all.Add(item);
            }
            APIResult vv = new APIResult();
            vv.data = all;
            return vv;
        }
        //显示配置方法P99的菜单按键
        public APIResult GetKN_GetSystemMenuButton()
        {
            // Builds a checkbox list with one item per enabled system button, in showid order. It
            // is returned as HTML in msg, not in data.
            string sHTML = "";
            sSQL = @"select * from tb_systembutton t where isdel='0' and isenable='1' order by showid asc  ";
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQL, ref dt);
            string sChild = "";
            string sFormat = "<li><input type=\"checkbox\" name=\"{0}\" title=\"{1}\" ></li>";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                // The checkbox name is the button's FCode in lower case, and its title is
                // FuncName.
                sChild = string.Format(sFormat,
                    dr["FCode"].ToString().ToLower(),
                    dr["FuncName"].ToString()
                );
                sHTML += sChild;
            }
            sHTML = "<ul class='ulkinfo'>" + sHTML + "</ul>";
            APIResult vv = new APIResult();
            vv.msg = sHTML;
            return vv;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 获取菜单的按键
        /// </summary>
        /// <param name="dr">菜单行</param>
        /// <param name="dt_rolemenu">角色已经选择的菜单按键</param>
        /// <param name="dt_sysbutton">系统按键</param>
        /// <returns></returns>
        public string Us_ZtreeMenuBtn(DataRow dr, DataTable dt_rolemenu, DataTable dt_sysbutton)
        {
            // This local res hides the inherited data object of the same name inside this method.
            string res = "";
            string sMenuID = dr["menuid"].Ext_IsDBNull();
            string sFuncID = dr["menubutton"].Ext_IsDBNull().ToLower();
            // A menu with no configured buttons produces an empty string, and the role tables are
            // not searched.
            if (string.IsNullOrEmpty(sFuncID)) { return ""; }

            // Placeholders: {0} func id, {1} name, {2} menu id, {3} selected class, {4} icon, {5}
            // icon class. They are filled by plain Replace calls further down.
            var btn = "<button class='layui-btn layui-btn-sm {3}' type='button' pid='{0}' mid='{2}' onclick='buttonclick(this)'><i class='{5}'>{4}</i>{1}</button>";

            string sNewRes = "";
            // Only the first grant row for this menu is used for the role's button choices.
            DataRow[] fun1 = dt_rolemenu.Select("MenuID='" + sMenuID + "'");

            List<Us_Role_DetailButton> lst = new List<Us_Role_DetailButton>();
            // The role's func list is wrapped in commas so that matches are exact. For example
            // "add,edit" becomes ",add,edit,", which matches ",add," but not ",addall,". The
            // default ",," matches nothing.
            string funid = ",,";
            if (fun1.Length > 0)
            {
                funid = fun1[0]["funcid"].Ext_IsDBNull().ToLower();
                funid = "," + funid + ",";
            }

            // Button ids from the menu are matched against the system button table. Ids with no
            // enabled button row are skipped.
            string[] ss = sFuncID.Ext_Split(",");
            for (int i = 0; i < ss.Length; i++)
            {
                string sF = ss[i];
                DataRow[] fun3 = dt_sysbutton.Select("funcid='" + sF + "'");
                if (fun3.Length == 0) { continue; }
                DataRow drOne = fun3[0];
                Us_Role_DetailButton item = new Us_Role_DetailButton()
                {
                    funcid = sF,
                    funcname = drOne["funcname"].Ext_IsDBNull(),
                    usicon = drOne["fimages"].Ext_IsDBNull(),
                    isselect = false,
                    menuid = sMenuID,
                    usiconclass = "us-icon"
                };
                // A button found in the role's list gets the usbutton class, which marks it as
                // selected.
                if (funid.IndexOf("," + sF + ",") >= 0)
                {
                    item.isselect = true;
                }
                lst.Add(item);
            }
            for (int j = 0; j < lst.Count; j++)
            {
                Us_Role_DetailButton btnOne = lst[j];
                sNewRes = btn;
                sNewRes = sNewRes.Replace("{0}", btnOne.funcid);
                sNewRes = sNewRes.Replace("{1}", btnOne.funcname);
                sNewRes = sNewRes.Replace("{2}", btnOne.menuid);
                sNewRes = sNewRes.Replace("{3}", btnOne.isselect ? "usbutton" : "");
                sNewRes = sNewRes.Replace("{4}", btnOne.usicon);
                sNewRes = sNewRes.Replace("{5}", btnOne.usiconclass);
                res += sNewRes;
            }
            return res;
        }
        /// <summary>
        /// Passed into the import settings and existence checks. It stays false throughout this
        /// class.
        /// </summary>
        bool IsCheckUpdateKey = false;
        /// <summary>
        /// 获取子菜单
        /// </summary>
        /// <param name="all"></param>
        /// <param name="curItem"></param>
        public void GetLayUIMenu_AddMenu(List<IKN_LayUI_Item> all, List<IKN_LayUI_Item> curItem)
        {
            // For each item, every entry in all whose pid equals its id is attached as its
            // children, and then the same step runs on those children. Parent links must not form
            // a cycle, or the recursion never ends.
            foreach (var bitem in curItem)
            {
                var data = all.Where(ee => ee.pid == bitem.id).ToList();
                if (data.Count > 0)
                {
                    bitem.children = data;
                    foreach (var aitem in data)
                    {
                        GetLayUIMenu_AddMenu(all, data);
                    }
                }
            }
        }
        /// <summary>
        /// 将DataRow转换从层为IKN_LayUI_Item
        /// </summary>
        /// <param name="drOne"></param>
        /// <returns></returns>
        public IKN_LayUI_Item DataTableRow_To_IKN_LayUI_Item(DataRow drOne)
        {
            // Maps one role-menu row to a LayUI item. func is normalized, the url is lowercased
            // and the GUID is stripped of hyphens and lowercased.
            IKN_LayUI_Item item = new IKN_LayUI_Item()
            {
                id = drOne["menuid"].Ext_IsDBNull(),
                pid = drOne["parentid"].Ext_IsDBNull(),
                title = drOne["menuname"].Ext_IsDBNull(),
                t = drOne["mtarget"].Ext_IsDBNull(),
                p = drOne["issplit"].Ext_IsDBNull().Ext_ToInt(),
                func = UsKN_MenuButtonChange(drOne["func"].Ext_IsDBNull()),
                url = drOne["mnurl"].Ext_IsDBNull().ToLower(),
                icon = drOne["larryicon"].Ext_IsDBNull(),
                spread = false,
                guid = drOne["mguid"].Ext_IsDBNull().Trim().Replace("-", "").ToLower()
            };
            // Only the menu with id "1" starts expanded.
            if (item.id == "1") { item.spread = true; }
            // Menus without an icon get a default icon entity.
            if (string.IsNullOrEmpty(item.icon)) { item.icon = "&#xe685;"; }
            // Each "_blank" target gets its own window name per menu. For example, menu 12 becomes
            // "blank12".
            if (item.t == "_blank") { item.t = "blank" + item.id; }
            item.url = UsKN_URLAdd(item.url, "menuid", item.guid);
            // The icon parameter drops leading and trailing '&' and '#' characters, so "&#xe685;"
            // is sent as "xe685;" after URL encoding.
            item.url = UsKN_URLAdd(item.url, "icon", item.icon.Trim("&#".ToCharArray()));
            return item;
        }
        private string UsKN_URLAdd(string sURL, string sKey, string spara)
        {
            // Adds the parameter with "&" if the URL already has a query, otherwise with "?". For
            // example, "page" gives "page?menuid=ab" and "page?x=1" gives "page?x=1&menuid=ab".
            if (sURL.IndexOf("?") >= 0) { sURL += "&"; }
            else
            {
                sURL += "?";
            }
            sURL = sURL + sKey + "=" + Us.Core.FrameWork.UsTools.UsURLTools.UsURLEncode(spara);

            return sURL;
        }
        private string UsKN_MenuButtonChange(string sButton)
        {
            // Normalizes a role's button list. For example ",Add,Modify," becomes "add,update".
            sButton = sButton.ToLower();
            //先处理逗号处理问题
            sButton = sButton.Trim(",".ToCharArray());
            sButton = sButton.Replace("modify", "update");
            return sButton;
        }
        /// <summary>
        /// SQL字符串值转义
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private static string UsSQLValue(string sValue)
        {
            // Null or empty values are returned unchanged. Otherwise backslashes are doubled and
            // single quotes doubled, so "a'b" becomes "a''b" for use inside quoted MySQL literals.
            if (string.IsNullOrEmpty(sValue)) { return sValue; }
            return sValue.Replace("\\", "\\\\").Replace("'", "''");
        }
        #endregion
    }

 
}
