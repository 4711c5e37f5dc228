/*
 * Start window of the app. On construction it reads a saved username file, and if that file holds
 * a name it opens the home view and closes itself. Otherwise it offers login, registration and
 * language choice, and each choice replaces this window with another one at the same screen
 * position.
 */
using System;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelraNor
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The path sits next to the executable, and the whole text of the file is taken as the
        /// username.
        /// </summary>
        private readonly string loginFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "user.dat");

        public MainWindow()
        {
            InitializeComponent();
            // Runs inside the constructor, so any code that creates a MainWindow, including back
            // buttons in other windows, may be sent straight to the home view.
            AutoLogin();
        }

        private void AutoLogin()
        {
            if (File.Exists(loginFilePath))
            {
                string username = File.ReadAllText(loginFilePath);

                // Empty or whitespace-only content counts as logged out. Other content is passed
                // untrimmed, so a trailing newline would stay in the name.
                if (!string.IsNullOrWhiteSpace(username))
                {
                    var homeWindow = new HomeView(username)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen // сюда меняется как имя пишется и ставится локация с авторизации на основное окно
                    };

                    homeWindow.Show();
                    Dispatcher.BeginInvoke(new Action(Close)); // закрываем после Show, который вызовет создавший окно код
                }
            }
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

		private void LoginButton_Click(object sender, RoutedEventArgs e)
		{
            // The object initializer runs after the constructor's InitializeComponent, so these
            // values override anything set in XAML. Manual makes Top and Left take effect, which
            // keeps the new window exactly where this one was.
            var loginWindow = new LoginWindow
            {
                Top = this.Top,
                Left = this.Left,
                WindowStartupLocation = WindowStartupLocation.Manual
            };

            loginWindow.Show();
            this.Close();
        }

		private void RegisterButton_Click(object sender, RoutedEventArgs e)
		{
            var registerWindow = new RegisterWindow
            {
                Top = this.Top,
                Left = this.Left,
                WindowStartupLocation = WindowStartupLocation.Manual
            };

            registerWindow.Show();
            this.Close();
        }

		private void LanguagesButton_Click(object sender, RoutedEventArgs e)
		{
            var languagesWindow = new LanguagesWindow
            {
                Top = this.Top,
                Left = this.Left,
                WindowStartupLocation = WindowStartupLocation.Manual
            };

            languagesWindow.Show();
            this.Close();
        }
	}
}
