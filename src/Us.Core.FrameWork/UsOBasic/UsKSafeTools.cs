/*
 * Login enums and a per-key failure counter shared through one static instance. Callers record
 * failures with UsSafe_SetCountAdd and ask UsSafe_GetCount whether a key may still try. A key
 * locks once its failures reach the lock count and unlocks 30 minutes after its last failure.
 * KUsSafeToolInit changes the lock count for all keys.
 */
using System;
using System.Collections.Concurrent;

namespace Us.Core.FrameWork
{
    /// <summary>
    /// 登录状态
    /// </summary>
    public enum Us_Login_Status
    {
        Login_OK = 0,
        /// <summary>
        /// Members after Login_OK number on from 0, so Error is 1 and SSOLoginError is 9.
        /// </summary>
        Error,
        IDERROR,
        PWDERROR,
        Lock,
        CacheLock,
        CacheLockFirst,
        BlackList,
        DBConnError,
        SSOLoginError
    }

    /// <summary>
    /// 登录检索方式
    /// </summary>
    public enum UsK_Login_Used
    {
        userid,
        loginid,
        telephone,
        useridorloginid,
        loginidortel
    }

    /// <summary>
    /// 登录方式(0 密码, dx 短信)
    /// </summary>
    public enum UsLoginType
    {
        pwd = 0,
        dx = 1
    }

    /// <summary>
    /// 短信类型
    /// </summary>
    public enum UsSMSType
    {
        SMSSign
    }
}

namespace Us.Core.FrameWork.UsOBasic
{
    /// <summary>
    /// 安全工具
    /// </summary>
    public static class UsKSafeTools
    {
        private static readonly UsKSafeCount _login = new UsKSafeCount();

        /// <summary>
        /// 初始化锁定次数(提示次数由界面使用)
        /// </summary>
        public static void KUsSafeToolInit(int iLockCount, int iMsgCount)
        {
            // Changes the threshold on the shared instance, so it applies to keys already counted.
            _login.iLockCount = iLockCount;
        }

        /// <summary>
        /// 登录失败计数
        /// </summary>
        public static IKUsSafeTools GetInstance_Login()
        {
            return _login;
        }
    }

    /// <summary>
    /// 失败计数
    /// </summary>
    public interface IKUsSafeTools
    {
        /// <summary>
        /// 是否可继续(未锁定)
        /// </summary>
        bool UsSafe_GetCount(string sKey);
        /// <summary>
        /// 失败次数加一
        /// </summary>
        void UsSafe_SetCountAdd(string sKey);
    }

    /// <summary>
    /// 内存计数;失败达到锁定次数后锁定,最后一次失败30分钟后解除
    /// </summary>
    internal class UsKSafeCount : IKUsSafeTools
    {
        public int iLockCount = 5;
        private static readonly TimeSpan tsLock = TimeSpan.FromMinutes(30);
        /// <summary>
        /// Per key: the failure count and the time of the last failure. A null key shares the ""
        /// entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, Tuple<int, DateTime>> dictCount = new ConcurrentDictionary<string, Tuple<int, DateTime>>();

        public bool UsSafe_GetCount(string sKey)
        {
            Tuple<int, DateTime> tCount;
            if (!dictCount.TryGetValue(sKey ?? "", out tCount))
            {
                return true;
            }
            // A lock ends 30 minutes after the last failure. An expired entry is removed so the
            // key starts fresh.
            if (DateTime.Now - tCount.Item2 > tsLock)
            {
                dictCount.TryRemove(sKey ?? "", out tCount);
                return true;
            }
            // With iLockCount 5, a key with 4 failures may try again and one with 5 may not.
            return tCount.Item1 < iLockCount;
        }

        public void UsSafe_SetCountAdd(string sKey)
        {
            // A new key starts at 1. An entry older than 30 minutes restarts at 1. Otherwise the
            // count goes up by one. The time is refreshed on each failure, so repeated failures
            // keep pushing the unlock time back.
            dictCount.AddOrUpdate(sKey ?? "", Tuple.Create(1, DateTime.Now),
                (k, t) => Tuple.Create(DateTime.Now - t.Item2 > tsLock ? 1 : t.Item1 + 1, DateTime.Now));
        }
    }
}
