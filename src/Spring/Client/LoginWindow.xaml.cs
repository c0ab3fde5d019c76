/*
 * Handles the login window. A non-blank user name opens MainWindow with that name and closes this
 * window, while the exit button closes it and ends the process with code 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Spring.Client
{
    /// <summary>
    /// 这个类是登录的主窗口演示代码
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
        }

        private void btn_login_Click(object sender, RoutedEventArgs e)
        {
            // Names of only spaces are rejected as well as empty ones.
            if (string.IsNullOrWhiteSpace(this.txt_userName.Text))
            {
                MessageBox.Show("请输入用户名");
                return;
            }
            MainWindow win = new MainWindow(this.txt_userName.Text);
            this.Close();
            win.Show();
        }

        private void btn_exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // This ends the process even if other windows remain open.
            Environment.Exit(0);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
