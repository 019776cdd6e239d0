/*
 * Reports total CPU usage across all processors through the Windows "% Processor Time" performance
 * counter.
 */
using System.Diagnostics;

namespace FENVIVIA.CardRecognizer.Util
{
    /// <summary>
    /// 系统资源信息
    /// </summary>
    public class SystemInfo
    {
        private PerformanceCounter pcCpuLoad;

        public SystemInfo()
        {
            pcCpuLoad = new PerformanceCounter("Processor", "% Processor Time", "_Total");
            pcCpuLoad.MachineName = ".";
            // A rate counter's first NextValue has no earlier sample and reads 0, so it is primed
            // here.
            pcCpuLoad.NextValue();
        }

        /// <summary>
        /// CPU占用率（百分比）
        /// </summary>
        public float CpuLoad
        {
            // Each read gives usage since the previous read.
            get { return pcCpuLoad.NextValue(); }
        }
    }
}
