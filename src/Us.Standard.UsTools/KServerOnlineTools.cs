/*
 * Keeps an in-memory list of servers that reported themselves online, one entry per server ID, and
 * stops transcoding by killing ffmpeg processes on the host. KServerOnlineIn replaces a server's
 * entry under a lock on the list; the list is public, so code reading or changing it elsewhere has
 * to take the same lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Us.Core.Ext.MQTT;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 在线服务器
    /// </summary>
    public class KServerOnline
    {
        public string sServerID { get; set; }
        public string sServerIP { get; set; }
        public DateTime dOnlineTime { get; set; }
    }

    /// <summary>
    /// 服务器在线登记
    /// </summary>
    public static class KServerOnlineTools
    {
        /// <summary>
        /// 在线服务器列表
        /// </summary>
        public static readonly List<KServerOnline> lstOnline = new List<KServerOnline>();

        /// <summary>
        /// 登记上线;替换原记录
        /// </summary>
        public static void KServerOnlineIn(MQTTWebOnlinePara para)
        {
            lock (lstOnline)
            {
                // Removing by sServerID before adding keeps one entry per ID.
                lstOnline.RemoveAll(delegate (KServerOnline s) { return s.sServerID == para.sServerID; });
                // dOnlineTime is the local time of this latest report.
                lstOnline.Add(new KServerOnline { sServerID = para.sServerID, sServerIP = para.sServerIP, dOnlineTime = DateTime.Now });
            }
        }
    }

    /// <summary>
    /// 转码服务
    /// </summary>
    public static class KRtsp_Service
    {
        /// <summary>
        /// 结束所有ffmpeg进程
        /// </summary>
        public static void KillAllFfmpegProcesses()
        {
            // Matches every process named ffmpeg on the machine, whoever started it.
            foreach (Process p in Process.GetProcessesByName("ffmpeg"))
            {
                try
                {
                    p.Kill();
                }
                catch (Exception ex)
                {
                    // A process that cannot be killed, for example one that already exited, is
                    // logged and the loop moves on.
                    UsKLogTools.E("ffmpeg:" + ex.Message);
                }
                finally
                {
                    // Releases each process handle whether or not Kill succeeded.
                    p.Dispose();
                }
            }
        }

        /// <summary>
        /// 停止所有转码
        /// </summary>
        public static void Rtsp_Stop_All()
        {
            KillAllFfmpegProcesses();
        }
    }
}
