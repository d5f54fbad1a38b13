/*
 * Holds ResPath, set by InitService to root, name and Res joined; for root C:\app and name Public
 * it is C:\app\Public\Res, and each call replaces the earlier path.
 */
using System.IO;

namespace quaravel.IntegratedMarketing.Core.Service
{
    /// <summary>
    /// 路径服务：登录前用 Public 文件夹，登录后用用户自己的文件夹
    /// </summary>
    public static class PathService
    {
        public static string ResPath { get; private set; }

        public static void InitService(string root, string name)
        {
            ResPath = Path.Combine(root, name, "Res");
        }
    }
}
