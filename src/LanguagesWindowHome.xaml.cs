/*
 * A second language picker with the same check-box logic, opened for a signed-in user. It keeps
 * the username it was given only so that Back can reopen HomeView for that user at this window's
 * position. At construction it ticks and applies the saved culture, falling back to the OS install
 * language. Ticking a box saves its Tag to application settings and reloads the application string
 * dictionary, so every window reading merged resources sees the change. Its ApplyLanguage is a
 * private instance copy of the language-switching steps.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelraNor
{
    public partial class LanguagesWindowHome : Window
    {
        /// <summary>
        /// Stored unchanged and never checked here; it is handed straight to HomeView on Back.
        /// </summary>
        private readonly string _username;
        public LanguagesWindowHome(string username)
        {
            // Must come first because SetCurrentLanguageCheck uses the check boxes defined in
            // XAML.
            InitializeComponent();
            _username = username;
            // При открытии окна загружаем текущее значение языка из настроек
            SetCurrentLanguageCheck();
        }

        // Обработчик для кнопки "Назад"
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // HomeView gets the same user, and the copied Top and Left with Manual startup keep it
            // at the current spot.
            HomeView home = new HomeView(_username)
            {
                Top = this.Top,
                Left = this.Left,
                WindowStartupLocation = WindowStartupLocation.Manual
            };

            home.Show();
            this.Close();
        }

        // Обработчики для заголовка и кнопок окна
        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();

        private void MinimizeButton_Click(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;

        // Обработчик нажатия клавиши Escape
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Escape closes without returning to HomeView, unlike Back.
            if (e.Key == Key.Escape)
            {
                Close();
            }
            base.OnPreviewKeyDown(e);
        }

        // Общий обработчик для чекбоксов
        private void LanguageCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox)
            {
                // Временно отключаем обработчик у всех чекбоксов
                EnglishCheckBox.Checked -= LanguageCheckBox_Checked;
                ChineseCheckBox.Checked -= LanguageCheckBox_Checked;
                RussianCheckBox.Checked -= LanguageCheckBox_Checked;
                ArabicCheckBox.Checked -= LanguageCheckBox_Checked;

                // With the handlers removed, these four assignments cannot trigger nested calls;
                // the result is one ticked box, the sender.
                EnglishCheckBox.IsChecked = (checkBox == EnglishCheckBox);
                ChineseCheckBox.IsChecked = (checkBox == ChineseCheckBox);
                RussianCheckBox.IsChecked = (checkBox == RussianCheckBox);
                ArabicCheckBox.IsChecked = (checkBox == ArabicCheckBox);

                // Возвращаем обработчик событий
                EnglishCheckBox.Checked += LanguageCheckBox_Checked;
                ChineseCheckBox.Checked += LanguageCheckBox_Checked;
                RussianCheckBox.Checked += LanguageCheckBox_Checked;
                ArabicCheckBox.Checked += LanguageCheckBox_Checked;

                // Сохраняем выбранный язык
                string selectedCulture = checkBox.Tag?.ToString();
                // A box without a Tag only changes the ticks; nothing is saved or applied.
                if (!string.IsNullOrEmpty(selectedCulture))
                {
                    Properties.Settings.Default.AppCulture = selectedCulture;
                    // Saving makes the new culture the default for the next language window and
                    // for SetCurrentLanguageCheck.
                    Properties.Settings.Default.Save();
                    ApplyLanguage(selectedCulture);
                }
            }
        }

        // Метод для применения выбранного языка
        private void ApplyLanguage(string cultureCode)
        {
            // Throws for a culture name .NET does not recognise, before the thread cultures or
            // resources change.
            var culture = new CultureInfo(cultureCode);

            // Обновление культуры потоков
            Thread.CurrentThread.CurrentCulture = culture;
            // Only the current thread is switched; the dictionary swap below is what updates text
            // bound to application resources.
            Thread.CurrentThread.CurrentUICulture = culture;

            // Обновление ресурсов
            Application.Current.Resources.MergedDictionaries.Clear();

            // Добавление словаря строк для выбранной культуры
            Application.Current.Resources.MergedDictionaries.Add(
                new ResourceDictionary
                {
                    Source = new Uri($"Resources/StringResources.{cultureCode}.xaml", UriKind.Relative)
                });
        }

        // Устанавливает текущий язык в чекбокс при запуске
        private void SetCurrentLanguageCheck()
        {
            // Shared with the other language window through the same settings property.
            string currentCulture = Properties.Settings.Default.AppCulture;

            if (string.IsNullOrEmpty(currentCulture))
            {
                // Used only when nothing has been saved; for example "fr" would tick no box but
                // would still be applied.
                currentCulture = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
            }

            // Exact string match, so only the plain codes "en", "zh", "ru" and "ar" tick a box.
            EnglishCheckBox.IsChecked = (currentCulture == "en");
            ChineseCheckBox.IsChecked = (currentCulture == "zh");
            RussianCheckBox.IsChecked = (currentCulture == "ru");
            ArabicCheckBox.IsChecked = (currentCulture == "ar");

            ApplyLanguage(currentCulture);  // Применение сохранённого языка
        }
    }
}
