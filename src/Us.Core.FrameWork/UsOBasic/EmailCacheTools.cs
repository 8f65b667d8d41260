/*
 * Keeps one process-wide email settings object. SetConfig replaces it, and readers get it through
 * GetInstance; nothing here sends mail.
 */
namespace Us.Core.FrameWork.UsOBasic
{
    /// <summary>
    /// 邮箱工具;只保存配置,不发送邮件
    /// </summary>
    public class EmailCacheTools
    {
        private static readonly EmailCacheTools _instance = new EmailCacheTools();

        /// <summary>
        /// 邮箱配置
        /// </summary>
        public Us_Core_Email_Set EmailSet { get; private set; }

        public static EmailCacheTools GetInstance()
        {
            return _instance;
        }

        public void SetConfig(Us_Core_Email_Set _set)
        {
            EmailSet = _set;
        }
    }
}
