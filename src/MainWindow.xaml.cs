/*
 * Runs the main window: it loads a CSV file through the view model, then keeps three inputs in
 * step with the plot zoom. These are a range slider, either a pair of date pickers or a set of
 * day/hour/minute boxes, and a list of interest zones. A file opened with a start date uses the
 * pickers; one opened without uses the boxes. Each input's handler turns its values into a zoom
 * and pushes slider positions back, while the slider's handler zooms and writes the result back
 * into the inputs. The currentlyMoving and changeFromInput flags stop these two directions from
 * feeding each other.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using OxyPlotDemo.ViewModels;
using AC.AvalonControlsLibrary.Controls;
namespace OxyPlotDemo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private MainWindowModel viewModel;
        /// <summary>
        /// While true, the picker and span-box handlers ignore changes, so values written by code
        /// are not taken as user input and do not start another zoom.
        /// </summary>
        private bool currentlyMoving;
        /// <summary>
        /// Mode of the loaded file: true means the date pickers are in use, false the
        /// day/hour/minute boxes; it is set only after a successful load.
        /// </summary>
        private bool dateSelected;
        /// <summary>
        /// While true, the slider handler returns at once, so moving the slider from an input
        /// handler does not zoom again and write back into the inputs being edited.
        /// </summary>
        private bool changeFromInput;
        public MainWindow()
        {
            // The view model is created and set as DataContext before InitializeComponent, so
            // bindings in the markup find it while the window builds.
            viewModel = new MainWindowModel();
            this.DataContext = viewModel;
            InitializeComponent();
            // The slider spans 0 to 100 and stays disabled until a file loads; every input handler
            // also checks rselement.IsEnabled, so nothing zooms before then.
            rselement.RangeStartSelected = 0;
            rselement.RangeStopSelected = 100;
            rselement.IsEnabled = false;
            initdt.IsEnabled = false;
            enddt.IsEnabled = false;
            // Setting the pickers to now raises their change events; the flag makes those handlers
            // return without acting.
            currentlyMoving = true;
            initdt.DateTimeSelected = DateTime.Now;
            enddt.DateTimeSelected = DateTime.Now;
            currentlyMoving = false;
            // The list reads the view model's zone collection directly; Open_Click refreshes it
            // after each load.
            lbTodoList.ItemsSource = viewModel.interestZones;
        }
        /// <summary>
        /// Called after each successful load: resets the slider to the full 0 to 100 range and
        /// zooms the view model to match, so a new file starts fully zoomed out.
        /// </summary>
        public void enable_selector()
        {
            rselement.IsEnabled = true;
            rselement.RangeStartSelected = 0;
            rselement.RangeStopSelected = 100;
            viewModel.zoomTo(0, 100);
        }
        /// <summary>
        /// Zooms to the slider's range and mirrors the result into whichever inputs the current
        /// mode shows; it returns early when changeFromInput marks the change as coming from an
        /// input handler.
        /// </summary>
        private void RangeSlider_RangeSelectionChanged(object sender, RangeSelectionChangedEventArgs e)
        {
            if (changeFromInput)
            {
                return;
            }
            Int64 initial = e.NewRangeStart;
            Int64 end = e.NewRangeStop;
            // A zero-width selection is widened by one step, e.g. 40 to 40 becomes 40 to 41, so
            // zoomTo never gets an empty range.
            if (initial == end)
            {
                end = end + 1;
            }
            if (rselement.IsEnabled)
            {
                viewModel.zoomTo(initial, end);
                // The written values are read from the view model after zoomTo, and the writes are
                // wrapped in currentlyMoving so the input handlers do not turn them into a second
                // zoom.
                if (dateSelected == true)
                {
                    currentlyMoving = true;
                    initdt.DateTimeSelected = viewModel.firstDate;
                    enddt.DateTimeSelected = viewModel.enddate;
                    currentlyMoving = false;
                }
                else
                {
                    currentlyMoving = true;
                    initts.Text = viewModel.returnFirstSpan.Days.ToString();
                    // D2 pads hours and minutes to two digits, e.g. 5 becomes 05.
                    inittsh.Text = viewModel.returnFirstSpan.Hours.ToString("D2");
                    inittsm.Text = viewModel.returnFirstSpan.Minutes.ToString("D2");
                    endts.Text = viewModel.returnEndSpan.Days.ToString();
                    endtsh.Text = viewModel.returnEndSpan.Hours.ToString("D2");
                    endtsm.Text = viewModel.returnEndSpan.Minutes.ToString("D2");
                    currentlyMoving = false;
                }
            }
        }
        /// <summary>
        /// Asks for a CSV file, then whether it has a start date, and loads it in the matching
        /// mode. Cancelling either dialog leaves the current file and mode in place.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.InitialDirectory = "c:\\";
            dlg.RestoreDirectory = false;
            dlg.DefaultExt = ".csv";
            dlg.Filter = "CSV files (*.csv)|*.csv";

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                // Open document
                string filename = dlg.FileName;
                DateDialog dateDialog = new DateDialog();
                dateDialog.Owner = this;
                dateDialog.ShowDialog();
                // Cancelling the date dialog stops here, before any load.
                if (dateDialog.DialogResult == false)
                {
                    return;
                }
                if (dateDialog.DateSelected == true)
                {
                    // This stays set through the load and the picker updates below, so none of
                    // those changes fire a zoom. If the load fails, it is cleared before the
                    // early return.
                    currentlyMoving = true;
                    try
                    {
                        viewModel.LoadData(dateDialog.SelectedDate, filename);
                    }
                    catch (Exception)
                    {
                        string message = "Error: Open file failed";
                        string caption = "Error";
                        MessageBoxButton button = MessageBoxButton.OK;
                        MessageBoxImage icon = MessageBoxImage.Error;
                        MessageBox.Show(message, caption, button, icon);
                        currentlyMoving = false;
                        return;
                    }
                    Console.WriteLine(filename);
                    // Date mode: the pickers and their labels are shown and enabled, and the span
                    // boxes and their labels are hidden.
                    initdtlabel.Visibility = System.Windows.Visibility.Visible;
                    inittslabel.Visibility = System.Windows.Visibility.Hidden;
                    inittshlabel.Visibility = System.Windows.Visibility.Hidden;
                    inittsmlabel.Visibility = System.Windows.Visibility.Hidden;
                    initdt.Visibility = System.Windows.Visibility.Visible;
                    initts.Visibility = System.Windows.Visibility.Hidden;
                    inittsh.Visibility = System.Windows.Visibility.Hidden;
                    inittsm.Visibility = System.Windows.Visibility.Hidden;
                    initdt.IsEnabled = true;

                    enddtlabel.Visibility = System.Windows.Visibility.Visible;
                    endtslabel.Visibility = System.Windows.Visibility.Hidden;
                    endtshlabel.Visibility = System.Windows.Visibility.Hidden;
                    endtsmlabel.Visibility = System.Windows.Visibility.Hidden;
                    enddt.Visibility = System.Windows.Visibility.Visible;
                    endts.Visibility = System.Windows.Visibility.Hidden;
                    endtsh.Visibility = System.Windows.Visibility.Hidden;
                    endtsm.Visibility = System.Windows.Visibility.Hidden;
                    enddt.IsEnabled = true;


                    // The pickers take the loaded data's first and last dates while the flag is
                    // still set, so these writes do not zoom.
                    initdt.DateTimeSelected = viewModel.firstDate;
                    enddt.DateTimeSelected = viewModel.enddate;
                    currentlyMoving = false;

                    
                }
                else
                {
                    try
                    {
                        // Without a chosen date, the data is loaded against this fixed date and
                        // the window works in span mode.
                        viewModel.LoadData(new DateTime(2014, 1, 1), filename);
                    }
                    catch (Exception)
                    {
                        string message = "Could not open the file. Close any programs that are currently using this file. If file not being used, it may be corrupted.";
                        string caption = "Error";
                        MessageBoxButton button = MessageBoxButton.OK;
                        MessageBoxImage icon = MessageBoxImage.Error;
                        MessageBox.Show(message, caption, button, icon);
                        // No flag needs clearing here, since this branch never sets
                        // currentlyMoving.
                        return;
                    }
                    // Span mode: the pickers are hidden and disabled, and the day/hour/minute
                    // boxes and their labels are shown.
                    initdtlabel.Visibility = System.Windows.Visibility.Hidden;
                    inittslabel.Visibility = System.Windows.Visibility.Visible;
                    inittshlabel.Visibility = System.Windows.Visibility.Visible;
                    inittsmlabel.Visibility = System.Windows.Visibility.Visible;
                    initdt.Visibility = System.Windows.Visibility.Hidden;
                    initts.Visibility = System.Windows.Visibility.Visible;
                    inittsh.Visibility = System.Windows.Visibility.Visible;
                    inittsm.Visibility = System.Windows.Visibility.Visible;
                    initdt.IsEnabled = false;

                    enddtlabel.Visibility = System.Windows.Visibility.Hidden;
                    endtslabel.Visibility = System.Windows.Visibility.Visible;
                    endtshlabel.Visibility = System.Windows.Visibility.Visible;
                    endtsmlabel.Visibility = System.Windows.Visibility.Visible;
                    enddt.Visibility = System.Windows.Visibility.Hidden;
                    endts.Visibility = System.Windows.Visibility.Visible;
                    endtsh.Visibility = System.Windows.Visibility.Visible;
                    endtsm.Visibility = System.Windows.Visibility.Visible;
                    enddt.IsEnabled = false;
                }
                // This runs only after a successful load, since both failure branches return
                // first, so a failed load keeps the shown file's format and mode. The mode is set
                // before enable_selector, whose slider reset fills the inputs of that mode.
                viewModel.SetStringFormat(dateDialog.DateSelected);
                dateSelected = dateDialog.DateSelected;
                enable_selector();
                current_file_label.Text = "Current file: " + filename;
                // Each label shows the max and min the view model holds after the load, one label
                // each for v12, v23 and v31.
                maxmin1.Text = "Max="+viewModel.v12max.ToString()  + ", Min=" + viewModel.v12min.ToString();
                maxmin2.Text = "Max=" + viewModel.v23max.ToString() + ", Min=" + viewModel.v23min.ToString();
                maxmin3.Text = "Max=" + viewModel.v31max.ToString() + ", Min=" + viewModel.v31min.ToString();



                // Refresh makes the list show the zone collection as it stands after the load.
                lbTodoList.Items.Refresh();
            }
        }
        /// <summary>
        /// Zooms to the picked dates when the start is strictly before the end, then moves the
        /// slider to the positions zoomFromDates returns; otherwise the start picker goes back to
        /// its previous date. Ignored while code is setting the pickers or before a file loads.
        /// </summary>
        private void initdt_SelectedDateTimeChanged(object sender, DateTimeSelectedChangedRoutedEventArgs e)
        {
            if (!currentlyMoving && rselement.IsEnabled)
            {
                int dateComp = DateTime.Compare(initdt.DateTimeSelected, enddt.DateTimeSelected);
                if (dateComp < 0)
                {
                    long[] vals = viewModel.zoomFromDates(initdt.DateTimeSelected, enddt.DateTimeSelected);
                    changeFromInput = true;
                    // changeFromInput keeps the slider handler from zooming again and rewriting
                    // the pickers while the user is editing them.
                    rselement.SetSelectedRange(vals[0], vals[1]);
                    changeFromInput = false;
                }
                else
                {
                    // Reverting raises this handler again, now with the old start date.
                    initdt.DateTimeSelected = e.OldDate;
                }
            }
        }
        /// <summary>
        /// Follows the same rule as the start picker, but here an invalid end date is the one
        /// reverted.
        /// </summary>
        private void enddt_SelectedDateTimeChanged(object sender, DateTimeSelectedChangedRoutedEventArgs e)
        {
            if (!currentlyMoving && rselement.IsEnabled)
            {
                int dateComp = DateTime.Compare(initdt.DateTimeSelected, enddt.DateTimeSelected);
                if (dateComp < 0)
                {
                    long[] vals = viewModel.zoomFromDates(initdt.DateTimeSelected, enddt.DateTimeSelected);
                    changeFromInput = true;
                    rselement.SetSelectedRange(vals[0], vals[1]);
                    changeFromInput = false;
                }
                else
                {
                    enddt.DateTimeSelected = e.OldDate;
                }
            }
        }
        private void About_Click(object sender, RoutedEventArgs e)
        {
            About aboutDialog = new About();
            aboutDialog.Owner = this;
            aboutDialog.ShowDialog();
        }

        /// <summary>
        /// Any end-box change runs the same check as the start boxes, since the zoom needs all six
        /// values.
        /// </summary>
        private void endts_TextChanged(object sender, TextChangedEventArgs e)
        {
            initts_TextChanged(sender, e);
        }

        /// <summary>
        /// Reads all six day/hour/minute boxes, checks that hours are 0 to 23 and minutes 0 to 59,
        /// and zooms with zoomFromDays when start is before end. Days get no range check; any
        /// invalid field just leaves the zoom unchanged.
        /// </summary>
        private void initts_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!currentlyMoving && rselement.IsEnabled)
            {
                TimeSpan timeIn;
                TimeSpan timeEnd;
                int initdays, inithours, initmins, enddays, endhours, endmins;
                bool success = Int32.TryParse(endts.Text, out enddays);
                success &= Int32.TryParse(endtsh.Text, out endhours);
                success &= Int32.TryParse(endtsm.Text, out endmins);
                success &= Int32.TryParse(inittsm.Text, out initmins);
                success &= Int32.TryParse(inittsh.Text, out inithours);
                success &= Int32.TryParse(initts.Text, out initdays);
                // success is AND-combined, so any of the six fields that fails to parse stops the
                // zoom.
                if (!success)
                {
                    return;
                }
                if (endhours >= 24 || endhours < 0 || endmins >= 60 || endmins < 0)
                {
                    return;
                }
                if (inithours >= 24 || inithours < 0 || initmins >= 60 || initmins < 0)
                {
                    return;
                }

                // The zoom happens only when start is strictly before end, e.g. day 0 10:00 to
                // day 1 02:00.
                timeIn = new TimeSpan(initdays, inithours, initmins, 0);
                timeEnd = new TimeSpan(enddays, endhours, endmins, 0);
                if (timeIn < timeEnd)
                {
                    // The returned slider positions are set under changeFromInput, so the slider
                    // handler does not write back into the boxes while they are being edited.
                    long[] vals = viewModel.zoomFromDays(timeIn, timeEnd);
                    changeFromInput = true;
                    rselement.SetSelectedRange(vals[0], vals[1]);
                    changeFromInput = false;
                }
            }
        }

        /// <summary>
        /// Zooms to the selected zone with padding on each side, using the pickers in date mode and
        /// the span boxes otherwise. A cleared selection does nothing.
        /// </summary>
        private void lbTodoList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (viewModel.DateSet == true)
            {
                if (lbTodoList.SelectedItem != null)
                {
                    TodoItem selected = lbTodoList.SelectedItem as TodoItem;
                    TimeSpan diff = selected.end_dt.Subtract(selected.start_dt);
                    // The padding is a tenth of the zone's whole minutes, at least 2. A 60-minute
                    // zone gives 6, so the end moves 3 minutes later and the start 6 earlier; a
                    // 15-minute zone gives 1, which is raised to 2.
                    int mins_to_add = (int)diff.TotalMinutes / 10;
                    if (mins_to_add < 2)
                    {
                        mins_to_add = 2;
                    }
                    // The end is set with the flag on, so it does not zoom by itself; the start is
                    // set afterwards with the flag off, and its handler zooms once both pickers
                    // hold the new values.
                    currentlyMoving = true;
                    enddt.DateTimeSelected = selected.end_dt.AddMinutes(mins_to_add / 2);
                    currentlyMoving = false;
                    initdt.DateTimeSelected = selected.start_dt.AddMinutes(-mins_to_add);
                } 
            }
            else
            {
                if (lbTodoList.SelectedItem != null)
                {
                    TodoItem fault = lbTodoList.SelectedItem as TodoItem;
                    // The padding is worked out on a copy, so the fault keeps its own times.
                    TodoItem selected = new TodoItem { start_ts = fault.start_ts, end_ts = fault.end_ts };
                    // A zone inside one whole minute would have no width, so it is widened by one
                    // minute each way; e.g. start and end both at minute 90 become 89 and 91.
                    if ((int)selected.end_ts.TotalMinutes == (int)selected.start_ts.TotalMinutes)
                    {
                        selected.end_ts = selected.end_ts.Add(new TimeSpan(0, 1, 0));
                        selected.start_ts = selected.start_ts.Subtract(new TimeSpan(0, 1, 0));
                    } 
                    else
                    {
                        TimeSpan diff = selected.end_ts.Subtract(selected.start_ts);
                        int mins_to_add = (int)diff.TotalMinutes / 10;
                        if (mins_to_add < 2)
                        {
                            mins_to_add = 2;
                        }
                        selected.end_ts = selected.end_ts.Add(new TimeSpan(0, mins_to_add / 2, 0));
                        selected.start_ts = selected.start_ts.Subtract(new TimeSpan(0, mins_to_add, 0));
                    }
                    // Padding can push the start below zero, e.g. a zone starting at minute 3 with
                    // 6 minutes of padding; the start is clamped to zero.
                    if (selected.start_ts.TotalMinutes < 0 )
                    {
                        selected.start_ts = new TimeSpan(0, 0, 0);
                    }
                    // Five boxes are written with the flag on and the last minute box with it off,
                    // so only that final write can start a zoom, and by then the other five boxes
                    // already hold the new values.
                    currentlyMoving = true;
                    endts.Text = selected.end_ts.Days.ToString();
                    endtsh.Text = selected.end_ts.Hours.ToString();
                    endtsm.Text = selected.end_ts.Minutes.ToString();
                    initts.Text = selected.start_ts.Days.ToString();
                    inittsh.Text = selected.start_ts.Hours.ToString();
                    currentlyMoving = false;
                    inittsm.Text = selected.start_ts.Minutes.ToString();
                }
            }
        }
    }
}
