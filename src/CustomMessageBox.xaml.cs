/*
 * A small dialog window that shows the given message text and closes when its OK button is
 * clicked.
 */
using System.Windows;

namespace TelraNor
{
    public partial class CustomMessageBox : Window
    {
        public CustomMessageBox(string message)
        {
            InitializeComponent();
            MessageText.Text = message;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e) => Close();
    }
}
