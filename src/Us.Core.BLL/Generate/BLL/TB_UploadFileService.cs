/*
 * Manages tb_uploadfile rows keyed by fkey. GetList pages every row with isdel='0', shaped only by
 * the requested sort, because no entity fields are used as filters. AddByEntity rejects a key that
 * KeyIDIsHave reports as present. Otherwise it fills an empty fkey with a new GUID string and
 * inserts the row. The other entity methods call res directly, and the explicit interface members
 * forward to the base class.
 */
using Us.Core.BLL.Sys;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Standard.UsTools;
using Us.Standard.UsTools.Core;
using System.Linq;
namespace Us.Core.BLL.cyteno
{
    public class TB_UploadFileService : BaseService, IBLLService<TB_UploadFile>
    {


        #region "基本函数"



        public APIResult GetList(TB_UploadFile entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            sSearch = "";
            // The derived table adds no columns of its own; only isdel='0' and the order-by text
            // from UsSearchOrderBy shape the list.
            sSQL = @"select * from (select * 
 from tb_uploadfile t) as newtable where isdel='0'";

            //分页排序
            SkySortInit(ref pPage);
            sSearch += UsSearchOrderBy(pPage);

            sSQL += sSearch;
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);

            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }

        public APIResult GetEntityByEntity(TB_UploadFile entity)
        {

            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }

        public APIResult GetEntityByEntitySQL(TB_UploadFile entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult AddByEntity(TB_UploadFile entity)
        {
            // An empty sfkey makes KeyIDIsHave return false without running a query, so the insert
            // path generates a GUID key. A supplied key is used only when no row matches it.
            if (KeyIDIsHave(entity.sfkey))
            {
                return V3Basic_AddByEntityHave();
            }
            else
            {
                if(string.IsNullOrEmpty(entity.sfkey))
                {
                    entity.sfkey = UsKGUIDTools.UsGetGUID(32);
                }
                return V3Basic_AddByEntityAPIResult(res.AddByEntity(entity));
            }
        }
        public APIResult UpdateByEntity(TB_UploadFile entity)
        {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }
        public bool KeyIDIsHave(string sKeyID)
        {
            //单主键判断是否已经加入
            if(string.IsNullOrEmpty(sKeyID))
            {
                // An empty key is treated as absent without querying, which lets AddByEntity go on
                // to generate one.
                return false;
            }
            sSQL = "select count(*) from tb_uploadfile where 1=1 ";
            // The fkey condition is built with the Like operator. The count over it decides
            // presence, and only the exact text "0" means absent.
            sSQL +=UsSQLCharTools.UsSQLSearchJoin("fkey", sKeyID, UsSQLCharOType.Like, UsSQLCharLType.And,null,true,true);
            sSQL = res.ExecuteSQLScalar(sSQL);
            if (sSQL == "0")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        public APIResult DeleteByEntity(TB_UploadFile entity)
        {
            return DeleteByEntity(entity.GetType().Name, entity.iID);
        }

        /// <summary>
        /// UsOther 一个备用方法，有些服务必须是这个服务类型
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        APIResult IBLLService<TB_UploadFile>.UsOther(UsOtherKey Key)
        {
            return base.UsOther(Key);
        }
        IDbTools IBLLService<TB_UploadFile>.UsGetDBTools()
        {
            return base.UsGetDBTools();
        }
        APIResult IBLLService<TB_UploadFile>.GetList(UsOtherKey Key, object entity, ref PaginationPage pPage)
        {
            return base.GetList(Key, entity, ref pPage);
        }
        APIResult IBLLService<TB_UploadFile>.V5_GetEntityByEntityObj(object entity)
        {
            return base.V5_GetEntityByEntityObj(entity);
        }
        APIResult IBLLService<TB_UploadFile>.V5_UpdateByEntity(object entity, string sPrimaryKeyName)
        {
            return base.V5_UpdateByEntity(entity, sPrimaryKeyName);
        }
        #endregion
    }
}
