// 代替品（stand-in）：厂商的原生升级检查组件及其升级服务器。
// 真实的组件在此无法获得。此代替品总是报告没有更新，且不做任何改动。
using System;
using System.Text;

namespace quaravel.IntegratedMarketing.Core.Util
{
    public static class ValidateNetwork
    {
        /// <summary>
        /// 检查升级，有更新时返回 true
        /// </summary>
        public static bool CheckUpdateV2(IntPtr hWnd, StringBuilder szDownUrl, StringBuilder szStartupPath, StringBuilder szAppName,
            StringBuilder szUpdaterName, StringBuilder szUpdaterCmd, bool bKillSelf, bool bRunSelf, bool bIsForceUpdate)
        {
            return false;
        }
    }
}
