/*
 * Popup window whose only behavior beyond loading its XAML is closing itself when its button is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElbeVex.View.Windows
{
    /// <summary>
    /// Interaction logic for FirstStartPopup.xaml
    /// </summary>
    public partial class FirstStartPopup : Window
    {
        public FirstStartPopup()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
