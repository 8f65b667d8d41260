/*
 * Manages the buttons attached to menus. It offers a paged, searchable list of buttons with their
 * enabled flag shown as a dictionary label, and a method that replaces every button row of one
 * menu. Single-entity reads and writes, and the interface members, forward to BaseService. The
 * list method uses the same shared sSQL, sSearch and _apiresult members as the other services, so
 * its steps must run in order: filters, then sort, then pagination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Us.Core.Entity;
using Us.Core.FrameWork;
namespace Us.Core.BLL.cyteno
{
    public class TB_SystemMenuButtonService : BaseService, IBLLService<Us.Core.Entity.TB_SystemMenuButton>
    {
        public APIResult GetList(TB_SystemMenuButton entity,ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            sSearch = "";
            // The derived table adds IsEnableName, taken from the 'YesNo' dictionary. Wrapping it
            // lets the outer WHERE, the text search and the sort refer to that computed column by
            // name.
            sSQL = @" select * from (select * ,(select codeName from tb_systemdictionary C Where C.CodeID=T.IsEnable and CodeOf='YesNo') 
as IsEnableName
 from tb_systemmenubutton T) as newtable where isdel='0'";
            // A free-text search is added only when pPage.sSearch has text. It is matched with
            // Like across the five listed columns, including the computed isenablename.
            if (!string.IsNullOrEmpty(pPage.sSearch))
            {
                List<string> sColList=new Us.Standard.UsTools.UsKListTools().AddString("FuncID")
                .AddString("FuncName")
                .AddString("isenablename")
                .AddString("FImages")
                .AddString("FCode")
                .ToList();
                sSearch+=Us.Standard.UsTools.UsSQLCharTools.UsSQLSearchJoin_MulLike(sColList,pPage.sSearch,true);
            }
            SkySortInit(ref pPage);
            sSearch+=UsSearchOrderBy(pPage);
            sSQL+=sSearch;
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL,ref pPage);

            _apiresult = V3Basic_GetListToAPIResult(_apiresult,ref pPage);
            return _apiresult;
        }

        public APIResult GetEntityByEntity(TB_SystemMenuButton entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult GetEntityByEntitySQL(TB_SystemMenuButton entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult AddByEntity(TB_SystemMenuButton entity)
        {
            return V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
        }

        public APIResult UpdateByEntity(TB_SystemMenuButton entity)
        {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }
        
        /// <summary>
        /// 添加或更新按钮
        /// </summary>
        public void AddUpdateTB_SystemMenuButton(string MenuID, string FuncID) 
        {

            // Replaces the buttons in two steps: it first deletes every row for the menu, then
            // inserts the new list. If FuncID is null or empty, the menu is left with no buttons
            // at all.
            sSQL = "delete from tb_systemmenubutton where MenuID=@menuid";
            // The menu id is sent as a parameter, and a null MenuID becomes the empty string.
            res.ExecuteSQL(sSQL, new Dictionary<string, object> { { "@menuid", MenuID ?? "" } });
            if (!string.IsNullOrEmpty(FuncID))
            {
                List<object> objList = new List<object>();
                // String.Split keeps empty entries, so "a,,b" yields three rows, the middle one
                // with an empty FuncID.
                string[] arrFunc=FuncID.Split(",".ToCharArray());
                for (int i = 0; i < arrFunc.Length; i++)
                {
                    TB_SystemMenuButton entity=new TB_SystemMenuButton();
                    entity.sMenuID = MenuID;
                    entity.sFuncID = arrFunc[i];
                    // iShowID records each button's 1-based position in FuncID as text. For
                    // example, "a,b" gives a "1" and b "2".
                    entity.iShowID = (i + 1).ToString();
                    objList.Add(entity);
                }
                if (objList.Count > 0)
                {
                    // All new rows are added in a single AddByEntityList call.
                    res.AddByEntityList(objList);
                }
            }
        }

        bool IBLLService<TB_SystemMenuButton>.KeyIDIsHave(string sKeyID)
        {
            return KeyIDIsHave(sKeyID);
        }

        APIResult IBLLService<TB_SystemMenuButton>.UsOther(UsOtherKey Key)
        {
            return UsOther(Key);
        }

        IDbTools IBLLService<TB_SystemMenuButton>.UsGetDBTools()
        {
            return UsGetDBTools();
        }

        /// <summary>
        /// Forwards to the generic BaseService list rather than the SQL built in GetList above.
        /// </summary>
        APIResult IBLLService<TB_SystemMenuButton>.GetList(UsOtherKey Key, object entity, ref PaginationPage pPage)
        {
            return base.GetList(Key,entity,ref pPage);
        }
        APIResult IBLLService<TB_SystemMenuButton>.V5_GetEntityByEntityObj(object entity)
        {
            return V5_GetEntityByEntityObj(entity);
        }

        APIResult IBLLService<TB_SystemMenuButton>.V5_UpdateByEntity(object entity, string sPrimaryKeyName)
        {
            return V5_UpdateByEntity(entity,sPrimaryKeyName);
        }
    }
}
