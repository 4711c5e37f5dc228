/*
 * The main window: it shows the user name and lets the user drag, minimize or close the window. It
 * also starts Internet connection sharing, switches to the language window and opens the update
 * dialog. The user name is kept so the language window can be built for the same user, and this
 * window closes once it hands over to that window. Updating is passed to a modal UpdateWindow
 * owned by this window, which gets a fixed download source and a temp save path.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace TelraNor
{
    public partial class HomeView : Window
    {
        /// <summary>
        /// The source address that UpdateWindow receives together with the local save path.
        /// </summary>
        private const string UpdateUrl = "https://vpn-service.example/API/Google/DorleZaSetup.exe";

        /// <summary>
        /// Kept only to pass on to LanguagesWindowHome when switching windows.
        /// </summary>
        private readonly string _username;

        public HomeView(string username)
        {
            InitializeComponent();
            _username = username;
            UsernameText.Text = username;
        }

        // Обработчики для заголовка и кнопок окна
        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so other buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();

        private void MinimizeButton_Click(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;

        // Раздача VPN через точку доступа Wi-Fi (результат ICSManager показывает сам)
        private void ShareButton_Click(object sender, RoutedEventArgs e)
        {
            new ICSManager().EnableInternetSharing();
        }

        private void LanguagesButton_Click(object sender, RoutedEventArgs e)
        {
            // Copies this window's position so the replacement opens in the same place; Manual is
            // needed or Top and Left would be overridden.
            var languagesWindow = new LanguagesWindowHome(_username)
            {
                Top = this.Top,
                Left = this.Left,
                WindowStartupLocation = WindowStartupLocation.Manual
            };

            languagesWindow.Show();
            this.Close();
        }

        // Загрузка установщика во временную папку и его запуск
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // Saves into the current user's temp folder under the same file name on every update.
            string savePath = Path.Combine(Path.GetTempPath(), "DorleZaSetup.exe");

            var updateWindow = new UpdateWindow(UpdateUrl, savePath)
            {
                Owner = this
            };
            // ShowDialog blocks this handler until the update window closes, and Owner keeps that
            // window above this one.
            updateWindow.ShowDialog();
        }
    }
}
