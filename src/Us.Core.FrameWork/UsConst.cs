/*
 * Holds fixed Chinese prompt texts. UsConst has the save, import and delete messages. The i18n
 * classes group business labels and messages in basic, and shared page labels in common. The outer
 * K_I18N_Basic in Us.Core.FrameWork derives its i18n from the one in UsOBasic.K_I18N_Basic, so the
 * same constants can be reached through either name.
 */
namespace Us.Core.FrameWork
{
    /// <summary>
    /// 常用提示文字
    /// </summary>
    public static class UsConst
    {
        public const string sHTMLAddstr = "新增";
        public const string sHTMLEditstr = "修改";
        /// <summary>
        /// This text is for a row found to exist already, which the import leaves out.
        /// </summary>
        public const string sHTMLImportstr = "数据已存在，未导入";
        public const string sHTMLSaveSuccessstr = "保存成功";
        public const string sHTMLSuccessstr = "成功";
        public const string sHTMLDeletestr = "删除";
    }

    /// <summary>
    /// 基础多语言（与命名空间 UsOBasic.K_I18N_Basic 同一组文字）
    /// </summary>
    public class K_I18N_Basic
    {
        /// <summary>
        /// global:: starts the lookup at the root namespace, so the name is not bound to the
        /// enclosing class, which is also called K_I18N_Basic. Nested types are inherited, so
        /// i18n.basic and i18n.common can be reached from here.
        /// </summary>
        public class i18n : global::Us.Core.FrameWork.UsOBasic.K_I18N_Basic.i18n
        {
        }
    }
}

namespace Us.Core.FrameWork.UsOBasic.K_I18N_Basic
{
    /// <summary>
    /// 基础多语言文字（中文）
    /// </summary>
    public class i18n
    {
        /// <summary>
        /// 业务文字
        /// </summary>
        public static class basic
        {
            public const string AutoID_AutoID = "引用编号";
            public const string AutoID_AutoName = "编号名称";
            public const string AutoID_AutoValue = "编号数值";
            /// <summary>
            /// The *_Import_China values are comma-separated title lists in the form that
            /// FieldChina takes, one title per column, in order.
            /// </summary>
            public const string AutoID_Import_China = "引用编号,编号名称,编号前缀,编号数值,编号说明";
            public const string DashboardIndex_LoginInfo = "登录信息";
            public const string DashboardIndex_OprInfo = "操作信息";
            public const string Department_DepID = "部门编号";
            public const string Department_DepName = "部门名称";
            public const string Department_DepType = "部门类型";
            public const string Department_Import_China = "部门编号,部门名称,隶属部门,部门别名,英文名称,部门类型,显示顺序,部门领导,部门备注";
            public const string Department_ParentID = "隶属部门";
            public const string Dictionary_CodeID = "字典编号";
            public const string Dictionary_CodeName = "字典名称";
            public const string Dictionary_CodeOf = "字典分类";
            public const string Dictionary_CodeState = "系统字典";
            public const string Dictionary_Import_China = "字典编号,字典名称,字典分类,字典类型,显示顺序,是否启用,系统字典";
            public const string Menu_Import_China = "菜单编号,菜单图标,菜单名称,父级菜单,显示顺序,是否启用,打开方式,连接地址,菜单提示,菜单按钮";
            public const string Menu_MenuName = "菜单名称";
            public const string Menu_ParentID = "父级菜单";
            public const string UserInfo_Login_Bind_SSOType = "请传递绑定类型";
            public const string UserInfo_Login_Bind_SSOUserID = "请传递绑定的用户编号";
            public const string UserInfo_Login_Bind_SSOUserIDLength = "请控制绑定编号长度";
            /// <summary>
            /// The {0} in these texts is a string.Format placeholder.
            /// </summary>
            public const string UserInfo_Login_Check_UserID = "登录编号长度应为{0}位";
            public const string UserInfo_Login_Check_UserPwd = "登录密码长度应为{0}位";
            public const string UserInfo_Login_Check_UserTel = "手机号{0}已注册";
            public const string UserInfo_Login_Check_UserTel_NoRegister = "此手机暂未注册，您可以先注册后在使用快捷登录！";
            public const string UserInfo_Login_Error_UserTel = "此手机号不存在或已停用";
            public const string UserInfo_Login_Send_SMS = "验证码已发送到{0}";
            public const string UserInfo_Login_Status_Black = "黑名单用户";
            public const string UserInfo_Login_Status_CacheLock = "账户已被缓存锁定";
            public const string UserInfo_Login_Status_DBError = "无法连接数据库，请检测配置是否正确";
            public const string UserInfo_Login_Status_DBLock = "账户已被锁定";
            public const string UserInfo_Login_Status_Error = "系统未知错误";
            public const string UserInfo_Login_Status_LockFirst = "账户初次锁定";
            public const string UserInfo_Login_Status_SSOLoginError = "绑定用户无法登录，可能暂为绑定";
            /// <summary>
            /// The user-ID error and the password error share the same text.
            /// </summary>
            public const string UserInfo_Login_Status_UserIDError = "登录编号或者登录密码错误";
            public const string UserInfo_Login_Status_UserPwdError = "登录编号或者登录密码错误";
            public const string UserInfo_Update_Face = "人脸照片";
        }

        /// <summary>
        /// 共通文字
        /// </summary>
        public static class common
        {
            public const string Common_Please_Input = "请输入";
            public const string Common_ShowID = "显示顺序";
            public const string Common_IsEnable = "是否启用";
            public const string Common_LinkURL = "连接地址";
            /// <summary>
            /// This repeats the text of UsConst.sHTMLSaveSuccessstr.
            /// </summary>
            public const string HTML_Save_Success = "保存成功";
        }
    }
}
