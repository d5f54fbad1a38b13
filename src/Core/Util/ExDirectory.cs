/*
 * Joins the Directory.GetFiles results of several wildcards, searching the top folder only.
 */
using System.IO;
using System.Linq;

namespace quaravel.IntegratedMarketing.Core.Util
{
    public static class ExDirectory
    {
        /// <summary>
        /// 文件夹中符合任一通配符的文件
        /// </summary>
        public static string[] GetFiles(string path, params string[] patterns)
        {
            // Results are grouped in pattern order; a file matching two patterns appears twice.
            return patterns.SelectMany(pattern => Directory.GetFiles(path, pattern)).ToArray();
        }
    }
}
