using BoxHelper;
using quaravel.IntegratedMarketing.Core;
using Xunit;

namespace Tests
{
    // 授权箱的代替品拒绝一切请求：这里从它的拒绝开始
    public class BoxTests
    {
        public BoxTests()
        {
            PublicConst.RwxCom.Init(null, 0, "box", "", 2000);
        }

        [Fact]
        public void RefusedOemInfoGivesFalseWithTheBoxText()
        {
            BoxDataExecute.boxData.sErrorState = null;

            Assert.False(BoxDataExecute.getOemInfo());
            Assert.Equal(RwxComLib.RwxCom.Refusal, BoxDataExecute.boxData.sErrorState);
        }

        [Fact]
        public void RefusedLoginKeepsTheUserName()
        {
            BoxDataExecute.boxData.sUserName = "上次的用户";

            Assert.False(BoxDataExecute.userLogin("新用户", "密码"));
            Assert.Equal("上次的用户", BoxDataExecute.boxData.sUserName);
        }

        [Fact]
        public void ReadInfoGivesBackWhatSaveInfoKept()
        {
            BoxDataExecute.boxData.sUserName = "用户甲";
            BoxDataExecute.SaveInfo();
            BoxDataExecute.boxData.sUserName = null;

            BoxDataExecute.ReadInfo();
            Assert.Equal("用户甲", BoxDataExecute.boxData.sUserName);
        }
    }
}
