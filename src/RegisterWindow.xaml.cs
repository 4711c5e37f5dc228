/*
 * Registration screen. The name typed by the user is validated locally, paired with a random
 * password and posted as JSON to a registration endpoint with Basic authorization. The JSON reply
 * decides between a success message and an error text, shown in a modal CustomMessageBox. The
 * register button is disabled during a request and re-enabled afterwards only while the privacy
 * checkbox is ticked. Back, close and Escape leave the window, and back reopens MainWindow at the
 * same spot.
 */
using System;
using System.Text.Json;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace TelraNor
{
    public class BoolToOpacityConverterReg : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True gives full opacity; false, null or any non-bool value gives 0.5.
            return value is bool isChecked && isChecked ? 1.0 : 0.5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public partial class RegisterWindow : Window
    {
        private readonly HttpClient httpClient = new HttpClient();

        public RegisterWindow()
        {
            InitializeComponent();

            // Подписка на изменение текста в TextBox
            UsernameTextBox.TextChanged += (s, e) =>
            {
                // Показываем или скрываем плейсхолдер
                PlaceholderText.Visibility = string.IsNullOrEmpty(UsernameTextBox.Text) ? Visibility.Visible : Visibility.Collapsed;
            };
        }

        private async void RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the button first keeps a second click from sending a duplicate request
            // while the server reply is awaited.
            RegisterButton.IsEnabled = false;
            RegButtonText.Text = Application.Current.TryFindResource("VPNbtn") as string ?? "Проверка...";

            try
            {
                // Trimming happens before every check, so leading or trailing spaces neither fail
                // the character rule nor count toward the length.
                string username = UsernameTextBox.Text.Trim();

                // Проверка имени пользователя
                if (string.IsNullOrWhiteSpace(username))
                {
                    ShowCustomMessage(Application.Current.TryFindResource("EnterUsername") as string ?? "Введите имя пользователя");
                    return;
                }

                // Проверка согласия с политикой конфиденциальности
                if (PolicyCheckbox.IsChecked != true)
                {
                    ShowCustomMessage(Application.Current.TryFindResource("AgreePolicy") as string ?? "Подтвердите согласие с политикой конфиденциальности");
                    return;
                }

                // Дополнительная проверка имени на допустимые символы
                if (!System.Text.RegularExpressions.Regex.IsMatch(username, @"^[a-zA-Z0-9_]+$"))
                {
                    ShowCustomMessage(Application.Current.TryFindResource("Eblan") as string ?? "Недопустимый формат имени");
                    return;
                }

                // Проверка минимальной длины
                if (username.Length < 4)
                {
                    ShowCustomMessage(Application.Current.TryFindResource("ShortUsername") as string ?? "Имя пользователя должно содержать минимум 4 символа");
                    return;
                }

                // Генерация случайного пароля
                string password = GenerateRandomPassword();

                using var client = new HttpClient();

                // Создание запроса с прямой записью JSON
                var request = new HttpRequestMessage(HttpMethod.Post, "https://registration.example/API/Google/create_usr.php");

                // Добавляем авторизацию
                string authHeader = Convert.ToBase64String(Encoding.UTF8.GetBytes("API_USER:API_PASSWORD"));
                request.Headers.Add("Authorization", "Basic " + authHeader);

                // Формируем тело запроса напрямую
                var requestData = new { action = "register", username = username, password = password };
                // The anonymous object serializes to an object with action, username and password
                // properties, named exactly after its members.
                request.Content = new StringContent(JsonSerializer.Serialize(requestData), Encoding.UTF8, "application/json");

                // Отправка запроса
                var response = await client.SendAsync(request);
                var responseContent = await response.Content.ReadAsStringAsync();

                // Values deserialize as JsonElement, so ToString on a string element yields its
                // text. A reply that is not JSON throws, and the catch below reports it as a
                // connection error.
                var responseData = JsonSerializer.Deserialize<Dictionary<string, object>>(responseContent);

                if (responseData != null && responseData.TryGetValue("status", out var statusObj) && statusObj.ToString() == "success")
                {

                        ShowCustomMessage(Application.Current.TryFindResource("RegSuc") as string ?? "Регистрация прошла успешно");

                        UsernameTextBox.Text = string.Empty;
                    RegButtonText.Text = Application.Current.TryFindResource("Registering") as string ?? "Зарегистрироваться";
                    RegisterButton.IsEnabled = PolicyCheckbox.IsChecked == false;

                }
                else
                {
                    // Falls back to "Error" when the reply has no message key or its value is
                    // null.
                    string message = responseData != null && responseData.ContainsKey("message")
                        ? responseData["message"]?.ToString() ?? "Error"
                        : "Error";

                    // The server text is matched as a substring, ignoring case, and swapped for
                    // the localized UserExists resource; any other server message is shown
                    // unchanged.
                    if (message.Contains("Пользователь с таким именем уже существует", StringComparison.OrdinalIgnoreCase))
                    {
                        message = Application.Current.TryFindResource("UserExists") as string ?? "Пользователь уже существует";
                    }

                    ShowCustomMessage(message);
                }


            }
            catch (Exception ex)
            {
                ShowCustomMessage("Connection error: " + ex.Message);
            }
            finally
            {
                // Runs on every exit, including the early validation returns, so the button text
                // is always restored. The button is enabled only while the policy checkbox is
                // ticked, which overrides whatever the success branch set.
                RegButtonText.Text = Application.Current.TryFindResource("Registering") as string ?? "Зарегистрироваться";
                RegisterButton.IsEnabled = PolicyCheckbox.IsChecked == true;
            }
        }

        private void ShowCustomMessage(string message)
        {
            // Owner ties the dialog to this window, and ShowDialog blocks until it is dismissed,
            // so a message is closed before finally re-enables the button.
            var messageBox = new CustomMessageBox(message)
            {
                Owner = this
            };
            messageBox.ShowDialog();
        }

        private void PrivacyPolicy_Click(object sender, MouseButtonEventArgs e)
        {
            var privacyWindow = new PrivacyPolicyWindow
            {
                Owner = this
            };
            privacyWindow.ShowDialog();
        }

        private void PolicyCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Согласие принято");
        }

        private void PolicyCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Согласие отменено");
        }

        /// <summary>
        /// Each character is drawn with RandomNumberGenerator.GetInt32, which picks uniformly from
        /// the 62-symbol alphabet. The default length of 10 gives 62^10 possible passwords.
        /// </summary>
        private string GenerateRandomPassword(int length = 10)
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var result = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                result.Append(chars[RandomNumberGenerator.GetInt32(chars.Length)]);
            }
            return result.ToString();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Запоминаем текущую позицию
            var top = this.Top;
            var left = this.Left;

            // Constructing MainWindow runs its auto-login, so with a saved username the user lands
            // on the home view instead of the start screen.
            var mainWindow = new MainWindow
            {
                Top = top,
                Left = left,
                WindowStartupLocation = WindowStartupLocation.Manual
            };

            mainWindow.Show();
            this.Close();
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Escape closes the window, but the base handling still runs afterwards.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }

            base.OnPreviewKeyDown(e); // Оставляем обработку родительского класса
        }
    }
}
