/*
 * Holds one shared RwxCom instance; BoxDataExecute sends all its requests through it.
 */
namespace quaravel.IntegratedMarketing.Core
{
    public static class PublicConst
    {
        // 程序与授权箱通讯的唯一通道
        public static readonly RwxComLib.RwxCom RwxCom = new RwxComLib.RwxCom();
    }
}
