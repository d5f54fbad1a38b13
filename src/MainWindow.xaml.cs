/*
 * Main window that greets the user with the name in BoxDataExecute.boxData, with nothing after the
 * greeting if none is set.
 */
using System.Windows;

namespace quaravel.IntegratedMarketing.Startup
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            txtUserName.Text = "欢迎您，" + BoxHelper.BoxDataExecute.boxData.sUserName;
        }
    }
}
