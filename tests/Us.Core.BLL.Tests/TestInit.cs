/*
 * Runs the KOnlineTools server and token initialisation once per test run, guarded by a lock and a
 * flag, with test parallelisation disabled for the assembly.
 */
using Us.Core.BLL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Us.Core.BLL.Tests
{
    /// <summary>
    /// 测试的启动：与程序一样先启动服务端和Token（在GSP检查之后的部分）
    /// </summary>
    public static class TestInit
    {
        private static readonly object oLock = new object();
        private static bool bStarted = false;

        public static void Start()
        {
            lock (oLock)
            {
                if (!bStarted)
                {
                    KOnlineTools.KIOP_Init_Server();
                    KOnlineTools.KIOP_Init_Token();
                    // Set only after both calls return, so if either throws, the next Start
                    // retries both.
                    bStarted = true;
                }
            }
        }
    }
}
