using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElbeVex.Resources.GraphicElements
{
    public partial class Proxy : UserControl
    {
        public static readonly DependencyProperty FillWithProperty =
        DependencyProperty.Register("FillWith", typeof(Brush), typeof(Proxy), null);

        public Proxy()
        {
            InitializeComponent();
            // Bindings in the markup resolve against this control's own properties.
            DataContext = this;
            // With no property metadata registered, each instance starts black only because of
            // this call.
            SetValue(FillWithProperty, Brushes.Black);
        }

        public Brush FillWith
        {
            get { return (Brush)GetValue(FillWithProperty); }
            set { SetValue(FillWithProperty, value); }
        }
    }
}
