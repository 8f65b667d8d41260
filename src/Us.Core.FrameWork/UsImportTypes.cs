/*
 * Settings and small types that OBaseImportService reads. They cover titles, SQL and key columns
 * for import, and titles, widths and SQL for export. They also hold single-row existence results,
 * dictionary translation items, and the checks that become cell validation. UsImportSet_Object
 * bundles both directions with serializer settings whose resolver also works as a hook for
 * changing the export table.
 */
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Us.Core.FrameWork
{
    /// <summary>
    /// 导入导出设置
    /// </summary>
    public class UsImportSet_Object
    {
        public UsImportSet_ImpIn ImpSetting;
        public UsImportSet_ImpOut ExpSetting;
        public bool isImport = true;
        /// <summary>
        /// UsExport_Interface calls the table hook only when this resolver is a
        /// UsImportContractResolverDefault. Putting a subclass here changes the exported data.
        /// </summary>
        public JsonSerializerSettings ResolverSettings = new JsonSerializerSettings { ContractResolver = new UsImportContractResolverDefault() };
    }

    /// <summary>
    /// 导入设置
    /// </summary>
    public class UsImportSet_ImpIn
    {
        /// <summary>
        /// This comma list is matched by index with FieldEnglish.
        /// </summary>
        public string FieldChina;
        public string FieldEnglish;
        public string DictionarySQL;
        public string RowIsExistSQL;
        /// <summary>
        /// Comma-separated key column names, joined into one composite key per row.
        /// </summary>
        public string RowIsExistKey;
        public string RowClearKey;
        public bool IsCheckUpdateKey;
    }

    /// <summary>
    /// 导出设置
    /// </summary>
    public class UsImportSet_ImpOut
    {
        public string sShowName;
        public string FieldChina;
        public string FieldEnglish;
        /// <summary>
        /// Comma list of widths in characters, by column index.
        /// </summary>
        public string sExcelWidthKey;
        public string ExportSQL;
    }

    /// <summary>
    /// 导入单行的存在检查
    /// </summary>
    public class UsImport_IsExist
    {
        public string ExistSQL;
        public string MainKey;
        public bool IsCheckUpdateKey;
        /// <summary>
        /// Set by the single-row UsImport_CheckIsExist.
        /// </summary>
        public UsImport_DataType IsExist;
        public string ExistValue;
    }

    /// <summary>
    /// 存在检查结果：新增、修改、存在不更新
    /// </summary>
    public enum UsImport_DataType
    {
        NotExist = 0,
        IsExist = 1,
        IsExistNoUpdate = 2
    }

    /// <summary>
    /// 字典翻译项
    /// </summary>
    public class UsImport_FieldTranslate
    {
        public string EnglishKey;
        public string ChinaKey;
        public string DictionaryKey;
        /// <summary>
        /// When set, the cell holds a code and a name separated by a comma, and only the code is
        /// looked up.
        /// </summary>
        public bool IsSplitDict;
        public bool needTrim;
    }

    /// <summary>
    /// 导入数据类型检查
    /// </summary>
    public class Us_N_Export_DBCheckType
    {
        public string rname;
        public Us_N_Export_CKType ctype;
    }

    /// <summary>
    /// 导出校验设置
    /// </summary>
    public class Us_N_ExportSettingBLL
    {
        public IDbTools resDB;
        public List<Us_N_Export_Item> list = new List<Us_N_Export_Item>();
    }

    /// <summary>
    /// 导出校验项
    /// </summary>
    public class Us_N_Export_Item
    {
        public Us_N_Export_CKType type;
        public Us_N_Export_CKType_More typemore;
        /// <summary>
        /// The zero-based sheet column that the rule covers.
        /// </summary>
        public int iColumn;
        public Us_N_Export_Enum key;
        /// <summary>
        /// Its enum name, such as deptype, is the codeof value in the dictionary query.
        /// </summary>
        public Us_N_Export_Dict ckey;
        public string ext;
    }

    /// <summary>
    /// 文本长度校验
    /// </summary>
    public class Us_N_Export_CKType_More
    {
        public int iMin;
        public int iMax;
        public string CName;
    }

    /// <summary>
    /// 校验类型：整数、文本长度
    /// </summary>
    public enum Us_N_Export_CKType
    {
        Int = 1,
        CharAndMore = 2
    }

    /// <summary>
    /// 列处理：字典下拉，其余不校验
    /// </summary>
    public enum Us_N_Export_Enum
    {
        ShowID = 1, ClearToNoColumn = 2,
        Dictionary = 3
    }

    /// <summary>
    /// 字典分类(codeof)
    /// </summary>
    public enum Us_N_Export_Dict
    {
        deptype, yesno, mtarget
    }

    /// <summary>
    /// 导出前修改数据表
    /// </summary>
    public class UsImportContractResolverDefault : DefaultContractResolver
    {
        /// <summary>
        /// Does nothing by default. Override it to change the table before export.
        /// </summary>
        public virtual void Def_EXP_DataTableUpdate(ref DataTable dt)
        {
        }
    }
}
