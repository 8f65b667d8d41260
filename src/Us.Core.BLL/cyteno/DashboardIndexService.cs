/*
 * Answers dashboard analysis requests. GetAnaly reads ustype from the request key: "1" gives
 * record counts and "2" gives the operation trend. Any other value returns _apiresult unchanged.
 * The trend reads system log rows within a date range into two groups. UsAnalyTools then shapes
 * those rows together with the localized group labels.
 */
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Core.FrameWork.UsTools;
using System.Collections.Generic;
using System.Data;
using Us.Core.FrameWork.Utils;

namespace Us.Core.BLL.cyteno
{
    /// <summary>
    /// 仪表盘的服务
    /// 继承IAnalyService 是强制要求，理论上需要注册的必须是要这样来实现，不注册目前是没有问题
    /// </summary>
    public class DashboardIndexService : OBaseImportService, IAnalyService<TB_SysCollection>
    {
        /// <summary>
        /// 按类型查询分析服务
        /// </summary>
        /// <param name="Key"></param>
        public APIResult GetAnaly(UsOtherKey Key)
        {
            // Key.oKey must hold a Us_Dashboard_Info_Para; any other type makes this cast throw
            // InvalidCastException.
            Us_DashboardInfo_Para _para = (Us_DashboardInfo_Para)Key.oKey;
            string ustype = _para.ustype;
            switch(ustype)
            {
                case "1":
                    _apiresult = DashboardIndexSum();
                    break;
                case "2":
                    _apiresult = DashboardOprStatus(_para);                     
                    break;
            } 

            return _apiresult;
        }

        #region 其它专用工具
        /// <summary>
        /// 控制台统计相关
        /// </summary>
        /// <returns></returns>
        public APIResult DashboardIndexSum()
        {
            _apiresult.result = (int)ResultV2.Success;
            // Returns one row with a count column for each of six tables, and each count includes
            // only rows with isdel='0'.
            sSQL = @"select 
(select count(*) from tb_sysdepartment where isdel='0') as depcount
,(select count(*) from tb_userinfo  where isdel='0') as usercount
,(select count(*) from tb_sysroom  where isdel='0') as roomcount
,(select count(*) from tb_syscourse  where isdel='0') as coursecount
,(select count(*) from tb_histalarm  where isdel='0')  as alarmcount
,(select count(*) from tb_sysplantime  where isdel='0') as plancount
";
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQL, ref dt);
            _apiresult.data = dt;
            return _apiresult;
        }


        /// <summary>
        /// 获取指定时间内的操作相关趋势
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult DashboardOprStatus(Us_DashboardInfo_Para entity)
        {
            _apiresult.result = (int)ResultV2.Success;

            string label_Login = K_I18N_Basic.i18n.basic.DashboardIndex_LoginInfo;//登录信息
            string label_Opr = K_I18N_Basic.i18n.basic.DashboardIndex_OprInfo;//操作信息
            //划分为两类

            //查询条件一：分组
            DataTable dtGroup = new DataTable();
            sSQL = @"select '0' as k,'登录信息' as v
                    union
                    select '1' as k,'操作信息' as v";
            res.ExecuteSQL(sSQL, ref dtGroup);             
            // The group list that is passed on uses k "0" and "1" with captions from K_I18N_Basic.
            // These match the k values that the trend query assigns.
            List<Us_Dashboard_Group> usg = new List<Us_Dashboard_Group>();
            usg.Add(new Us_Dashboard_Group() { k = "0", v = label_Login });//登录信息
            usg.Add(new Us_Dashboard_Group() { k = "1", v = label_Opr });//操作信息

            
            //分析分类
            DataTable dt = new DataTable();
            // Rows with logmodel '16' get k '0' and have isdel fixed at '0', so their own isdel is
            // not checked. All other rows get k '1' and keep their own isdel. d holds the date as
            // yyyymmdd and m holds the time as hhmmss. The range check compares those date strings
            // and includes both ends.
            sSQL = @"select k,date_format(createdate, '%Y%m%d') as d,date_format(createdate,'%H%i%S') AS m 
from (
select createdate,'0' as k,'0' as isdel from tb_systemlog where logmodel='16'
union
select  createdate,'1' as k,isdel from tb_systemlog where logmodel!='16') as mm where isdel='0' 
and date_format(createdate,'%Y%m%d')>=@usdates and date_format(createdate,'%Y%m%d')<=@usdatee";
            // The date bounds are bound as parameters rather than placed into the SQL text.
            res.ExecuteSQL(sSQL, ref dt, new Dictionary<string, object> { { "@usdates", entity.usdates }, { "@usdatee", entity.usdatee } });


            //datefor处理
            Us_Dashboard_Info usdi = UsAnalyTools.UsAnaly_Dashboard_Date_Run(entity, usg, dt);
            
             

            _apiresult.data = usdi;
       
            return _apiresult;
        }
        #endregion
    }
}
