using System;
using System.Windows;

namespace ElbeVex.View.Controls
{
    /// <summary>
    /// A message that shows itself; OK raises okClicked and closes it.
    /// </summary>
    public partial class MessageBox : Window
    {
        public event EventHandler okClicked;

        public MessageBox(string title, string text)
        {
            InitializeComponent();
            Title = title;
            this.title.Text = title;
            this.text.Text = text;
            Show();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            okClicked?.Invoke(this, EventArgs.Empty);
            Close();
        }
    }

    /// <summary>
    /// A message that asks for a line of text.
    /// </summary>
    public class MessageTextBox : MessageBox
    {
        public MessageTextBox(string title, string text) : base(title, text)
        {
            input.Visibility = Visibility.Visible;
            input.Focus();
        }

        public string getInputText()
        {
            return input.Text;
        }
    }
}
