/*
 * Toggles an enable or state flag on one row of a table picked by a numeric switch type. It builds
 * an UPDATE statement as text and runs it through the shared res data access object. UsOther
 * unpacks the request and calls UsSwitchChange. UsSwitchChange escapes the id and state through
 * SqlLiteral, picks the column for each table and adapts the timestamp function to the database
 * type. For one login table it also drops the user's cached token when the state becomes "0".
 */
using System;
using Us.Core.FrameWork;
using Us.Core.FrameWork.UsOBasic;
using Us.Standard.UsTools;
namespace Us.Core.BLL.cyteno
{
    public class UsSwitchService : BaseService, IBLLService<UsSwitchClass>
    {
        /// <summary>
        /// Only the UsSwitchChange key is acted on; any other key returns a new APIResult whose
        /// result was never set. Key.oKey must hold a UsSwitchClass, or the cast throws.
        /// </summary>
        public APIResult UsOther(UsOtherKey Key)
        {
            APIResult _apiresult = new APIResult();
            if (Key.Key == UsEnumOtherKey.UsSwitchChange)
            {
                var entity = (UsSwitchClass)Key.oKey;
                _apiresult.result = UsSwitchChange(entity);
            }
            return _apiresult;
        }

        /// <summary>
        /// 后台开关切换
        /// </summary>
        /// <param name="entity"></param>
        public int UsSwitchChange(UsSwitchClass entity)
        {
            string sustype = entity.sustype;
            string iid = SqlLiteral(entity.iid);
            string snstate = SqlLiteral(entity.snstate);

            int iResult = 0;

            // sustype is parsed as an integer, and a non-numeric string makes Convert throw. A
            // number with no matching case falls to default, and no statement is built there.
            UsSwitchType enus = (UsSwitchType)Convert.ToInt32(sustype);

            switch (enus)
            {
                case UsSwitchType.tb_empgrade:
                    // The table name is the enum member's name, so each member listed here must be
                    // spelled exactly as its table.
                    sSQL = "update " + enus.ToString() + " set isenable='" + snstate + "',updatedate=getdate() where id='" + iid + "'";
                    break;
                case UsSwitchType.tb_empagent:
                    // Unlike the other tables, this one stores the switch in codestate rather than
                    // isenable.
                    sSQL = "update " + enus.ToString() + " set codestate='" + snstate + "',updatedate=getdate() where id='" + iid + "'";
                    break;
                case UsSwitchType.tb_emplogin:
                    sSQL = "update " + enus.ToString() + " set isenable='" + snstate + "',updatedate=getdate() where id='" + iid + "'";
                    break;
                case UsSwitchType.tb_emplogin2:
                    sSQL = "update " + enus.ToString() + " set isenable='" + snstate + "',updatedate=getdate() where id='" + iid + "'";
                    break;
                case UsSwitchType.tb_empinfo:
                    sSQL = "update " + enus.ToString() + " set isenable='" + snstate + "',updatedate=getdate() where id='" + iid + "'";
                    break;
                case UsSwitchType.tb_agencygradeset:
                    sSQL = "update " + enus.ToString() + " set isenable='" + snstate + "',updatedate=getdate() where id='" + iid + "'";
                    break;
                case UsSwitchType.tb_agencygradeset2:
                    sSQL = "update " + enus.ToString() + " set isenable='" + snstate + "',updatedate=getdate() where id='" + iid + "'";
                    break;
                case UsSwitchType.tb_gradeset:
                    sSQL = "update " + enus.ToString() + " set isenable='" + snstate + "',updatedate=getdate() where id='" + iid + "'";
                    break;
                case UsSwitchType.tb_gradeset2:
                    sSQL = "update " + enus.ToString() + " set isenable='" + snstate + "',updatedate=getdate() where id='" + iid + "'";
                    break;
                case UsSwitchType.tb_systemdictionary:
                    sSQL = "update tb_systemdictionary set isenable='" + snstate + "',updatedate=getdate() where id='" + iid + "'";
                    break;
                default:
                    break;
            }

            // Lowercasing runs before the replace so that getdate() is matched, and it also
            // lowercases the embedded id and state values. On MySQL and PostgreSQL getdate()
            // becomes now(). The method returns ExecuteSQL's result, or -1 when no statement was
            // built.
            if (!string.IsNullOrEmpty(sSQL))
            {
                sSQL = sSQL.ToLower();
                FrameWork.UsDBType dBType = res.GetDBType();
                if (dBType == UsDBType.UsMySql || dBType == UsDBType.PostgreSql)
                {
                    sSQL = sSQL.Replace("getdate()", "now()");
                }
                iResult = res.ExecuteSQL(sSQL);
            }
            else
            {
                iResult = -1;
            }

            // Runs whatever the update returned, and uses the unescaped entity.iid as the cache
            // key; snstate "0" is unchanged by escaping.
            if (enus == UsSwitchType.tb_emplogin2 && snstate == "0")
            {
                // 强制移除token
                FrameWork.UsOBasic.KTokenConfigTools.Cache_User_Token_Remove(entity.iid);
            }
            return iResult;
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside its quoted literal: "a'b" becomes "a''b".
        /// Null passes through as null.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private string SqlLiteral(string value)
        {
            string quoted = SqlQuote(value);
            // MySQL also treats backslash as an escape, so it is doubled after the quotes are:
            // "a\'b" becomes "a\''b", then "a\\''b".
            if (quoted != null && res.GetDBType() == UsDBType.UsMySql)
            {
                quoted = quoted.Replace("\\", "\\\\");
            }
            return quoted;
        }
    }
}
