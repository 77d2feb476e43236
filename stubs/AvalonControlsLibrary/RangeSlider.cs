// Stands in for the RangeSlider of AvalonControlsLibrary, which no package registry here serves:
// two Sliders over RangeStart..RangeStop, the upper one for the start of the selection and the
// lower one for its end.
using System;
using System.Windows;
using System.Windows.Controls;

namespace AC.AvalonControlsLibrary.Controls
{
    public delegate void RangeSelectionChangedEventHandler(object sender, RangeSelectionChangedEventArgs e);

    public class RangeSelectionChangedEventArgs : EventArgs
    {
        public RangeSelectionChangedEventArgs(long newRangeStart, long newRangeStop)
        {
            NewRangeStart = newRangeStart;
            NewRangeStop = newRangeStop;
        }

        public long NewRangeStart { get; private set; }
        public long NewRangeStop { get; private set; }
    }

    public class RangeSlider : ContentControl
    {
        public static readonly DependencyProperty RangeStartProperty = Register("RangeStart", 0L, OnScaleChanged);
        public static readonly DependencyProperty RangeStopProperty = Register("RangeStop", 100L, OnScaleChanged);
        public static readonly DependencyProperty RangeStartSelectedProperty = Register("RangeStartSelected", 0L, OnSelectionChanged);
        public static readonly DependencyProperty RangeStopSelectedProperty = Register("RangeStopSelected", 100L, OnSelectionChanged);

        private readonly Slider startSlider = new Slider();
        private readonly Slider stopSlider = new Slider();
        /// <summary>
        /// True while SetSelectedRange writes both ends, so that it raises one event, not two.
        /// </summary>
        private bool settingRange;
        /// <summary>
        /// True while the Sliders are written from the properties, so that they don't write back.
        /// </summary>
        private bool updatingSliders;

        public RangeSlider()
        {
            StackPanel panel = new StackPanel();
            foreach (Slider slider in new[] { startSlider, stopSlider })
            {
                slider.IsSnapToTickEnabled = true;
                slider.TickFrequency = 1;
                panel.Children.Add(slider);
            }
            // Dragging one end past the other takes the other end along.
            startSlider.ValueChanged += (sender, e) =>
            {
                if (!updatingSliders)
                {
                    long start = (long)Math.Round(e.NewValue);
                    SetSelectedRange(start, Math.Max(start, RangeStopSelected));
                }
            };
            stopSlider.ValueChanged += (sender, e) =>
            {
                if (!updatingSliders)
                {
                    long stop = (long)Math.Round(e.NewValue);
                    SetSelectedRange(Math.Min(RangeStartSelected, stop), stop);
                }
            };
            Content = panel;
            UpdateSliders();
        }

        public event RangeSelectionChangedEventHandler RangeSelectionChanged;

        public long RangeStart
        {
            get { return (long)GetValue(RangeStartProperty); }
            set { SetValue(RangeStartProperty, value); }
        }

        public long RangeStop
        {
            get { return (long)GetValue(RangeStopProperty); }
            set { SetValue(RangeStopProperty, value); }
        }

        public long RangeStartSelected
        {
            get { return (long)GetValue(RangeStartSelectedProperty); }
            set { SetValue(RangeStartSelectedProperty, value); }
        }

        public long RangeStopSelected
        {
            get { return (long)GetValue(RangeStopSelectedProperty); }
            set { SetValue(RangeStopSelectedProperty, value); }
        }

        /// <summary>
        /// Selects start..stop and raises RangeSelectionChanged once, if the selection changed.
        /// </summary>
        public void SetSelectedRange(long start, long stop)
        {
            if (start == RangeStartSelected && stop == RangeStopSelected)
            {
                return;
            }
            settingRange = true;
            RangeStartSelected = start;
            RangeStopSelected = stop;
            settingRange = false;
            SelectionChanged();
        }

        private static DependencyProperty Register(string name, long defaultValue, PropertyChangedCallback changed)
        {
            return DependencyProperty.Register(name, typeof(long), typeof(RangeSlider), new PropertyMetadata(defaultValue, changed));
        }

        private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RangeSlider)d).UpdateSliders();
        }

        private static void OnSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider rangeSlider = (RangeSlider)d;
            if (!rangeSlider.settingRange)
            {
                rangeSlider.SelectionChanged();
            }
        }

        private void SelectionChanged()
        {
            UpdateSliders();
            RangeSelectionChangedEventHandler handler = RangeSelectionChanged;
            if (handler != null)
            {
                handler(this, new RangeSelectionChangedEventArgs(RangeStartSelected, RangeStopSelected));
            }
        }

        private void UpdateSliders()
        {
            updatingSliders = true;
            startSlider.Minimum = stopSlider.Minimum = RangeStart;
            startSlider.Maximum = stopSlider.Maximum = RangeStop;
            startSlider.Value = RangeStartSelected;
            stopSlider.Value = RangeStopSelected;
            updatingSliders = false;
        }
    }
}
