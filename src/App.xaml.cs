/*
 * Reads the saved culture code from application settings at startup and, when one is set, applies
 * it through LanguagesWindow.
 */
using System.Windows;

namespace TelraNor
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Применяем сохранённый язык до открытия первого окна
            string cultureCode = TelraNor.Properties.Settings.Default.AppCulture;
            // An empty or missing setting leaves the default resources in place.
            if (!string.IsNullOrEmpty(cultureCode))
                LanguagesWindow.ApplyLanguage(cultureCode);
        }
    }
}
