/*
 * Dialog window code-behind: construction builds the XAML-defined layout, and the OK button's
 * click handler closes the window.
 */
using System.Windows;

namespace StarCruiser
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
