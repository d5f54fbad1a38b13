/*
 * xUnit tests running BoxDataExecute and LoginService against the RwxCom shown, whose Request
 * answers 1 with its Refusal text for every command. They cover the refusal path of getOemInfo and
 * userLogin, the SaveInfo and ReadInfo file round trip, and that LoginService raises LoginOut
 * exactly once on refusal and not at all after an early Stop. All tests share the static boxData
 * and LoginService state.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using BoxHelper;
using quaravel.IntegratedMarketing.Core;
using quaravel.IntegratedMarketing.Core.Service;
using Xunit;

namespace Tests
{
    // 授权箱的代替品拒绝一切请求：这里从它的拒绝开始
    public class BoxTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so Init runs before every one.
        /// </summary>
        public BoxTests()
        {
            PublicConst.RwxCom.Init(null, 0, "box", "", 2000);
        }

        [Fact]
        public void RefusedOemInfoGivesFalseWithTheBoxText()
        {
            // Cleared first so the assert proves getOemInfo wrote the refusal, not an earlier
            // test.
            BoxDataExecute.boxData.sErrorState = null;

            Assert.False(BoxDataExecute.getOemInfo());
            Assert.Equal(RwxComLib.RwxCom.Refusal, BoxDataExecute.boxData.sErrorState);
        }

        [Fact]
        public void RefusedLoginKeepsTheUserName()
        {
            // A name from an earlier login, which the refused userLogin must leave untouched.
            BoxDataExecute.boxData.sUserName = "上次的用户";

            Assert.False(BoxDataExecute.userLogin("新用户", "密码"));
            Assert.Equal("上次的用户", BoxDataExecute.boxData.sUserName);
        }

        [Fact]
        public void ReadInfoGivesBackWhatSaveInfoKept()
        {
            BoxDataExecute.boxData.sUserName = "用户甲";
            // Writes UserInfo.txt in the test output folder, replacing any name saved there.
            BoxDataExecute.SaveInfo();
            BoxDataExecute.boxData.sUserName = null;

            BoxDataExecute.ReadInfo();
            Assert.Equal("用户甲", BoxDataExecute.boxData.sUserName);
        }

        [Fact]
        public void RefusedPollLogsOutOnceAsSimulOut()
        {
            ConcurrentQueue<EnumerationOutCauses> causes = new ConcurrentQueue<EnumerationOutCauses>();
            Action<EnumerationOutCauses> handler = cause => causes.Enqueue(cause);
            LoginService.LoginOut += handler;
            try
            {
                // A 20 ms period gives many more polls, so a second event would appear if the
                // once-only rule broke.
                LoginService.Start(20);
                // Waits up to five seconds for the first event; the 200 ms sleep after it lets
                // further polls run so a duplicate would show.
                SpinWait.SpinUntil(() => !causes.IsEmpty, 5000);
                Thread.Sleep(200);
                // State 1 is not END_TIME (2), so the cause is SimulOut.
                Assert.Equal(new[] { EnumerationOutCauses.SimulOut }, causes.ToArray());
            }
            finally
            {
                LoginService.LoginOut -= handler;
            }
        }

        [Fact]
        public void StoppedBeforeItsFirstPollRaisesNothing()
        {
            int raised = 0;
            Action<EnumerationOutCauses> handler = cause => raised++;
            LoginService.LoginOut += handler;
            try
            {
                LoginService.Start(100);
                // Stop disposes the timer before its first poll at 100 ms, and the 300 ms wait
                // spans the time it would have fired.
                LoginService.Stop();
                Thread.Sleep(300);
                Assert.Equal(0, raised);
            }
            finally
            {
                LoginService.LoginOut -= handler;
            }
        }
    }
}
