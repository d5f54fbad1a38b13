/*
 * Polls the box on a timer through BoxDataExecute.checkUser and, on the first non-zero state,
 * stops polling and raises LoginOut once with the cause. checkUser sends boxData.sUserName, so the
 * name set at login is the one checked.
 */
using System;
using System.Threading;
using BoxHelper;

namespace quaravel.IntegratedMarketing.Core.Service
{
    /// <summary>
    /// 登录服务：定时向授权箱查询登录用户，被拒绝时强制下线
    /// </summary>
    public static class LoginService
    {
        public static event Action<EnumerationOutCauses> LoginOut;

        static Timer timer;

        /// <summary>
        /// The first poll runs after one period, then every period milliseconds; the default is one
        /// minute.
        /// </summary>
        public static void Start(int period = 60000)
        {
            timer = new Timer(Poll, null, period, period);
        }

        // 停止轮询，返回此前是否在轮询
        public static bool Stop()
        {
            // Exchange lets only one caller take the timer, so when a poll and Stop race, it is
            // disposed once and only one of them gets true.
            Timer current = Interlocked.Exchange(ref timer, null);
            if (current == null)
            {
                return false;
            }
            current.Dispose();
            return true;
        }

        static void Poll(object state)
        {
            int boxState = BoxDataExecute.checkUser();
            // 被拒绝：停止轮询，只通知一次
            if (boxState != 0 && Stop())
            {
                // State END_TIME (2) gives EndTime; any other non-zero state, such as 1, gives
                // SimulOut.
                LoginOut?.Invoke(boxState == BoxDataExecute.END_TIME ? EnumerationOutCauses.EndTime : EnumerationOutCauses.SimulOut);
            }
        }
    }
}
