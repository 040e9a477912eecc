/*
 * Main window code-behind that routes menu clicks: save and load go to the embedded
 * mainUserControl1, exit closes this window, and about opens the about dialog.
 */
using System.Windows;

namespace StarCruiser
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void SaveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            mainUserControl1.verb_save();
        }

        private void LoadMenuItem_Click(object sender, RoutedEventArgs e)
        {
            mainUserControl1.verb_load();
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void AboutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this handler until the dialog closes, so the main window stays
            // unusable meanwhile.
            new AboutBox().ShowDialog();
        }
    }
}
