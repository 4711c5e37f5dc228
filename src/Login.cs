/*
 * Handles sign-in by username, plus a converter that maps a bool to opacity. At construction, a
 * non-blank name saved in user.dat beside the executable skips the form: HomeView opens and this
 * window closes. Otherwise LoginButton_Click checks the name's format and posts it to a remote
 * endpoint. It accepts the name only when the JSON reply has success True and a names array
 * containing that exact name. It then makes sure a Windows VPN profile named VpnName exists
 * through PowerShell, saves the name and opens HomeView; any other outcome shows a
 * CustomMessageBox dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace TelraNor
{
    /// <summary>
    /// One-way converter: only a boxed true gives full opacity 1.0; false, null or any non-bool
    /// gives 0.5, and ConvertBack always throws.
    /// </summary>
    public class BoolToOpacityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool b && b ? 1.0 : 0.5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Used both as the profile name given to Add-VpnConnection and as the text
        /// VpnProfileExists looks for in PowerShell output.
        /// </summary>
        private const string VpnName = "DorleZa";
        private const string VpnServer = "203.0.113.10";

        /// <summary>
        /// The saved login sits beside the executable, so it is shared by every user who runs this
        /// copy of the program.
        /// </summary>
        readonly string loginFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "user.dat");
        public LoginWindow()
        {
            InitializeComponent();

            if (File.Exists(loginFilePath))
            {
                string savedUsername = File.ReadAllText(loginFilePath);

                // An empty or whitespace-only file counts as no saved login and the form is shown.
                if (!string.IsNullOrWhiteSpace(savedUsername))
                {
                    new HomeView(savedUsername).Show();
                    Dispatcher.BeginInvoke(new Action(Close)); // закрываем после Show, который вызовет создавший окно код
                    // Returning early skips the placeholder hookup, which a window that is about
                    // to close does not need.
                    return;
                }
            }

            // Показ/скрытие подсказки при вводе
            UsernameTextBox.TextChanged += (s, e) =>
            {
                // The placeholder shows only while the box is completely empty; a single space
                // hides it.
                PlaceholderText.Visibility = string.IsNullOrEmpty(UsernameTextBox.Text)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            };
        }

        private void PrivacyPolicy_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PrivacyPolicyWindow pl = new PrivacyPolicyWindow
            {
                Owner = this
            };

            // Modal and owned by this window, so the login form is blocked until the policy window
            // closes.
            pl.ShowDialog();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow main = new MainWindow
            {
                Top = this.Top,
                Left = this.Left,
                WindowStartupLocation = WindowStartupLocation.Manual
            };

            main.Show();
            this.Close();
        }

        // Обработчики для заголовка и кнопок окна
        private void Header_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();

        private void MinimizeButton_Click(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;

        // Обработчик нажатия клавиши Escape
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Close();
            }
            base.OnPreviewKeyDown(e);
        }

        private async void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the button blocks a second click during the request; the finally block
            // re-enables it only if the policy box is ticked.
            LoginButton.IsEnabled = false;
            // Looked up in the current merged dictionary at click time; the literal is used when
            // the key is missing or not a string.
            LoginButtonText.Text = System.Windows.Application.Current.Resources["VPNbtn"] as string ?? "Проверка...";

            try
            {
                // Проверка ввода имени пользователя
                if (string.IsNullOrWhiteSpace(UsernameTextBox.Text))
                {
                    ShowCustomMessage(System.Windows.Application.Current.Resources["EnterUsername"] as string ?? "Введите имя пользователя");
                    // The return still runs the finally block, which restores the button text and
                    // state.
                    return;
                }

                // Проверка, что имя состоит только из английских букв, цифр и подчеркиваний
                string username = UsernameTextBox.Text;

                // Needs at least one ASCII letter, digit or underscore and nothing else, so
                // "user_1" passes while "user-1" or a Cyrillic name fails.
                if (!Regex.IsMatch(username, "^[a-zA-Z0-9_]+$"))
                {
                    ShowCustomMessage(System.Windows.Application.Current.Resources["Eblan"] as string ?? "Неверный формат имени");
                    return;
                }

                // A new client is created per click and disposed when the block ends.
                using (HttpClient client = new HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, "https://vpn-service.example/API/Google/API_android.php");
                    
                    // HTTP Basic authentication sends the Base64 of a fixed login:password string
                    // in the Authorization header.
                    var authenticationString = Convert.ToBase64String(Encoding.UTF8.GetBytes($"API_LOGIN:API_PASSWORD"));
                    
                    request.Headers.Add("Authorization", "Basic " + authenticationString);
                    
                    request.Headers.Add("User-Agent", "Mozilla/5.0");
                    
                    // The values are not URL-encoded; the pattern above limits the name to
                    // characters that need no encoding.
                    string requestPayload = $"username={username}&password={username}";
                    request.Content = new StringContent(requestPayload, Encoding.UTF8, "application/x-www-form-urlencoded");

                    // The status code is not read; a body that is not JSON makes Deserialize
                    // throw, which ends in the catch block.
                    var response = await client.SendAsync(request);
                    string responseBody = await response.Content.ReadAsStringAsync();
                    
                    // Values typed as object come back as JsonElement, whose ToString gives "True"
                    // for a JSON true and also for the string "True".
                    var responseObject = JsonSerializer.Deserialize<Dictionary<string, object>>(responseBody);
                    
                    if (responseObject != null &&
                        responseObject.TryGetValue("success", out var successValue) &&
                        successValue.ToString() == "True" &&
                        responseObject.ContainsKey("names"))
                    {
                        // Unboxing to JsonElement? works because each value is a boxed
                        // JsonElement; EnumerateArray throws when names is not an array.
                        var namesElement = responseObject["names"] as System.Text.Json.JsonElement?;
                        
                        // The match is exact and case-sensitive, and a non-string entry makes
                        // GetString throw into the catch block.
                        if (namesElement != null && namesElement.Value.EnumerateArray().Any(n => n.GetString() == username))
                        {
                            // Проверяем наличие VPN-профиля и создаем его, если отсутствует
                            if (!VpnProfileExists())
                            {
                                // The profile is created before the login is saved, so if profile
                                // creation throws, user.dat is not written and the next start
                                // shows the form again.
                                await CreateVpnProfile();
                            }

                            // Writing the name is what lets the constructor skip the form on the
                            // next start.
                            File.WriteAllText(loginFilePath, username);
                            new HomeView(username)
                            {
                                Top = this.Top,
                                Left = this.Left,
                                WindowStartupLocation = WindowStartupLocation.Manual
                            }.Show();
                            // The finally block still runs after Close and sets the button on the
                            // closed window.
                            this.Close();
                            return;
                        }
                    }
                    
                    // Reached when success is missing or not True, names is absent or null, or the
                    // name is not in the list.
                    ShowCustomMessage(System.Windows.Application.Current.Resources["UserNotExists"] as string ?? "Пользователь не найден");
                }
            }
            catch (Exception ex)
            {
                // Covers network failures, malformed JSON and errors from the PowerShell steps
                // alike.
                ShowCustomMessage("Connection error: " + ex.Message);
            }
            finally
            {
                LoginButtonText.Text = System.Windows.Application.Current.Resources["Entering"] as string ?? "Войти";
                // The button returns enabled only when the policy box is ticked, matching its
                // state before the click.
                LoginButton.IsEnabled = PolicyCheckbox.IsChecked == true;
            }
        }

        private async Task CreateVpnProfile()
        {
            // Creates an L2TP profile with PAP authentication; -Force suppresses the confirmation
            // prompt, and the command runs through the elevated RunPowerShell.
            string command = $"Add-VpnConnection -Name \"{VpnName}\" -ServerAddress \"{VpnServer}\" -TunnelType L2tp -L2tpPsk \"YOUR_L2TP_PSK\" -AuthenticationMethod Pap -Force -RememberCredential";
            await RunPowerShell(command);
        }

        private bool VpnProfileExists()
        {
            // Runs synchronously, so the UI thread waits until PowerShell exits.
            using var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = $"-Command \"Get-VpnConnection -Name '{VpnName}'\"",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };
            process.Start();
            // Reading all output before WaitForExit avoids a stall when the redirected pipe fills
            // up.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // Only standard output is captured, so a "not found" error on stderr does not contain
            // the name and yields false.
            return output.Contains(VpnName);
        }

        private async Task RunPowerShell(string command)
        {
            using var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = $"-ExecutionPolicy Bypass -WindowStyle Hidden -Command \"{command}\"",
                    Verb = "runas",
                    UseShellExecute = true,
                    CreateNoWindow = true
                }
            };
            process.Start();
            await process.WaitForExitAsync();
        }

        // Метод для отображения пользовательского окна сообщения
        private void ShowCustomMessage(string message)
        {
            CustomMessageBox customMessage = new CustomMessageBox(message)
            {
                Owner = this
            };
            // Modal, so the click handler resumes only after the user dismisses the message.
            customMessage.ShowDialog();
        }

        private void PolicyCheckbox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only logs; the checkbox state itself is read in LoginButton_Click's finally block.
            Console.WriteLine("Согласие принято");
        }

        private void PolicyCheckbox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            Console.WriteLine("Согласие отменено");
        }
    }
}
