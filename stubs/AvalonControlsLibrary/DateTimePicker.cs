// Stands in for the DateTimePicker of AvalonControlsLibrary, which no package registry here serves:
// a TextBox that shows the selected date and time and takes a typed one on Enter or when it loses
// focus, keeping the old value when the text doesn't parse.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AC.AvalonControlsLibrary.Controls
{
    public delegate void DateTimeSelectedChangedRoutedEventHandler(object sender, DateTimeSelectedChangedRoutedEventArgs e);

    public class DateTimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public DateTimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent, DateTime oldDate, DateTime newDate)
            : base(routedEvent)
        {
            OldDate = oldDate;
            NewDate = newDate;
        }

        public DateTime OldDate { get; private set; }
        public DateTime NewDate { get; private set; }
    }

    public class DateTimePicker : ContentControl
    {
        private const string Format = "yyyy-MM-dd HH:mm:ss";

        public static readonly DependencyProperty DateTimeSelectedProperty = DependencyProperty.Register(
            "DateTimeSelected", typeof(DateTime), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDateTimeSelectedChanged));

        public static readonly RoutedEvent SelectedDateTimeChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedDateTimeChanged", RoutingStrategy.Bubble, typeof(DateTimeSelectedChangedRoutedEventHandler), typeof(DateTimePicker));

        private readonly TextBox textBox = new TextBox();

        public DateTimePicker()
        {
            textBox.MinWidth = 140;
            ShowValue();
            textBox.LostFocus += (sender, e) => TakeText();
            textBox.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    TakeText();
                }
            };
            Content = textBox;
        }

        public DateTime DateTimeSelected
        {
            get { return (DateTime)GetValue(DateTimeSelectedProperty); }
            set { SetValue(DateTimeSelectedProperty, value); }
        }

        public event DateTimeSelectedChangedRoutedEventHandler SelectedDateTimeChanged
        {
            add { AddHandler(SelectedDateTimeChangedEvent, value); }
            remove { RemoveHandler(SelectedDateTimeChangedEvent, value); }
        }

        private void TakeText()
        {
            DateTime typed;
            if (DateTime.TryParse(textBox.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out typed))
            {
                DateTimeSelected = typed;
            }
            ShowValue();
        }

        private void ShowValue()
        {
            textBox.Text = DateTimeSelected.ToString(Format, CultureInfo.CurrentCulture);
        }

        private static void OnDateTimeSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimePicker picker = (DateTimePicker)d;
            picker.ShowValue();
            picker.RaiseEvent(new DateTimeSelectedChangedRoutedEventArgs(SelectedDateTimeChangedEvent, (DateTime)e.OldValue, (DateTime)e.NewValue));
        }
    }
}
