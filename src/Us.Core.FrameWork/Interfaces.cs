/*
 * Declares the service contracts for lists, import/export, tree edits, sorting, analysis,
 * suggestions, data lookups, user login and menus. Almost every member returns APIResult.
 * OBaseService has public methods whose signatures match IBLLService's, so a class deriving from
 * it and declaring IBLLService<T> gets those members without writing them.
 */
using System.Data;
using Us.Core.Entity;

namespace Us.Core.FrameWork
{
    /// <summary>
    /// 业务服务接口
    /// </summary>
    public interface IBLLService<T>
    {
        APIResult UsOther(UsOtherKey Key);
        IDbTools UsGetDBTools();
        /// <summary>
        /// pPage is passed by ref so the implementation can write the page table and the record
        /// count back into the caller's object.
        /// </summary>
        APIResult GetList(UsOtherKey Key, object entity, ref PaginationPage pPage);
        APIResult V5_GetEntityByEntityObj(object entity);
        /// <summary>
        /// The caller names the primary key column that the update matches on.
        /// </summary>
        APIResult V5_UpdateByEntity(object entity, string sPrimaryKeyName);
        /// <summary>
        /// OBaseService's version returns false for every key.
        /// </summary>
        bool KeyIDIsHave(string sKeyID);
    }

    /// <summary>
    /// 导入导出服务接口
    /// </summary>
    public interface IImportService<T>
    {
        /// <summary>
        /// Same ref paging as GetList; the export takes a title for the file.
        /// </summary>
        APIResult UsImportGetList(T entity, ref PaginationPage pPage);
        APIResult UsImportUpdate(T entity);
        APIResult UsExportFile(T entity, string sTitle);
    }

    /// <summary>
    /// 树选择服务接口
    /// </summary>
    public interface ITreeSelectService<T>
    {
        APIResult UsEditTreeSelect(UsOtherKey Key, T entity);
        /// <summary>
        /// Carries only the moved node and its new parent.
        /// </summary>
        APIResult UsEditTreeMoveSave(ZtreeMoveSaveEntity tentity);
    }

    /// <summary>
    /// 排序服务接口
    /// </summary>
    public interface IUskSortService<T>
    {
        APIResult UsKEditSort(UsKSortPara entity);
        APIResult UsKEditSortSave(UsKSortPara entity);
    }

    /// <summary>
    /// 分析服务接口
    /// </summary>
    public interface IAnalyService<T>
    {
        APIResult GetAnaly(UsOtherKey Key);
    }

    /// <summary>
    /// 输入建议服务接口
    /// </summary>
    public interface ISuggestion<T>
    {
        /// <summary>
        /// Each suggestion call takes an entity plus a loosely typed extra argument.
        /// </summary>
        APIResult GetDictSuggestion(T entity, object o);
        APIResult GetUserSuggestion(T entity, object o);
        APIResult GetSelectSuggestion(T entity, object o);
    }

    /// <summary>
    /// 数据接口服务
    /// </summary>
    public interface IDBService<T>
    {
        IDbTools UsGetDBTools();
        APIResult UsGetSelect(UsOtherKey Key);
    }

    /// <summary>
    /// 数据接口的类型
    /// </summary>
    public class DBInterface
    {
    }

    /// <summary>
    /// 用户服务接口
    /// </summary>
    public interface IUserInfoService
    {
        /// <summary>
        /// Login and registration entry points. Most take UserInfoPara, but UsRegister takes
        /// object, which lets a TB_UserInfoV2 body be passed as well.
        /// </summary>
        APIResult UserLogin(UserInfoPara entity);
        APIResult UsLoginSMSGet(UserInfoPara entity);
        APIResult UsLoginSMS(UserInfoPara entity);
        APIResult UsLoginFindPwdGet(UserInfoPara entity);
        APIResult UsLoginFindPwd(UserInfoPara entity);
        APIResult UsRegisterGet(UserInfoPara entity);
        APIResult UsRegister(object entity);
        APIResult UsTelSMSGet(UserInfoPara entity);
        APIResult UsUserLoginInfo(UserInfoPara entity);
        /// <summary>
        /// Sign-on by user id with a return URL. UsK_Auto_Check_GoURL returns a string for a given
        /// URL.
        /// </summary>
        APIResult KIOP_SSO_UserLogin(string sUserID, string sGoURL);
        APIResult UserLogin_Bind(UserBindLoginPara entity);
        APIResult UsLoginCheckUserTelBind(string sUserTel);
        string UsK_Auto_Check_GoURL(string sGoURL);
    }

    /// <summary>
    /// 菜单服务接口
    /// </summary>
    public interface IKN_MenuService
    {
        APIResult GetLayUIMenu(IKN_Menu_Para entity);
        APIResult GetKN_ZtreeMenuEdit();
        APIResult GetKN_ZtreeMenuPower_Key7(IKN_Menu_Para entity);
        APIResult GetKN_ZtreeMenuSSO_Key6(IKN_Menu_Para entity);
        APIResult GetKN_GetSystemMenuButton();
    }
}
