/*
 * Keeps tb_userinfobind rows, each identified by a userid and a bindssotype, together with the
 * picture path in SSOUserPic and the matching files under /upload/face/. Adding a binding first
 * deletes rows with the same userid and bindssotype, so an add replaces earlier rows instead of
 * duplicating them. UsOther dispatches on Key.Key to either read bindings with their pictures or
 * save or clear a picture. Saving moves the uploaded file into /upload/face/ under a new name and
 * deletes the previous file, and UsIsInDir checks every path before it is copied or deleted.
 */
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Standard.UsTools;
using Us.Standard.UsTools.Core;
using System;
using System.Data;
using System.IO;
using System.Linq;
namespace Us.Core.BLL.cyteno
{
    public class TB_UserInfoBindService: BaseService, IBLLService<TB_UserInfoBind>
    {

        #region "基本函数"



        public APIResult GetList(TB_UserInfoBind entity, ref PaginationPage pPage)
        {
            _apiresult.result = 0;
            sSearch = "";
            // The derived table adds username from tb_userinfo plus isenablename and
            // bindssotypename from tb_systemdictionary, so later filters and sorting can use these
            // names.
            sSQL = @"select * from (select * 
,(select username from tb_userinfo u where u.userid= t.userid)  as username
,(select codename from tb_systemdictionary c where c.codeid=t.isenable and codeof='yesno') as isenablename
,(select codename from tb_systemdictionary c where c.codeid=t.bindssotype and codeof='Enum_UserInfoBind') as bindssotypename
 from tb_userinfobind t) as newtable where isdel='0'

 ";
            sSearch += UsSQLCharTools.UsSQLSearchJoin("BindSSOType", entity.sBindSSOType, UsSQLCharOType.Equal, UsSQLCharLType.And);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("SSOUserID", entity.sSSOUserID, UsSQLCharOType.Equal, UsSQLCharLType.And);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("SSOUserName", entity.sSSOUserName, UsSQLCharOType.Equal, UsSQLCharLType.And);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("SSOUserPic", entity.sSSOUserPic, UsSQLCharOType.Equal, UsSQLCharLType.And);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("IsEnable", entity.sIsEnable, UsSQLCharOType.Equal, UsSQLCharLType.And);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("IsDel", entity.sIsDel, UsSQLCharOType.Equal, UsSQLCharLType.And);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("UserID", entity.sUserID, UsSQLCharOType.Equal, UsSQLCharLType.And);

            //分页排序
            SkySortInit(ref pPage);
            sSearch += UsSearchOrderBy(pPage);

            sSQL += sSearch;
            pPage.sSQL = sSQL;
            _apiresult.result = res.PaginationPage(sSQL, ref pPage);

            _apiresult = V3Basic_GetListToAPIResult(_apiresult, ref pPage);
            return _apiresult;
        }

        public APIResult GetEntityByEntity(TB_UserInfoBind entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }

        public APIResult GetEntityByEntitySQL(TB_UserInfoBind entity)
        {
            return V3Basic_GetEntityToAPIResult(res.GetEntityByEntity(entity));
        }
        public APIResult AddByEntity(TB_UserInfoBind entity)
        {
            // Deleting first makes the insert replace every row with this userid and bindssotype.
            // Because the delete has no isdel condition, rows whose isdel is not '0' are removed
            // too.
            NUser_UserBindDelete(entity);
            iReturn = res.AddByEntity(entity);
            return V3Basic_AddByEntityAPIResult(iReturn);
        }
        public APIResult UpdateByEntity(TB_UserInfoBind entity)
        {
            return V3Basic_UpdateByEntityAPIResult(res.UpdateByEntity(entity));
        }
        /// <summary>
        /// This two-argument overload checks bindssotype and userid without an isdel filter. The
        /// interface's one-argument KeyIDIsHave goes to the base class instead.
        /// </summary>
        public bool KeyIDIsHave(string sKeyID, string sUserID)
        {
            sSQL = "select count(*) from tb_userinfobind where bindssotype='{0}' and userid='{1}'";
            sSQL = string.Format(sSQL, UsSQLSafe(sKeyID), UsSQLSafe(sUserID));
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
        public APIResult DeleteByEntity(TB_UserInfoBind entity)
        {
            return DeleteByEntity(entity.GetType().Name, entity.iID,true);
        }
        public bool NUser_UserIsBind(TB_UserInfoBind entity)
        {
            // Unlike KeyIDIsHave, only rows with isdel='0' count as bound.
            sSQL = "select count(*) from tb_userinfobind where isdel='0' and userid='{0}' and bindssotype='{1}'";
            sSQL = string.Format(sSQL, UsSQLSafe(entity.sUserID), UsSQLSafe(entity.sBindSSOType));
            string sTemp = res.ExecuteSQLScalar(sSQL);
            bool bReturn = true;
            if (sTemp == "0")
            {
                bReturn = false;
            }
            return bReturn;
        }
        public int NUser_UserBindAdd(TB_UserInfoBind entity)
        {
            // Returns -1 when an active binding already exists; otherwise returns the result code
            // of AddByEntity, which clears any remaining rows for the pair before inserting.
            if (NUser_UserIsBind(entity) == false)
            {
                return AddByEntity(entity).result;
            }
            else
            {
                return -1;
            }
        }

        public int NUser_UserBindDelete(TB_UserInfoBind entity)
        {
            sSQL = "delete from tb_userinfobind where userid='{0}' and bindssotype='{1}'";
            sSQL = string.Format(sSQL, UsSQLSafe(entity.sUserID), UsSQLSafe(entity.sBindSSOType));
            // The delete runs through ExecuteSQLScalar and its outcome is ignored, so 0 is
            // returned whether or not any rows were removed.
            res.ExecuteSQLScalar(sSQL);
            return 0;

        }

        /// <summary>
        /// SQL 字符串值转义
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private static string UsSQLSafe(string sValue)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return sValue;
            }
            return sValue.Replace("\\", "\\\\").Replace("'", "''");
        }

        #endregion
        #region "UsOther"

        public APIResult UsOther(UsOtherKey Key)
        {
            // Both cases need Key.oKey to hold a UserInfoBind_Data. Case Two passes the whole Key
            // because the save also reads Key.iKey. Any other key returns _apiresult as the
            // previous call left it.
            switch (Key.Key)
            {
                case UsEnumOtherKey.One:
                    {
                        _apiresult = UsOther_Face_Get((UserInfoBind_Data)Key.oKey);
                    }
                    break;
                case UsEnumOtherKey.Two:
                    {
                        _apiresult = UsOther_Face_Save(Key);
                    }
                    break;
            }


            return _apiresult;
        }



        #region "face"

        /// <summary>
        /// 用户头像得到消息[MSD]
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult UsOther_Face_Get(UserInfoBind_Data entity)
        {

            // Selects only the user id and picture columns. Equal conditions on bindssotype and
            // userid are appended to sSearch and joined to this select below.
            sSQL = "select userid,ssouserid,ssouserpic from tb_userinfobind where isdel='0'";
            sSearch += UsSQLCharTools.UsSQLSearchJoin("bindssotype", entity.btype.ToString(), UsSQLCharOType.Equal, UsSQLCharLType.And,null,true,true);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("userid", entity.userid.ToString(), UsSQLCharOType.Equal, UsSQLCharLType.And,null,true,true);

            // When isself is false, rows are further limited to users whose tb_userinfo loginid
            // equals entity.loginid.
            if (entity.isself == false)
            {
                string sTemp = " and userid in(select userid from tb_userinfo where isdel='0' and loginid='{0}')";
                sTemp = string.Format(sTemp, UsSQLSafe(entity.loginid.ToString()));
                sSearch = sSearch + sTemp;
            }


            sSQL = sSQL + sSearch;
            DataTable dt = new DataTable();
            // The rows are returned as a DataTable in data; this method does not set result or
            // msg.
            res.ExecuteSQL(sSQL, ref dt);
            _apiresult.data = dt;

            return _apiresult;
        }


        public APIResult UsOther_Face_Save(UsOtherKey Key)
        {
            UserInfoBind_Data entity = (UserInfoBind_Data)Key.oKey;
            string sUserPic = entity.userface;
            #region "保存头像"

            // Finds the current binding for btype and userid so its old picture can be removed and
            // the row reused. These conditions use Like rather than Equal.
            sSQL = "select * from tb_userinfobind where isdel='0'";
            sSearch += UsSQLCharTools.UsSQLSearchJoin("bindssotype", entity.btype.ToString(), UsSQLCharOType.Like, UsSQLCharLType.And,null,true,true);

            sSearch += UsSQLCharTools.UsSQLSearchJoin("userid", entity.userid.ToString(), UsSQLCharOType.Like, UsSQLCharLType.And,null,true,true);


            sSQL = sSQL + sSearch;

            TB_UserInfoBind uib = new TB_UserInfoBind();
            res.GetEntityByEntity(uib, sSQL);

            // The old picture is deleted before either branch runs, whatever iKey holds.
            // UsOther_Face_Delete ignores paths outside /upload/face/.
            UsOther_Face_Delete(uib.sSSOUserPic);

            _apiresult.result = 0;

            // iKey 1 saves a picture: the file is moved, then the row is inserted when none was
            // loaded (empty iID) or updated in place. iKey 2 clears a picture: any loaded row gets
            // the passed userface value, unmoved, and an empty sUserAddJson. Any other iKey only
            // deletes the old file.
            if (Key.iKey == 1)
            {

                UsOther_Face_Move(entity, ref sUserPic);
                uib.sSSOUserPic = sUserPic;
                if (string.IsNullOrEmpty(uib.iID))
                {
                    uib.iID = null;
                    // A new row is enabled, has isdel '0', and takes its type, user, oid, names
                    // and creator from the request.
                    uib.sIsEnable = "1";
                    uib.sIsDel = "0";
                    uib.sBindSSOType = entity.btype.ToString();
                    uib.sUserID = entity.userid;
                    uib.sOID = entity.oid;
                    uib.sSSOUserName = entity.username;
                    uib.sSSOUserID = entity.loginid;
                    uib.sCreateBy = entity.opruserid;

                    res.AddByEntity(uib);
                }
                else
                {
                    uib.sIsEnable = "1";
                    res.UpdateByEntity(uib);
                }

                _apiresult.msg = UsConst.sHTMLEditstr + Us.Core.FrameWork.UsOBasic.K_I18N_Basic.i18n.basic.UserInfo_Update_Face + UsConst.sHTMLSuccessstr;
            }
            else if (Key.iKey == 2)
            {

                if (!string.IsNullOrEmpty(uib.iID))
                {
                    uib.sSSOUserPic = sUserPic;
                    uib.sIsEnable = "1";
                    uib.sUserAddJson = "";
                    res.UpdateByEntity(uib);
                }
                _apiresult.msg = UsConst.sHTMLDeletestr + Us.Core.FrameWork.UsOBasic.K_I18N_Basic.i18n.basic.UserInfo_Update_Face + UsConst.sHTMLSuccessstr;
            }

            // data returns the path that was written to the row: the new /upload/face/ path after
            // a successful move, or userface unchanged otherwise.
            _apiresult.data = sUserPic;

            #endregion



            return _apiresult;

        }
        /// <summary>
        /// 移动文件[MSD]
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="UserPic"></param>
        public void UsOther_Face_Move(UserInfoBind_Data entity, ref string UserPic)
        {

            //预置路径
            string sPreDirPath = "/upload/face/";
            // UsKMapPath.UsPath maps the incoming UserPic path to a physical file. On success
            // UserPic is replaced with the new path; otherwise it keeps its input value.
            string sFilePath = UsKMapPath.UsPath(UserPic);

            string sExt = UsKUploadTools.UsKFileGetExt(UserPic);
            //保证不重复
            string sMoveNewFileName = entity.loginid + "-" + UsKGUIDTools.UsGetGUID(32) + sExt;
            // The target is /upload/face/ followed by the loginid, a dash, a new GUID and the
            // original extension. For example, loginid u1 gives /upload/face/u1-<guid> plus the
            // extension, so repeated uploads by one login get different names.
            string sDirFilePath = sPreDirPath + sMoveNewFileName;

            string sOKFilePath = UsKMapPath.UsPath(sDirFilePath);
            UsKDirTools.UsKDirCheck_FilePath(sOKFilePath, true);
            try
            {
                // The source must exist and resolve inside /upload/. Any other path is left where
                // it is.
                if (File.Exists(sFilePath) == true && UsIsInDir(sFilePath, UsKMapPath.UsPath("/upload/")))
                {
                    File.Copy(sFilePath, sOKFilePath);
                    // UserPic is updated only after the copy returns, and the source is deleted
                    // last. Any exception is swallowed, so a failed copy leaves both the input
                    // path and the source file in place.
                    UserPic = sDirFilePath;//复制成功后返回最终的文件名
                    UsKFileTools.UsFileDeletePhysics(sFilePath);
                }

            }
            catch (Exception)
            {
            }



        }

        /// <summary>
        /// 删除文件[MSD]
        /// </summary>
        /// <param name="UserPic"></param>
        public void UsOther_Face_Delete(string UserPic)
        {
            //防止删除

            if (string.IsNullOrEmpty(UserPic) || UserPic.IndexOf("/upload/face") == -1)
            {
                // Nothing is deleted unless the path text contains /upload/face.
                return;
            }
            else
            {
                string sFilePath = UsKMapPath.UsPath(UserPic);
                // The text check alone would accept /upload/face/../other.png. Resolving the full
                // path and requiring it to lie under /upload/face/ rejects such paths.
                if (!UsIsInDir(sFilePath, UsKMapPath.UsPath("/upload/face/")))
                {
                    return;
                }
                //删除原图
                UsKFileTools.UsFileDeletePhysics(sFilePath);
            }

        }

        /// <summary>
        /// 判断文件是否位于指定目录内
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <param name="sDirPath"></param>
        /// <returns></returns>
        private static bool UsIsInDir(string sFilePath, string sDirPath)
        {
            // Path.GetFullPath resolves . and .. segments, so both paths are compared in their
            // normalized form.
            string sFull = Path.GetFullPath(sFilePath);
            string sDir = Path.GetFullPath(sDirPath);
            // Ending the directory with a separator keeps sibling folders from matching. For dir
            // /app/upload, the path /app/upload2/a.png starts with /app/upload but not with
            // /app/upload/.
            if (!sDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                sDir += Path.DirectorySeparatorChar;
            }
            return sFull.StartsWith(sDir, StringComparison.OrdinalIgnoreCase);
        }


        #endregion


        #endregion

        #region "Basic Impl"
        bool IBLLService<TB_UserInfoBind>.KeyIDIsHave(string sKeyID)
        {
            return base.KeyIDIsHave(sKeyID);
        }

        IDbTools IBLLService<TB_UserInfoBind>.UsGetDBTools()
        {
            return base.UsGetDBTools();
        }
        APIResult IBLLService<TB_UserInfoBind>.GetList(UsOtherKey Key, object entity, ref PaginationPage pPage)
        {
            return base.GetList(Key, entity, ref pPage);
        }
        APIResult IBLLService<TB_UserInfoBind>.V5_GetEntityByEntityObj(object entity)
        {
            return base.V5_GetEntityByEntityObj(entity);
        }
        APIResult IBLLService<TB_UserInfoBind>.V5_UpdateByEntity(object entity, string sPrimaryKeyName)
        {
            return base.V5_UpdateByEntity(entity, sPrimaryKeyName);
        }
        #endregion
    }
}
