/*
 * A dialog window built from its XAML; its OK button only closes it.
 */
using System.Windows;

namespace OxyPlotDemo
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
