/*
 * Runs a console walk-through. It reads app settings and prints two tool flags, initializes server
 * and token state, and logs in as the administrator. It then prints the serialized login result
 * and lists run-time config rows through a paged query, printing each row's id and name.
 */
using System;
using System.Data;
using Us.Core.BLL;
using Us.Core.BLL.cyteno;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Standard.UsTools;

namespace Us.Core.Example
{
    /// <summary>
    /// 示例:启动、管理员登录、列表
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            //1.读取配置
            UsAppSetting _setting = UsKReadAppSettingTools.ReadSetting();
            Console.WriteLine("IsLoadEmailTools={0} IsLoadPhoneTools={1}", _setting.SystemConfig.IsLoadEmailTools, _setting.SystemConfig.IsLoadPhoneTools);

            //2.启动(系统配置文件检查之前的部分)
            KOnlineTools.KIOP_Init_Server();
            KOnlineTools.KIOP_Init_Token();

            //3.管理员登录
            APIResult _login = new UserInfoService().UserLogin(new UserInfoPara { UserID = "admin", UserPwd = "admin888" });
            Console.WriteLine("login: " + UsJSONTools.SerializeObject(_login));

            //4.附加配置列表
            PaginationPage pPage = new PaginationPage();
            // GetList takes the page by ref and writes its results back into it, so the row count
            // and the table are read from pPage, not from the returned APIResult.
            APIResult _list = new TB_SysRunAddConfigService().GetList(new TB_SysRunAddConfig(), ref pPage);
            Console.WriteLine("tb_sysrunaddconfig: result={0} count={1}", _list.result, pPage.iRecordCount);
            // If GetList leaves pPage.dt null, the loop walks an empty table and prints no rows
            // instead of throwing.
            foreach (DataRow dr in (pPage.dt ?? new DataTable()).Rows)
            {
                Console.WriteLine("  " + dr["sacid"] + " " + dr["sacname"]);
            }
        }
    }
}
