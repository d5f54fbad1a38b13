/*
 * Shows an exception in a read-only, scrollable text box inside a modal window centred on the
 * screen; Show blocks until that window is closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace quaravel.IntegratedMarketing.Core
{
    /// <summary>
    /// 显示异常信息和详情的模态窗口
    /// </summary>
    public class ExceptionWindow : Window
    {
        public static void Show(Exception ex)
        {
            // The text is the message, a blank line, then ex.ToString(), which repeats the message
            // with the exception type and stack trace.
            new ExceptionWindow
            {
                Title = "程序异常",
                Width = 640,
                Height = 420,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = new TextBox
                {
                    Text = ex.Message + Environment.NewLine + Environment.NewLine + ex,
                    IsReadOnly = true,
                    TextWrapping = TextWrapping.Wrap,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                }
            }.ShowDialog();
        }
    }
}
