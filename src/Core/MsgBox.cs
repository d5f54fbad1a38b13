/*
 * Shows an OK-only message box whose caption and icon follow MsgBoxType, attached to the owner
 * window when one is given.
 */
using System.Windows;

namespace quaravel.IntegratedMarketing.Core
{
    public enum MsgBoxType
    {
        Warning,
        Error
    }

    /// <summary>
    /// 提示框，owner 可为 null
    /// </summary>
    public static class MsgBox
    {
        public static void Show(MsgBoxType type, Window owner, string text)
        {
            // Any type other than Error, here Warning, gets the warning caption and icon.
            string caption = type == MsgBoxType.Error ? "错误" : "警告";
            MessageBoxImage image = type == MsgBoxType.Error ? MessageBoxImage.Error : MessageBoxImage.Warning;
            if (owner == null)
            {
                MessageBox.Show(text, caption, MessageBoxButton.OK, image);
            }
            else
            {
                MessageBox.Show(owner, text, caption, MessageBoxButton.OK, image);
            }
        }
    }
}
