/*
 * Plain data classes, one per table, that services fill from query results and bind from requests.
 * Every property is a string, including ids, counters, flags and dates, so callers parse or
 * compare values as text. Most classes repeat iID, sIsDel and dCreateDate. Elsewhere, deletes set
 * isdel to '1' and the id counter query reads only rows with isdel '0'. TB_UserInfoV2 extends
 * TB_UserInfo with registration fields whose names match UserInfoPara.
 */
namespace Us.Core.Entity
{
    /// <summary>自动编号</summary>
    public class TB_AutoID
    {
        /// <summary>
        /// Row key as text; DeleteByEntity matches on an id column unless another key column is
        /// given.
        /// </summary>
        public string iID { get; set; }
        /// <summary>
        /// Counter key, compared against the autoid column when KAutoIDTools.UsGetAutoID looks up
        /// the row to increment.
        /// </summary>
        public string sAutoID { get; set; }
        public string sAutoName { get; set; }
        /// <summary>
        /// Step added on each increment. UsGetAutoID treats a null or empty step as 1.
        /// </summary>
        public string sAutoAdd { get; set; }
        /// <summary>
        /// Last value handed out. UsGetAutoID treats null as 0, so a new row with step 1 yields 1
        /// first.
        /// </summary>
        public string iAutoValue { get; set; }
        public string sAutoInfo { get; set; }
        /// <summary>
        /// Delete flag as text. UsGetAutoID only increments a counter whose flag is '0'.
        /// </summary>
        public string sIsDel { get; set; }
        /// <summary>
        /// Creation time kept as text, so its format is whatever the data layer writes; parse it
        /// before comparing dates.
        /// </summary>
        public string dCreateDate { get; set; }
    }

    /// <summary>收藏</summary>
    public class TB_SysCollection
    {
        public string iID { get; set; }
        /// <summary>
        /// Role and user ids on one row let a saved item be scoped to a user and their role.
        /// </summary>
        public string sRoleID { get; set; }
        public string sUserID { get; set; }
        /// <summary>
        /// Saved key and its kind, both free text with no type checking here.
        /// </summary>
        public string sCKey { get; set; }
        public string sCType { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>部门</summary>
    public class TB_SysDepartment
    {
        public string iID { get; set; }
        /// <summary>
        /// Department key, the value other rows use when they point at this department.
        /// </summary>
        public string sDepID { get; set; }
        public string sDepName { get; set; }
        /// <summary>
        /// Points at another department's sDepID to build the tree. Tree nodes such as ZtreeItemV
        /// carry the same link as pId.
        /// </summary>
        public string sParentID { get; set; }
        public string sDepAliasName { get; set; }
        public string sDepEName { get; set; }
        public string sDepType { get; set; }
        public string sDepLeader { get; set; }
        public string sDepInfo { get; set; }
        /// <summary>
        /// Display order stored as text. Compare it as a number, because as strings "10" sorts
        /// before "9".
        /// </summary>
        public string iShowID { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>新闻公告</summary>
    public class TB_SysNews
    {
        public string iID { get; set; }
        /// <summary>
        /// Two title fields are kept side by side, with no rule here linking them.
        /// </summary>
        public string sNName { get; set; }
        public string sNName1 { get; set; }
        public string sNInfo { get; set; }
        public string sNDate { get; set; }
        /// <summary>
        /// Enable flag as text, separate from the delete flag, so a row can be live but disabled.
        /// </summary>
        public string sIsEnable { get; set; }
        public string sCreateBy { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>新闻阅读记录</summary>
    public class TB_SysNewsFlux
    {
        public string iID { get; set; }
        /// <summary>
        /// Links a read record to a news row and the reading user. One row is written for each
        /// record, with no uniqueness enforced here.
        /// </summary>
        public string sNewsID { get; set; }
        public string sUserID { get; set; }
        public string sOID { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>运行配置</summary>
    public class TB_SysRunAddConfig
    {
        public string iID { get; set; }
        /// <summary>
        /// Config key; the example program prints it together with the name from the listed rows.
        /// </summary>
        public string sSACID { get; set; }
        public string sSACName { get; set; }
        /// <summary>
        /// Group and value are free text. Any typed meaning of the value is up to the code that
        /// reads it.
        /// </summary>
        public string sSACGroup { get; set; }
        public string sSACValue { get; set; }
        public string sIsEnable { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>短信验证码</summary>
    public class TB_SysSmsCheck
    {
        public string iID { get; set; }
        public string sUserID { get; set; }
        /// <summary>
        /// Phone number the code was sent to, kept next to the user id so a check can match both.
        /// </summary>
        public string sUserTel { get; set; }
        /// <summary>
        /// Code to compare with the user's SMSCode input. Its lifetime is held in sIsEnable and
        /// dCreateDate, not in a typed expiry.
        /// </summary>
        public string sSmsCode { get; set; }
        public string sSmsInfo { get; set; }
        public string sIsEnable { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>系统按钮</summary>
    public class TB_SystemButton
    {
        public string iID { get; set; }
        /// <summary>
        /// Button key; TB_SystemMenuButton and TB_UserRoleMenu refer to buttons by this value.
        /// </summary>
        public string sFuncID { get; set; }
        public string sFuncName { get; set; }
        public string sFImages { get; set; }
        /// <summary>
        /// Button code text, kept apart from the display name and image.
        /// </summary>
        public string sFCode { get; set; }
        public string sIsEnable { get; set; }
        public string iShowID { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>数据字典</summary>
    public class TB_SystemDictionary
    {
        public string iID { get; set; }
        /// <summary>
        /// Dictionary entry key.
        /// </summary>
        public string sCodeID { get; set; }
        public string sCodeName { get; set; }
        /// <summary>
        /// Group this entry belongs to. KCore_SystemDictionary_Add carries the same field to save a
        /// group's order.
        /// </summary>
        public string sCodeOf { get; set; }
        public string sCodeType { get; set; }
        /// <summary>
        /// State text, separate from sIsEnable and sIsDel.
        /// </summary>
        public string sCodeState { get; set; }
        public string sIsEnable { get; set; }
        public string iShowID { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>系统日志</summary>
    public class TB_SystemLog
    {
        public string iID { get; set; }
        public string sUserID { get; set; }
        /// <summary>
        /// Log rows carry both the user id and an sOID value, with a title, type and module as free
        /// text.
        /// </summary>
        public string sOID { get; set; }
        public string sLogTitle { get; set; }
        public string sLogType { get; set; }
        public string sLogModel { get; set; }
        public string sCreateBy { get; set; }
        public string sUpdateBy { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>系统菜单</summary>
    public class TB_SystemMenu
    {
        public string iID { get; set; }
        /// <summary>
        /// Menu key, referenced by sParentID of child menus and by TB_SystemMenuButton,
        /// TB_SystemMenu_Add and TB_UserRoleMenu.
        /// </summary>
        public string sMenuID { get; set; }
        public string sMenuName { get; set; }
        /// <summary>
        /// Parent menu key that makes the menu a tree. KCore_UserMenu_Add moves a node by supplying
        /// a new parent.
        /// </summary>
        public string sParentID { get; set; }
        public string sMTarget { get; set; }
        /// <summary>
        /// Two URL fields are kept side by side, with no rule here choosing between them.
        /// </summary>
        public string sMNURL { get; set; }
        public string sMURL { get; set; }
        public string sMToolTip { get; set; }
        public string sLarryIcon { get; set; }
        /// <summary>
        /// Button list kept as text on the menu row, alongside the separate TB_SystemMenuButton
        /// link rows.
        /// </summary>
        public string sMenuButton { get; set; }
        public string sIsOpen { get; set; }
        public string sIsSplit { get; set; }
        /// <summary>
        /// Extra identifier. IKN_LayUI_Item has a guid field of its own.
        /// </summary>
        public string sMGUID { get; set; }
        public string sIsEnable { get; set; }
        public string iShowID { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>菜单按钮</summary>
    public class TB_SystemMenuButton
    {
        public string iID { get; set; }
        /// <summary>
        /// Link row: one menu id with one button id, plus its order.
        /// </summary>
        public string sMenuID { get; set; }
        public string sFuncID { get; set; }
        public string iShowID { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>菜单扩展</summary>
    public class TB_SystemMenu_Add
    {
        public string iID { get; set; }
        /// <summary>
        /// Extra named URLs attached to a menu by its sMenuID, each with a type string.
        /// </summary>
        public string sMenuID { get; set; }
        public string sMAName { get; set; }
        public string sMAURL { get; set; }
        public string sMAType { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>系统工具</summary>
    public class TB_SystemTools
    {
        public string iID { get; set; }
        public string sToolsID { get; set; }
        public string sTName { get; set; }
        public string sMTarget { get; set; }
        /// <summary>
        /// Role id, so each tool row belongs to one role.
        /// </summary>
        public string sRoleID { get; set; }
        public string sIsEnable { get; set; }
        public string iShowID { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>上传文件</summary>
    public class TB_UploadFile
    {
        public string iID { get; set; }
        /// <summary>
        /// Stored file key; the class keeps nothing about the file beyond it.
        /// </summary>
        public string sfkey { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>用户</summary>
    public class TB_UserInfo
    {
        public string iID { get; set; }
        public string sUserID { get; set; }
        /// <summary>
        /// Login name, separate from sUserID. UsK_Login_Used lets a lookup search by user id, login
        /// id, phone, or pairs of them.
        /// </summary>
        public string sLoginID { get; set; }
        public string sUserName { get; set; }
        public string sUserNic { get; set; }
        /// <summary>
        /// Password as stored in the row. No hashing or checking happens in this class.
        /// </summary>
        public string sUserPwd { get; set; }
        public string sUserTel { get; set; }
        /// <summary>
        /// Phone-binding flag or value, kept apart from sUserTel itself.
        /// </summary>
        public string sUserTelBind { get; set; }
        public string sUserEmail { get; set; }
        public string sUserPic { get; set; }
        public string sUserSex { get; set; }
        /// <summary>
        /// Role id as text. The UserType constants ("2", "3", "4") are compared against values of
        /// this kind.
        /// </summary>
        public string sRoleID { get; set; }
        public string sOID { get; set; }
        public string sDepID { get; set; }
        public string sDID { get; set; }
        public string sIsEnable { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>用户注册</summary>
    public class TB_UserInfoV2 : TB_UserInfo
    {
        /// <summary>
        /// Alias with no storage of its own: reading or writing UserTel goes straight to sUserTel,
        /// so binding UserTel = "x" leaves sUserTel equal to "x".
        /// </summary>
        public string UserTel { get { return sUserTel; } set { sUserTel = value; } }
        /// <summary>
        /// The extra fields reuse UserInfoPara's names, so the same request body can bind to either
        /// type.
        /// </summary>
        public string SMSCode { get; set; }
        public string jmpwd { get; set; }
        public string GoURL { get; set; }
    }

    /// <summary>用户第三方绑定</summary>
    public class TB_UserInfoBind
    {
        public string iID { get; set; }
        public string sUserID { get; set; }
        public string sOID { get; set; }
        /// <summary>
        /// Kind of external sign-on; UserBindLoginPara supplies the same pair as bindssotype and
        /// ssouserid.
        /// </summary>
        public string sBindSSOType { get; set; }
        public string sSSOUserID { get; set; }
        public string sSSOUserName { get; set; }
        public string sSSOUserPic { get; set; }
        /// <summary>
        /// Extra profile data from the external account, kept as JSON text.
        /// </summary>
        public string sUserAddJson { get; set; }
        public string sIsEnable { get; set; }
        public string sCreateBy { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>用户令牌</summary>
    public class TB_UserInfo_Token
    {
        public string iID { get; set; }
        /// <summary>
        /// Token text and its owner. sLoginType records how the token was obtained.
        /// </summary>
        public string sToken { get; set; }
        public string sTokenInfo { get; set; }
        public string sUserID { get; set; }
        public string sLoginID { get; set; }
        public string sLoginType { get; set; }
        /// <summary>
        /// Expiry kept as text. Any expiry check must parse it first.
        /// </summary>
        public string sExpiresDate { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>角色</summary>
    public class TB_UserRole
    {
        public string iID { get; set; }
        public string sRoleID { get; set; }
        public string sRoleName { get; set; }
        /// <summary>
        /// Role kind as text, separate from the role id.
        /// </summary>
        public string sRoleType { get; set; }
        public string sIsEnable { get; set; }
        public string iShowID { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }

    /// <summary>角色菜单</summary>
    public class TB_UserRoleMenu
    {
        public string iID { get; set; }
        public string sRoleID { get; set; }
        public string sMenuID { get; set; }
        /// <summary>
        /// One row grants a role a menu, and sFuncID narrows it to a button. KCore_UserRole_Add
        /// carries the same three ids as a save request.
        /// </summary>
        public string sFuncID { get; set; }
        public string iShowID { get; set; }
        public string sIsDel { get; set; }
        public string dCreateDate { get; set; }
    }
}
