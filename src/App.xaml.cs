using System;
using System.Globalization;
using System.Threading;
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
            if (!string.IsNullOrEmpty(cultureCode))
            {
                var culture = new CultureInfo(cultureCode);
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;

                Resources.MergedDictionaries.Clear();
                Resources.MergedDictionaries.Add(
                    new ResourceDictionary
                    {
                        Source = new Uri($"Resources/StringResources.{cultureCode}.xaml", UriKind.Relative)
                    });
            }
        }
    }
}
