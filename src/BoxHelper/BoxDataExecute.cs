/*
 * Keeps one shared BoxData record and fills it from requests sent through PublicConst.RwxCom:
 * getOemInfo stores the theme and server time, userLogin stores the user name, and checkUser
 * reports the box state for that name. Every request goes through Request, so a refused request
 * leaves the box's answer in sErrorState for the caller to show. ReadInfo and SaveInfo load and
 * store sUserName in a text file next to the program.
 */
using System;
using System.IO;
using System.Text;
using quaravel.IntegratedMarketing.Core;

namespace BoxHelper
{
    /// <summary>
    /// 授权箱的数据
    /// </summary>
    public class BoxData
    {
        /// <summary>
        /// Sent as the data of the "oem" request; nothing in this file sets it.
        /// </summary>
        public string sSoftId;
        public string sErrorState;
        public string sServerTime;
        public string sOEM_Theme;
        public string sUserName;
    }

    /// <summary>
    /// 通过 PublicConst.RwxCom 与授权箱通讯
    /// </summary>
    public static class BoxDataExecute
    {
        // 授权箱的状态：用户的使用时间已到
        public const int END_TIME = 2;

        /// <summary>
        /// Shared by all callers and never replaced, so a field set by one request stays visible to
        /// later ones, as checkUser sends the name that userLogin stored.
        /// </summary>
        public static BoxData boxData = new BoxData();

        // 上次登录的用户名，保存在程序旁的文本文件中
        static readonly string InfoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserInfo.txt");

        // 向授权箱发送请求，被拒绝时把授权箱的应答放进 sErrorState
        static int Request(string command, string data, out string answer)
        {
            int state = PublicConst.RwxCom.Request(command, data, out answer);
            // On success sErrorState keeps any older refusal text; it is overwritten only on a
            // non-zero state.
            if (state != 0)
            {
                boxData.sErrorState = answer;
            }
            return state;
        }

        /// <summary>
        /// 获取前台软件设置，应答为“皮肤|服务器时间”
        /// </summary>
        public static bool getOemInfo()
        {
            string answer;
            if (Request("oem", boxData.sSoftId, out answer) != 0)
            {
                return false;
            }
            // For the answer "blue|t", sOEM_Theme becomes "blue" and sServerTime "t"; any part
            // after a second '|' is ignored.
            string[] info = answer.Split('|');
            boxData.sOEM_Theme = info[0];
            boxData.sServerTime = info[1];
            return true;
        }

        /// <summary>
        /// 登录授权箱，成功后记下用户名
        /// </summary>
        public static bool userLogin(string userName, string password)
        {
            string answer;
            if (Request("login", userName + "|" + password, out answer) != 0)
            {
                return false;
            }
            // Set only after the box accepts, so a refused login keeps the name stored before.
            boxData.sUserName = userName;
            return true;
        }

        /// <summary>
        /// 向授权箱查询登录用户，返回授权箱的状态（0 为在线）
        /// </summary>
        public static int checkUser()
        {
            string answer;
            return Request("user", boxData.sUserName, out answer);
        }

        public static void ReadInfo()
        {
            // A missing file leaves sUserName unchanged.
            if (File.Exists(InfoPath))
            {
                boxData.sUserName = File.ReadAllText(InfoPath, Encoding.UTF8);
            }
        }

        public static void SaveInfo()
        {
            // A null name writes nothing, so the file keeps the last saved name.
            if (boxData.sUserName != null)
            {
                File.WriteAllText(InfoPath, boxData.sUserName, Encoding.UTF8);
            }
        }
    }
}
