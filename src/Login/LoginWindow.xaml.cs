/*
 * Login dialog that pre-fills the last user name, checks that both fields are filled, then asks
 * the box through BoxDataExecute.userLogin; it closes with DialogResult true only on acceptance,
 * while a refusal shows the box's answer and keeps the window open.
 */
using System;
using System.Windows;
using BoxHelper;
using quaravel.IntegratedMarketing.Core;

namespace quaravel.IntegratedMarketing.Login
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            // 提供上次登录的用户名
            txtUserName.Text = BoxDataExecute.boxData.sUserName;
        }

        void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // A name of only spaces counts as empty, but the password is only checked for empty,
            // so spaces are accepted as a password.
            if (String.IsNullOrWhiteSpace(txtUserName.Text) || String.IsNullOrEmpty(txtPassword.Password))
            {
                MsgBox.Show(MsgBoxType.Warning, this, "请输入用户名和密码！");
                return;
            }
            // The name is trimmed before sending, so " a " logs in as "a".
            if (!BoxDataExecute.userLogin(txtUserName.Text.Trim(), txtPassword.Password))
            {
                // Request stored the box's refusal text here when userLogin failed.
                MsgBox.Show(MsgBoxType.Error, this, BoxDataExecute.boxData.sErrorState);
                return;
            }
            DialogResult = true;
        }
    }
}
