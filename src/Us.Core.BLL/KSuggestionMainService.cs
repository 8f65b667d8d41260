/*
 * Serves suggestion lists drawn from two sources. One is dictionary rows in tb_systemdictionary
 * whose codeof equals the key. The other is the distinct values of the tb_userinfo column named by
 * that same key. GetDictSuggestion returns only the dictionary list. GetUserSuggestion and
 * GetSelectSuggestion put user values first and then append dictionary items whose v is not
 * already present; GetSelectSuggestion also filters by search text. Each result is placed in the
 * inherited _apiresult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Standard.UsTools;
using Us.Core.FrameWork.Utils;

namespace Us.Core.BLL
{
    /// <summary>
    /// 建议服务
    /// </summary>
    public class KSuggestionMainService : OBaseService, ISuggestion<KSuggestionMain>
    {
        /// <summary>
        /// 提示
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="o"></param>
        /// <returns></returns>
        public APIResult GetDictSuggestion(KSuggestionMain entity, object o)
        {
            KSuggestion_Para pEntity = entity.data;
            //获取字典内容
            List<KSuggestion_Item> _list = Get_DictSuggestion(pEntity.key);
            _apiresult.data = _list;
            return _apiresult;
        }

        /// <summary>
        /// 建议服务
        /// 字典内容+用户记录去重
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult GetUserSuggestion(KSuggestionMain entity,object o)
        {
            KSuggestion_Para pEntity = entity.data;
            //获取字典内容
            List<KSuggestion_Item> _list = Get_DictSuggestion(pEntity.key);

            //获取用户提交的建议
            List<KSuggestion_Item> _listUS = Get_UserSuggestion(pEntity.key);

            // v collects the distinct values from the user list so that dictionary items can be
            // tested against them.
            List<string> v = new List<string>();
            foreach (var _item in _listUS)
            {
                if (!v.Contains(_item.v))
                {
                    v.Add(_item.v);
                }
            }
         
            //字典内容+用户记录去重
            foreach (var _itemd in _list)
            {
                // Example: user values [A,B] and dictionary values [B,C] merge into [A,B,C], where
                // B comes from the user side.
                if (!v.Contains(_itemd.v))
                {
                    _listUS.Add(_itemd);
                }
            }

            _apiresult.data = _listUS;
            return _apiresult;
        }

        /// <summary>
        /// 后端指定时的专门查询服务
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="o"></param>
        /// <returns></returns>
        public APIResult GetSelectSuggestion(KSuggestionMain entity, object o)
        {
            KSuggestion_Para pEntity = entity.data;
            //获取字典内容
            List<KSuggestion_Item> _list = Get_DictSuggestion(pEntity.key);

            //获取用户提交的建议
            List<KSuggestion_Item> _listUS = Get_UserSuggestion(pEntity.key);

            List<string> v = new List<string>();
            foreach (var _item in _listUS)
            {
                if (!v.Contains(_item.v))
                {
                    v.Add(_item.v);
                }
            }
            //字典内容+用户记录去重
            foreach (var _itemd in _list)
            {
                if (!v.Contains(_itemd.v))
                {
                    _listUS.Add(_itemd);
                }
            }

            // Matching uses string.Contains, which is case-sensitive, so search "ab" keeps "cab"
            // but not "AB". An empty search keeps every item.
            List<KSuggestion_Item> _SKList = new List<KSuggestion_Item>();
            //后端的专用查询
            foreach (var _item in _listUS)
            {
                if (_item.v.Contains(pEntity.search))
                {
                    _SKList.Add(_item);
                }
            }
            _apiresult.data = _SKList;
            return _apiresult;
        }



        /// <summary>
        /// 获取指定类别的的用户建议[tb_userinfo.CodeGroup]
        /// </summary>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public List<KSuggestion_Item> Get_UserSuggestion(string sKey)
        {
            List<KSuggestion_Item> _list = new List<KSuggestion_Item>();
            // The key is used as a column name inside backticks, and any backtick in it is
            // doubled. Distinct values of that column from non-deleted users become suggestions.
            sSQL = @"select DISTINCT `{0}` as k from tb_userinfo where IsDel='0';";
            sSQL = string.Format(sSQL, (sKey ?? "").Replace("`", "``"));
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQL, ref dt);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                KSuggestion_Item _model = new KSuggestion_Item()
                {
                    k = UsKExten.Ext_IsDBNull(dr["k"])
                };

                // Items whose converted value is null or empty are skipped. Each kept item uses
                // the same value for both k and v.
                if (!string.IsNullOrEmpty(_model.k))
                {
                    _model.v = _model.k;
                    _list.Add(_model);
                }
            }

            return _list;
        }

        /// <summary>
        /// 获取字典服务 [tb_systemdictionary.codeof]
        /// </summary>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public List<KSuggestion_Item> Get_DictSuggestion(string sKey)
        {
            List<KSuggestion_Item> _list = new List<KSuggestion_Item>();
            // Reads only enabled, non-deleted dictionary rows for the key, ordered by showid, with
            // codeid as k and codename as v. The key first passes through UsSQLSearchBadCharV2.
            sSQL = @"select  codeid k,codename v from tb_systemdictionary 
            where isdel='0' and IsEnable='1' and codeof='{0}' order by showid asc;";
            sSQL = string.Format(sSQL, UsSQLCharSearchBad.UsSQLSearchBadCharV2(sKey));
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQL, ref dt);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                KSuggestion_Item _model = new KSuggestion_Item()
                {
                    k = UsKExten.Ext_IsDBNull(dr["k"]),
                    v = UsKExten.Ext_IsDBNull(dr["v"])
                };
                _list.Add(_model);             
            }

            return _list;
        }
    }
}
