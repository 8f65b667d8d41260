/*
 * Path helpers for uploads: reading a file's extension and making sure the folder of a file path
 * exists.
 */
using System.IO;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 上传文件工具
    /// </summary>
    public static class UsKUploadTools
    {
        /// <summary>
        /// 文件扩展名(含点)
        /// </summary>
        public static string UsKFileGetExt(string sPath)
        {
            // The extension keeps its dot, so "a/b.jpg" gives ".jpg"; a name without an extension
            // gives "".
            return Path.GetExtension(sPath);
        }
    }

    /// <summary>
    /// 目录工具
    /// </summary>
    public static class UsKDirTools
    {
        /// <summary>
        /// 文件所在目录是否存在,bCreate 为真时不存在则创建
        /// </summary>
        public static bool UsKDirCheck_FilePath(string sFilePath, bool bCreate)
        {
            // Only the folder part of the path is checked, not the file itself. With bCreate
            // false, the method just reports whether the folder exists.
            string sDir = Path.GetDirectoryName(sFilePath);
            if (bCreate && !Directory.Exists(sDir))
            {
                Directory.CreateDirectory(sDir);
            }
            return Directory.Exists(sDir);
        }
    }
}
