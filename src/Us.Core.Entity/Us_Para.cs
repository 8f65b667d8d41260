/*
 * Request, response and tree-node shapes that pass between the web layer and the services, plus a
 * few constants and enums. Property names are mostly lower-case or short, so they match the JSON
 * or form fields they bind to. Several types form pairs: a parameter object and its result item,
 * or an envelope whose loosely typed value depends on a key.
 */
using System.Collections.Generic;
using Us.Core.FrameWork;

namespace Us.Core.Entity
{
    /// <summary>用户角色编号</summary>
    public static class UserType
    {
        /// <summary>运营用户</summary>
        public const string UserYunOprUser = "2";
        /// <summary>前台用户</summary>
        public const string UserYunFrontUser = "3";
        /// <summary>注册学员</summary>
        public const string UserRTMStudent = "4";
    }

    /// <summary>登录参数</summary>
    public class UserInfoPara
    {
        public string UserID { get; set; }
        public string UserPwd { get; set; }
        public string jmpwd { get; set; }
        public string GoURL { get; set; }
        public string UserTel { get; set; }
        public string SMSCode { get; set; }
        /// <summary>
        /// Enum property: when a request leaves it out, it defaults to UsLoginType.pwd (0), meaning
        /// password login.
        /// </summary>
        public UsLoginType userstate { get; set; }
    }

    /// <summary>第三方绑定登录参数</summary>
    public class UserBindLoginPara
    {
        public string ssouserid { get; set; }
        public string bindssotype { get; set; }
    }

    /// <summary>用户绑定数据</summary>
    public class UserInfoBind_Data
    {
        /// <summary>
        /// Binding kind as an int, while TB_UserInfoBind keeps its sign-on type as text.
        /// </summary>
        public int btype { get; set; }
        public string userid { get; set; }
        public string loginid { get; set; }
        /// <summary>
        /// Tells whether the bound account is the current user's own.
        /// </summary>
        public bool isself { get; set; }
        public string userface { get; set; }
        public string oid { get; set; }
        public string username { get; set; }
        public string opruserid { get; set; }
    }

    /// <summary>角色菜单保存</summary>
    public class KCore_UserRole_Add
    {
        public string sRoleID { get; set; }
        public string sMenuID { get; set; }
        /// <summary>
        /// Button ids to save with the role and menu, all carried as one string.
        /// </summary>
        public string sButtonID { get; set; }
    }

    /// <summary>字典分组移动</summary>
    public class KCore_UserMenu_Add
    {
        public string sParentID { get; set; }
        /// <summary>
        /// Node to move and its new parent.
        /// </summary>
        public string sCurrentID { get; set; }
    }

    /// <summary>字典排序保存</summary>
    public class KCore_SystemDictionary_Add
    {
        public string sCodeOf { get; set; }
        /// <summary>
        /// Group whose order is saved, and the order carried as one string value.
        /// </summary>
        public string sValue { get; set; }
    }

    /// <summary>排序参数</summary>
    public class UsKSortPara
    {
        /// <summary>
        /// Sort payload carried as a single string for both the sort read and the sort save calls.
        /// </summary>
        public string value { get; set; }
    }

    /// <summary>排序数据</summary>
    public class UsKSortData
    {
        public string sid { get; set; }
        public string sname { get; set; }
    }

    /// <summary>联想输入</summary>
    public class KSuggestionMain
    {
        /// <summary>
        /// Wrapper, so the body must nest key and search under data; if data is missing, the
        /// property is null.
        /// </summary>
        public KSuggestion_Para data { get; set; }
    }

    /// <summary>联想输入参数</summary>
    public class KSuggestion_Para
    {
        public string key { get; set; }
        public string search { get; set; }
    }

    /// <summary>联想输入项</summary>
    public class KSuggestion_Item
    {
        /// <summary>
        /// Single-letter key/value pair for compact suggestion lists; Us_Dashboard_Group uses the
        /// same k/v shape.
        /// </summary>
        public string k { get; set; }
        public string v { get; set; }
    }

    /// <summary>数据接口类型</summary>
    public enum UsDBInterfaceKey
    {
        /// <summary>
        /// A body that omits the key binds to DICT, because DICT is the enum's first member (0).
        /// </summary>
        DICT, DICTNAME, DICTNAMEDEL, DICTROLELIST, DICTROLESSO, DICTDEPORG, LOGINNAMEREPEAT, UPDATEPASSWORD
    }

    /// <summary>数据接口参数</summary>
    public class UsDBInterfaceBody
    {
        public UsDBInterfaceKey key { get; set; }
        /// <summary>
        /// Typed as object, so its shape depends on key. The handler must convert it, for example
        /// to UsDBInterfaceValue.
        /// </summary>
        public object value { get; set; }
    }

    /// <summary>修改密码参数</summary>
    public class UsDBInterfaceValue
    {
        public string userid { get; set; }
        public string userpwd { get; set; }
    }

    /// <summary>统计参数</summary>
    public class Us_DashboardInfo_Para
    {
        public string ustype { get; set; }
        public string usdates { get; set; }
        /// <summary>
        /// Start and end of the range as text; the handler must parse them.
        /// </summary>
        public string usdatee { get; set; }
    }

    /// <summary>统计分组</summary>
    public class Us_Dashboard_Group
    {
        public string k { get; set; }
        public string v { get; set; }
    }

    /// <summary>统计结果</summary>
    public class Us_Dashboard_Info
    {
        public List<string> labels { get; set; }
        /// <summary>
        /// Chart data: labels for the x axis, and one series per dataset, each with integer values.
        /// </summary>
        public List<Us_Dashboard_Series> datasets { get; set; }
    }

    /// <summary>统计序列</summary>
    public class Us_Dashboard_Series
    {
        public string label { get; set; }
        public List<int> data { get; set; }
    }

    /// <summary>树节点</summary>
    public class ZtreeItemICON
    {
        public string id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Parent id with a capital I, so it serializes as pId; ZtreeItemV uses the same name.
        /// </summary>
        public string pId { get; set; }
        public string _id { get; set; }
        public string usicon { get; set; }
        /// <summary>
        /// Whether the node starts expanded. ZtreeItemV also has nocheck, which hides a node's
        /// checkbox.
        /// </summary>
        public bool open { get; set; }
    }

    /// <summary>树节点</summary>
    public class ZtreeItemV
    {
        public string id { get; set; }
        public string pId { get; set; }
        public string d { get; set; }
        public string name { get; set; }
        public string usicon { get; set; }
        public string _id { get; set; }
        public bool open { get; set; }
        public bool nocheck { get; set; }
    }

    /// <summary>树节点移动</summary>
    public class ZtreeMoveSaveEntity
    {
        public string pid { get; set; }
        public string cid { get; set; }
    }

    /// <summary>菜单参数</summary>
    public class IKN_Menu_Para
    {
        public string iType { get; set; }
        public string sRoleID { get; set; }
        public string sProductListID { get; set; }
        public string AppID { get; set; }
    }

    /// <summary>LayUI菜单项</summary>
    public class IKN_LayUI_Item
    {
        public string id { get; set; }
        public string pid { get; set; }
        public string title { get; set; }
        public string t { get; set; }
        /// <summary>
        /// Integer counterpart to the string fields. Children nest recursively and stay null unless
        /// filled.
        /// </summary>
        public int p { get; set; }
        public string func { get; set; }
        public string url { get; set; }
        public string icon { get; set; }
        public bool spread { get; set; }
        public string guid { get; set; }
        public List<IKN_LayUI_Item> children { get; set; }
    }

    /// <summary>角色菜单配置项</summary>
    public class KIOP_SystemMenu_Config
    {
        public string id { get; set; }
        public string name { get; set; }
        public string pId { get; set; }
        public string icon { get; set; }
        public string btn { get; set; }
        /// <summary>
        /// Checked state as a string, while isParent and open are booleans.
        /// </summary>
        public string ischeck { get; set; }
        public bool isParent { get; set; }
        public bool open { get; set; }
        public int showid { get; set; }
    }

    /// <summary>角色菜单按钮</summary>
    public class Us_Role_DetailButton
    {
        public string funcid { get; set; }
        public string funcname { get; set; }
        public string usicon { get; set; }
        public string menuid { get; set; }
        public string usiconclass { get; set; }
        /// <summary>
        /// Whether the role already has this button.
        /// </summary>
        public bool isselect { get; set; }
    }
}

namespace Us.Core
{
    /// <summary>状态切换表</summary>
    public enum UsSwitchType
    {
        /// <summary>
        /// Names mirror table names. Numeric values run 0 to 9 in declared order, so inserting a
        /// member shifts the numbers of all members after it.
        /// </summary>
        tb_empgrade, tb_empagent, tb_emplogin, tb_emplogin2, tb_empinfo, tb_agencygradeset, tb_agencygradeset2, tb_gradeset, tb_gradeset2, tb_systemdictionary
    }

    /// <summary>状态切换参数</summary>
    public class UsSwitchClass
    {
        /// <summary>
        /// Table chosen by string, which can hold a UsSwitchType name, plus the row id and the new
        /// state text.
        /// </summary>
        public string sustype { get; set; }
        public string iid { get; set; }
        public string snstate { get; set; }
    }
}
