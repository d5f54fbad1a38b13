/*
 * xUnit tests for PathService and ExDirectory: ResPath follows the latest InitService call, and
 * ExDirectory.GetFiles returns exactly the files matching the given wildcards in a fresh temporary
 * folder.
 */
using System;
using System.IO;
using quaravel.IntegratedMarketing.Core.Service;
using quaravel.IntegratedMarketing.Core.Util;
using Xunit;

namespace Tests
{
    public class PathTests
    {
        [Fact]
        public void ResPathMovesFromPublicToTheUserFolder()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Public first, then a user folder name, showing the second call replaces ResPath.
            PathService.InitService(root, "Public");
            Assert.Equal(Path.Combine(root, "Public", "Res"), PathService.ResPath);

            PathService.InitService(root, "用户甲");
            Assert.Equal(Path.Combine(root, "用户甲", "Res"), PathService.ResPath);
        }

        [Fact]
        public void GetFilesGivesTheFilesOfEveryPatternAndNoOther()
        {
            // A new GUID-named folder under the temp path keeps other files out of the result.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                foreach (string name in new[] { "logo.png", "bg.jpg", "icon.ico", "readme.txt" })
                {
                    // readme.txt matches none of the patterns, so it must be left out.
                    File.WriteAllText(Path.Combine(dir, name), "");
                }

                string[] files = ExDirectory.GetFiles(dir, "*.ico", "*.jpg", "*.png");
                // All paths share the folder, so sorting them orders the names bg.jpg, icon.ico,
                // logo.png; unsorted they would follow the pattern order.
                Array.Sort(files);
                Assert.Equal(new[] { "bg.jpg", "icon.ico", "logo.png" }, Array.ConvertAll(files, Path.GetFileName));
            }
            finally
            {
                // The recursive delete removes the folder with its four files even when an assert
                // fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
