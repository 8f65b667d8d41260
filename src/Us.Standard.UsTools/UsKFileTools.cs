/*
 * File helpers built on the mapped web root. They read a virtual path into a result object and
 * delete a physical path if it exists. They also hold path constants for two App_Data config files
 * and a license text cache filled from one of them.
 */
using System.IO;
using Us.Core.FrameWork;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 文件工具
    /// </summary>
    public static class UsKFileTools
    {
        /// <summary>
        /// 读取WebRoot下的文件;存在时result为1,data为内容
        /// </summary>
        public static KAPIResult UsFileReadVirtual(string sVirtualPath)
        {
            KAPIResult kAPIResult = new KAPIResult();
            string sPath = UsKMapPath.UsPath(sVirtualPath);
            // When the file is missing, the returned object is left exactly as constructed.
            if (File.Exists(sPath))
            {
                kAPIResult.result = 1;
                kAPIResult.data = File.ReadAllText(sPath);
            }
            return kAPIResult;
        }

        /// <summary>
        /// 删除物理文件
        /// </summary>
        public static void UsFileDeletePhysics(string sPath)
        {
            // Takes a physical path, not a virtual one, and does nothing if the file is absent.
            if (File.Exists(sPath)) File.Delete(sPath);
        }
    }

    /// <summary>
    /// GSP工具
    /// </summary>
    public static class UsKGSP_Tools
    {
        /// <summary>
        /// 系统配置文件
        /// </summary>
        public const string no_config = "/App_Data/UsKGSP.config";
    }

    /// <summary>
    /// 许可文件缓存
    /// </summary>
    public static class KLicTools
    {
        /// <summary>
        /// 许可文件
        /// </summary>
        public const string lic_config = "/App_Data/UsKLic.config";

        /// <summary>
        /// 许可内容;无文件为空
        /// </summary>
        public static string sLicCache = "";

        /// <summary>
        /// 读取许可文件到缓存
        /// </summary>
        public static string GetCache()
        {
            KAPIResult kAPIResult = UsKFileTools.UsFileReadVirtual(lic_config);
            // Any result other than 0 counts as found and data is cast to string; the cache is
            // rewritten on every call, not only the first.
            sLicCache = kAPIResult.result == 0 ? "" : (string)kAPIResult.data;
            return sLicCache;
        }
    }

    /// <summary>
    /// 程序版本
    /// </summary>
    public static class UsKLicenseTools
    {
        public static string AssemblyFileVersion = "";
    }
}
