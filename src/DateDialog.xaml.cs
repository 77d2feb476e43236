using System;
using System.Windows;

namespace OxyPlotDemo
{
    /// <summary>
    /// Asks whether the log has a start date, and which. Cancel or closing the window leaves
    /// DialogResult false.
    /// </summary>
    public partial class DateDialog : Window
    {
        public DateDialog()
        {
            InitializeComponent();
        }

        public bool DateSelected
        {
            get { return hasDate.IsChecked == true; }
        }

        public DateTime SelectedDate
        {
            get { return date.DateTimeSelected; }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
