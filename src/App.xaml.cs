/*
 * Starts the application in two stages and then runs its whole session. An executable started
 * under any other name copies itself to 启动程序.exe, writes its own path to ExecutablePath.txt,
 * starts the copy and exits. The copy deletes that original and then sets up error handlers, path
 * service, soft id and OEM data. It then repairs the hosts file, corrects the clock, checks the
 * environment, runs the update, loads theme images and shows the login dialog and the main window
 * modally. The mainWindow field and BoxHelper.BoxDataExecute.boxData are shared between this
 * startup path and the forced-logout handler, which LoginService raises only after InitService
 * subscribes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using quaravel.IntegratedMarketing.Core;
using quaravel.IntegratedMarketing.Core.Service;
using quaravel.IntegratedMarketing.Core.Util;
using quaravel.IntegratedMarketing.Login;

namespace quaravel.IntegratedMarketing.Startup
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set only after a successful login, so the forced-logout handler can close it; it stays
        /// null when login is cancelled, which that handler checks.
        /// </summary>
        Window mainWindow = null;

        /// <summary>
        /// Everything runs inside this handler: both windows are shown with ShowDialog, so it
        /// returns only after the main window closes, and the finally block then saves data and
        /// ends the application.
        /// </summary>
        void Application_Startup(object sender, StartupEventArgs e)
        {
            //如果是 windows xp，特殊处理一下字体，使用宋体
            if (Environment.OSVersion.Version.Major < 6)
            {
                // Overriding metadata on TextElement and TextBlock changes the default font for
                // every text created afterwards, so it has to run before any window is built.
                TextElement.FontFamilyProperty.OverrideMetadata(typeof (TextElement), new FrameworkPropertyMetadata(new FontFamily("SimSun")));
                TextElement.FontSizeProperty.OverrideMetadata(typeof (TextElement), new FrameworkPropertyMetadata(13.0));
                TextBlock.FontFamilyProperty.OverrideMetadata(typeof (TextBlock), new FrameworkPropertyMetadata(new FontFamily("SimSun")));
                TextBlock.FontSizeProperty.OverrideMetadata(typeof (TextBlock), new FrameworkPropertyMetadata(13.0));
            }

            // Example: when run as setup.exe, this branch copies setup.exe to 启动程序.exe, starts the
            // copy and exits; the copy sees its own name and takes the else branch instead.
            if (Path.GetFileName(System.Windows.Forms.Application.ExecutablePath) != "启动程序.exe")
            {
                //从自己复制一份启动程序并重新启动
                if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\启动程序.exe".ToLower()))
                {
                    // An existing copy is removed first because File.Copy without the overwrite
                    // flag throws when the target already exists.
                    File.Delete(System.Windows.Forms.Application.StartupPath + "\\启动程序.exe");
                }
                if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\启动程序.exe.config".ToLower()))
                {
                    File.Delete(System.Windows.Forms.Application.StartupPath + "\\启动程序.exe.config");
                }

                try
                {
                    File.Copy(System.Windows.Forms.Application.ExecutablePath, System.Windows.Forms.Application.StartupPath + "\\启动程序.exe");
                }
                catch (Exception ex)
                {
                    //复制失败就无法重新启动，提示后结束程序
                    MsgBox.Show(MsgBoxType.Error, null, "无法复制启动程序，程序停止运行：\n" + ex.Message);
                    // Environment.Exit ends the process at once, so no later startup step runs.
                    Environment.Exit(0);
                }
                try
                {
                    // A failed config copy is only written to the console, and the relaunch goes
                    // ahead without it.
                    File.Copy(System.Windows.Forms.Application.ExecutablePath + ".config", System.Windows.Forms.Application.StartupPath + "\\启动程序.exe.config");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                // The original path is passed to the copy through this file, which the else branch
                // reads back to delete the original.
                File.WriteAllText(System.Windows.Forms.Application.StartupPath + "\\ExecutablePath.txt", System.Windows.Forms.Application.ExecutablePath, System.Text.Encoding.UTF8);
                // The arguments are rejoined with single spaces, so an argument that itself
                // contains spaces reaches the copy as several arguments.
                System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\启动程序.exe", String.Join(" ", e.Args));
                Environment.Exit(0);
            }
            else
            {
                string exeLocaltion = "";
                if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\ExecutablePath.txt"))
                {
                    exeLocaltion = File.ReadAllText(System.Windows.Forms.Application.StartupPath + "\\ExecutablePath.txt");
                    if (!String.IsNullOrWhiteSpace(exeLocaltion))
                    {
                        try
                        {
                            // Each delete has its own try block, so one failed deletion does not
                            // skip the ones after it.
                            File.Delete(exeLocaltion.ToLower());
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                        try
                        {
                            File.Delete(exeLocaltion + ".config".ToLower());
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                        try
                        {
                            // The path file is removed only inside this branch, so an empty or
                            // whitespace-only file stays on disk.
                            File.Delete(System.Windows.Forms.Application.StartupPath + "\\ExecutablePath.txt");
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                }
                //删除旧启动程序
                if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Startup.exe".ToLower()))
                {
                    // Files under the older launcher name are removed on every run of the copy.
                    File.Delete(System.Windows.Forms.Application.StartupPath + "\\Startup.exe");
                }
                //删除旧启动程序config
                if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Startup.exe.config".ToLower()))
                {
                    File.Delete(System.Windows.Forms.Application.StartupPath + "\\Startup.exe.config");
                }
            }

            // The AppDomain handler sees exceptions from any thread, while the dispatcher handler
            // below covers the UI thread.
            System.AppDomain.CurrentDomain.UnhandledException += Application_UnhandledException;
            Current.DispatcherUnhandledException += Application_DispatcherUnhandledException;

            System.Windows.Forms.Application.EnableVisualStyles();

            // PathService has to be initialized before ResPath is read on the next line.
            PathService.InitService(AppDomain.CurrentDomain.BaseDirectory, "Public");

            // The soft id read here is used both by the RwxCom initialization and by the OEM info
            // request.
            BoxHelper.BoxDataExecute.boxData.sSoftId = File.ReadAllText(Path.Combine(PathService.ResPath, "OEM2"));
            //RWXCOM初始化
            PublicConst.RwxCom.Init(null, 0, "box", BoxHelper.BoxDataExecute.boxData.sSoftId, 2000);
            //获取前台软件设置
            //有错误就弹框，不再继续
            if (!BoxHelper.BoxDataExecute.getOemInfo())
            {
                // sErrorState holds the failure text from getOemInfo. The return is needed because
                // Shutdown does not stop this method.
                MessageBox.Show(BoxHelper.BoxDataExecute.boxData.sErrorState);
                Shutdown();
                return;
            }


            // 用路径服务暂时用一下public路径
            PathService.InitService(AppDomain.CurrentDomain.BaseDirectory, "Public");
            try
            {
                // CheckTime depends on sServerTime already being present in boxData, so it must
                // run after getOemInfo.
                CheckHost();

                CheckTime();

                PathService.InitService(AppDomain.CurrentDomain.BaseDirectory, "Public");
                CheckOther();
                // 检查并进行自动升级
                CheckUpdate("");

                // ReadInfo runs before LoadTheme, which takes its theme name from the same
                // boxData; SaveInfo in finally writes the data back.
                BoxHelper.BoxDataExecute.ReadInfo();

                // 加载皮肤
                LoadTheme(BoxHelper.BoxDataExecute.boxData.sOEM_Theme);


                // 登录窗口
                this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                // OnExplicitShutdown keeps the application alive when the login dialog closes. A
                // false result skips the main window and goes straight to finally.
                if (new LoginWindow().ShowDialog().Value)
                {
                    InitService();
                    // 创建主窗口并显示
                    this.mainWindow = new MainWindow();
                    this.mainWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the checks, login or main window is shown here, and startup
                // then falls through to finally.
                ExceptionWindow.Show(ex);
            }
            finally
            {
                BoxHelper.BoxDataExecute.SaveInfo();

                // When shutdown has already begun, for example from the forced-logout handler, the
                // process is exited directly instead of calling Shutdown again.
                if (this.Dispatcher.HasShutdownStarted || this.Dispatcher.HasShutdownFinished)
                {
                    Environment.Exit(0);
                }
                else
                {
                    this.Shutdown();
                }
            }
        }

        void Application_Exit(object sender, ExitEventArgs e)
        {
        }

        void Application_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // For exceptions off the UI thread, the process still ends after this handler returns.
            ExceptionWindow.Show((Exception)e.ExceptionObject);
        }

        void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ExceptionWindow.Show(e.Exception);
            // Setting Handled keeps the dispatcher and the open windows running after the error
            // dialog.
            e.Handled = true;
        }

        private void LoginService_LoginOut(EnumerationOutCauses OutCode)
        {
            // 对Timer的回调线程由UI线程调用
            if (Current.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                // Invoke is synchronous, so the calling thread waits until the UI-thread run of
                // this same method has finished.
                Current.Dispatcher.Invoke(new Action<EnumerationOutCauses>(LoginService_LoginOut), OutCode);
                return;
            }

            // 强制下线中断授权箱的轮询
            EndService();

            // 关闭主窗体
            if (this.mainWindow != null)
            {
                // Closing the main window makes its ShowDialog call in Application_Startup return
                // once this handler is done.
                this.mainWindow.Close();
            }
            // Causes other than these two close the application without a message.
            switch (OutCode)
            {
                case EnumerationOutCauses.EndTime:
                    // 提示时间到
                    MsgBox.Show(MsgBoxType.Warning, this.mainWindow, "您的使用时间已到，请联系客服续费。");
                    break;
                case EnumerationOutCauses.SimulOut:
                    // 提示强制下线
                    MsgBox.Show(MsgBoxType.Error, this.mainWindow, "您的登录密码可能被修改或不正确，您被迫下线！请重新登录软件，如还有问题请联系客服！");
                    break;
            }

            // 结束程序
            Shutdown();
        }

        /// <summary>
        /// Rebuilds the hosts text without any line that mentions one of the listed domains, and
        /// rewrites the file only if at least one line was dropped. Encoding.Default is used both
        /// to read and to write it.
        /// </summary>
        private void CheckHost()
        {
            if (File.Exists(@"C:\Windows\System32\drivers\etc\hosts"))
            {
                try
                {
                    StringBuilder sbHosts = new StringBuilder();
                    bool bRestore = false;
                    using (StreamReader sr = new StreamReader(@"C:\Windows\System32\drivers\etc\hosts", System.Text.Encoding.Default))
                    {
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            // Lowercasing each line makes the match case-insensitive, and a
                            // matching line is dropped even when it is commented out.
                            if (line.ToLower().IndexOf("quaravel.example") >= 0 || line.ToLower().IndexOf("mail-vendor.example") >= 0 || line.ToLower().IndexOf("send-vendor.example") >= 0 || line.ToLower().IndexOf("market-vendor.example") >= 0 || line.ToLower().IndexOf("soft-vendor.example") >= 0 || line.ToLower().IndexOf("sem-vendor.example") >= 0 || line.ToLower().IndexOf("public-vendor.example") >= 0)
                            {
                                bRestore = true;
                            }
                            else
                            {
                                sbHosts.AppendLine(line);
                            }
                        }
                    }

                    if (bRestore)
                    {
                        MsgBox.Show(MsgBoxType.Warning, null, "官方检测到您的系统hosts文件被盗版、破解版软件劫持，可能导致软件无法正常运行或软件官网无法打开。\n点击确定后将自动修复，若360等杀毒软件拦截，请允许操作，以便软件可以正常使用！！！");

                        // 还原hosts文件
                        using (StreamWriter streamWriter = new StreamWriter(@"C:\Windows\System32\drivers\etc\hosts", false, System.Text.Encoding.Default))
                        {
                            // Any failure here, such as denied write access to the system folder,
                            // lands in the catch below.
                            streamWriter.Write(sbHosts.ToString());
                        }
                    }
                }
                catch
                {
                    MsgBox.Show(MsgBoxType.Error, null, "软件无法恢复您被劫持的hosts文件，请确认是否已经关闭电脑上的杀毒软件或系统感染病毒！\n若还是无法修复，请尝试用360等工具修复一下系统！");
                }
            }
        }

        /// <summary>
        /// Convert.ToDateTime returns DateTime.MinValue for a null string, which the check below
        /// skips. An unparseable string throws up to the catch in Application_Startup.
        /// </summary>
        private void CheckTime()
        {
            //和服务器BOX时间进行比较
            DateTime dtServiceTime = Convert.ToDateTime(BoxHelper.BoxDataExecute.boxData.sServerTime);//以此时间为准


            if (dtServiceTime != DateTime.MinValue)
            {
                //差值的绝对值
                long longAbs = (Math.Abs((dtServiceTime - DateTime.Now).Ticks));

                //若差值超过1天，则修改系统时间
                if (longAbs / TimeSpan.TicksPerSecond >= 86400)
                {
                    MsgBox.Show(MsgBoxType.Warning, null, "软件检测到您的系统时间异常。\n这可能会造成您使用软件时发生未知错误，造成软件无法正常使用。\n点击确定后软件将自动帮助你校对系统时间。\n若360等杀毒软件拦截，请允许操作，以便软件可以正常使用！！！");
                    ExTime.SetDate(dtServiceTime);
                }
            }
        }

        private void CheckOther()
        {
            //检测是否在临时文件夹启动
            string StartPath = System.Windows.Forms.Application.StartupPath;
            string TempPath = System.IO.Path.GetTempPath();
            // Contains makes any folder below the temp path count as well, such as an archive
            // tool's extraction folder.
            if (StartPath.Contains(TempPath))
            {
                MsgBox.Show(MsgBoxType.Error, null, "不要在压缩包中直接运行主程序文件，请解压后使用！");
                Environment.Exit(0);
            }

            string strOEM = System.IO.Path.Combine(PathService.ResPath, "OEM2");
            if (!File.Exists(strOEM))
            {
                // When OEM2 is missing, it is created with fixed text before the cutoff date;
                // after that date the application stops.
                if (DateTime.Now < new DateTime(2014, 12, 20))
                {
                    File.WriteAllText(strOEM, "YOUR_SOFT_ID", System.Text.Encoding.UTF8);
                }
                else
                {
                    //结束程序运行
                    MsgBox.Show(MsgBoxType.Error, null, "未发现版本信息文件，程序停止运行，解决方案如下：\n1、请联系客服索要或到官网下载最新软件安装包使用；\n2、不要将主程序文件单独提取出文件夹运行；");
                    Environment.Exit(0);
                }
            }
            //若在C盘启动，且操作系统大于等于Win8，提示用户移动软件位置
            string driverLetter = Environment.SystemDirectory.Substring(0, 1);
            // Only the first characters are compared, so this checks whether the start path and
            // the system directory share a drive letter. Version 6.2 and above includes Windows 8.
            if (StartPath.Substring(0, 1) == driverLetter && Environment.OSVersion.Version >= new Version(6, 2))
            {
                MsgBox.Show(MsgBoxType.Warning, null, "检测到您的软件在系统盘下运行，可能会导致部分功能失效。\n若出现这种情况，请将软件文件夹移动到非系统盘下使用！");
            }
        }

        private void CheckUpdate(string WebURL)
        {
            string szDownUrl = "http://update.public-vendor.example/CheckUpdate.php?skey=box";
            string strApplicationStartupFullPath = System.Windows.Forms.Application.StartupPath;
            string strApplicationName = Path.GetFileName(System.Windows.Forms.Application.ExecutablePath);
            // The application name and the updater name are both the file name of the running
            // executable.
            string strAppUpdaterName = Path.GetFileName(System.Windows.Forms.Application.ExecutablePath);
            string strAppUpdaterCMD = "";
            bool bKillSelf = true;
            bool bRunSelf = true;
            bool bIsForceUpdate = false;

            ValidateNetwork.CheckUpdateV2(IntPtr.Zero, new System.Text.StringBuilder(szDownUrl), new System.Text.StringBuilder(strApplicationStartupFullPath),
                new System.Text.StringBuilder(strApplicationName), new System.Text.StringBuilder(strAppUpdaterName),
                new System.Text.StringBuilder(strAppUpdaterCMD), bKillSelf, bRunSelf, bIsForceUpdate);
        }

        private void LoadTheme(string ThemeNameDir)
        {
            if (String.IsNullOrEmpty(ThemeNameDir))
            {
                ThemeNameDir = "Default";
            }
            
            //获取皮肤并加载
            string DestPath = Path.Combine(PathService.ResPath, "Theme", ThemeNameDir);
            // A whitespace-only name or a missing theme folder also falls back to Default.
            if (String.IsNullOrWhiteSpace(ThemeNameDir) || !Directory.Exists(DestPath))
            {
                DestPath = Path.Combine(PathService.ResPath, "Theme", "Default");
            }

            // BeginInit and EndInit group the additions to the application resources into one
            // batch.
            this.Resources.BeginInit();

            // Each file's name without its extension becomes the resource key, so two images with
            // the same name but different extensions would fail on Add with a duplicate key.
            string[] files = ExDirectory.GetFiles(DestPath, "*.ico", "*.jpg", "*.gif", "*.png", "*.bmp");
            foreach (string file in files)
            {
                // 文件名
                string key = Path.GetFileNameWithoutExtension(file);
                // 读取图片文件的字节
                byte[] bytes = File.ReadAllBytes(file);
                // 内存流
                MemoryStream memory = new MemoryStream(bytes);
                // Bitmap图片
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = memory;
                image.EndInit();

                this.Resources.Add(key, image);
            }
            this.Resources.EndInit();
        }

        private void InitService()
        {
            // Paths are re-initialized with the user name from boxData instead of Public, after
            // login has succeeded.
            PathService.InitService(AppDomain.CurrentDomain.BaseDirectory, BoxHelper.BoxDataExecute.boxData.sUserName);
            // The handler is subscribed before Start, so no logout raised during polling is
            // missed.
            LoginService.LoginOut += LoginService_LoginOut;
            LoginService.Start();
        }

        private void EndService()
        {
            LoginService.Stop();
        }
    }
}
