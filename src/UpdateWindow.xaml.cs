/*
 * Downloads an update installer from a given URL to a given path while showing progress, then
 * starts it silently with an elevation request and shuts the application down. Loading the window
 * starts the download. The cancel button signals the shared CancellationTokenSource, which the
 * network, stream and first delay calls observe. Cancellation therefore surfaces as
 * OperationCanceledException and closes the window, while other failures show an error box and
 * then close it.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace TelraNor
{
    public partial class UpdateWindow : Window
    {
        private readonly CancellationTokenSource _cts = new();
        private readonly string _downloadUrl;
        private readonly string _savePath;

        public UpdateWindow(string downloadUrl, string savePath)
        {
            InitializeComponent();
            _downloadUrl = downloadUrl;
            _savePath = savePath;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await DownloadFileAsync();
            }
            catch (OperationCanceledException)
            {
                StatusText.Text = "Загрузка отменена.";
                await Task.Delay(700);
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка загрузки: " + ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }
        }

        private async Task DownloadFileAsync()
        {
            try
            {
                StatusText.Text = "Устанавливаем соединение...";
                using var client = new HttpClient
                {
                    Timeout = TimeSpan.FromMinutes(10)
                };

                // ResponseHeadersRead returns as soon as the headers arrive, so the body is
                // streamed to disk rather than buffered in memory. An HttpClient timeout while
                // waiting here is raised as a cancellation and takes the cancelled path.
                using var response = await client.GetAsync(_downloadUrl, HttpCompletionOption.ResponseHeadersRead, _cts.Token);
                response.EnsureSuccessStatusCode();

                // -1 marks an unknown length, and in that case the bar and percentage are never
                // updated.
                long totalBytes = response.Content.Headers.ContentLength ?? -1;
                byte[] buffer = new byte[8192];
                long totalRead = 0;
                int read;

                StatusText.Text = "Загрузка обновления...";
                // FileMode.Create overwrites any existing file at the path. FileShare.None keeps
                // other processes from opening it until the stream is disposed, which happens
                // before the installer is started.
                await using (var fileStream = new FileStream(_savePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using var contentStream = await response.Content.ReadAsStreamAsync(_cts.Token);

                    while ((read = await contentStream.ReadAsync(buffer, 0, buffer.Length, _cts.Token)) > 0)
                    {
                        await fileStream.WriteAsync(buffer, 0, read, _cts.Token);
                        totalRead += read;

                        if (totalBytes > 0)
                        {
                            // Multiplying before dividing keeps integer precision: 3,000,000 of
                            // 12,000,000 bytes gives 300,000,000 / 12,000,000 = 25.
                            int progress = (int)(totalRead * 100 / totalBytes);
                            ProgressBar.Value = progress;
                            StatusText.Text = $"Загрузка... {progress}%";
                        }
                    }
                }

                StatusText.Text = "Готово. Установка...";
                await Task.Delay(1000, _cts.Token);

                var processInfo = new ProcessStartInfo
                {
                    FileName = _savePath,
                    Arguments = "/VERYSILENT /SUPPRESSMSGBOXES /NORESTART",
                    UseShellExecute = true,
                    Verb = "runas", // запрос прав администратора
                    WindowStyle = ProcessWindowStyle.Normal
                };

                // If the elevation prompt is declined, Process.Start throws, and the general catch
                // shows the error and closes the window.
                Process.Start(processInfo);
                // This delay takes no token, so cancelling after the installer has started no
                // longer stops the shutdown.
                await Task.Delay(1000);
                Application.Current.Shutdown();
            }
            catch (OperationCanceledException)
            {
                StatusText.Text = "Загрузка отменена.";
                await Task.Delay(500);
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка загрузки: " + ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelButton.IsEnabled = false; // Чтобы не нажать дважды
            StatusText.Text = "Прерывание...";
            // This only signals the token; the window is closed later from the catch in
            // DownloadFileAsync.
            _cts.Cancel();
        }
    }
}
