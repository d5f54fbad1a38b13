// 代替品（stand-in）：厂商的授权箱（授权与登录服务器）及程序与它通讯的 RwxCom 组件。
// 真实的组件和授权箱在此无法获得。此代替品只保存 Init 的参数，并拒绝每一个请求；
// 没有任何设置、日期或文件能让它接受。
namespace RwxComLib
{
    public class RwxCom
    {
        // 授权箱拒绝请求时的应答
        public const string Refusal = "授权箱拒绝了此请求，请联系客服。";

        public object Owner;
        public int Port;
        public string Server;
        public string SoftId;
        public int Timeout;

        public void Init(object owner, int port, string server, string softId, int timeout)
        {
            Owner = owner;
            Port = port;
            Server = server;
            SoftId = softId;
            Timeout = timeout;
        }

        /// <summary>
        /// 向授权箱发送请求，返回授权箱的状态（0 为接受），answer 为授权箱的应答
        /// </summary>
        public int Request(string command, string data, out string answer)
        {
            answer = Refusal;
            return 1;
        }
    }
}
