/*
 * A slide-in policy window, plus a converter that scales a width by a progress ratio. On load the
 * content is pushed down by the window height and SlideInAnimation plays. The first close request
 * is cancelled while SlideOutAnimation runs, and the animation's completion then closes the window
 * for real.
 */
using System;
using System.ComponentModel;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace TelraNor
{
    public partial class PrivacyPolicyWindow : Window
    {
        private bool _isClosing = false;

        public PrivacyPolicyWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Устанавливаем начальную позицию за пределами экрана
            SlideTransform.Y = this.ActualHeight;

            // Запускаем анимацию выезда
            var slideIn = (Storyboard)Resources["SlideInAnimation"];
            slideIn.Begin(this);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The second pass, coming from the animation's Completed handler, lets the close
            // through. Without this flag each Close would restart the animation forever.
            if (_isClosing) return;

            e.Cancel = true;
            _isClosing = true;

            var slideOut = (Storyboard)Resources["SlideOutAnimation"];
            slideOut.Completed += (s, _) => this.Close();
            slideOut.Begin(this);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

    public class ProgressWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A wrong value count, a non-double value or a non-positive max yields 0, which also
            // avoids dividing by zero.
            if (values.Length != 3 || !(values[0] is double current) || !(values[1] is double max) || !(values[2] is double width) || max <= 0)
                return 0.0; // Если что-то не так с данными, возвращаем 0

            // Вычисляем процент заполнения
            double percent = current / max;
            // Example: current 30, max 120 and width 200 give 0.25 × 200 = 50.
            return width * percent; // Возвращаем ширину заполненной части прогресс-бара
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
