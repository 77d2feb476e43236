using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace OxyPlotDemo.ViewModels
{
    /// <summary>
    /// Loads a voltage log (CSV: seconds,V12,V23,V31,fault after a header line), plots each line
    /// voltage, keeps its max and min and the list of faults, and zooms the three time axes.
    /// </summary>
    public class MainWindowModel
    {
        /// <summary>
        /// The date MainWindow passed to LoadData; every offset is counted from it.
        /// </summary>
        private DateTime startDate;
        /// <summary>
        /// The times of the log's first and last samples.
        /// </summary>
        private DateTime logStart, logEnd;

        public MainWindowModel()
        {
            PlotModel1 = CreatePlotModel("V12");
            PlotModel2 = CreatePlotModel("V23");
            PlotModel3 = CreatePlotModel("V31");
            interestZones = new List<TodoItem>();
        }

        public PlotModel PlotModel1 { get; private set; }
        public PlotModel PlotModel2 { get; private set; }
        public PlotModel PlotModel3 { get; private set; }
        public List<TodoItem> interestZones { get; private set; }
        public bool DateSet { get; private set; }
        public double v12max { get; private set; }
        public double v12min { get; private set; }
        public double v23max { get; private set; }
        public double v23min { get; private set; }
        public double v31max { get; private set; }
        public double v31min { get; private set; }
        /// <summary>
        /// The current view's start and end, as dates and as offsets from the start date.
        /// </summary>
        public DateTime firstDate { get; private set; }
        public DateTime enddate { get; private set; }
        public TimeSpan returnFirstSpan { get; private set; }
        public TimeSpan returnEndSpan { get; private set; }

        /// <summary>
        /// With no start date the base date is made up, so the time axes show no calendar date.
        /// </summary>
        public void SetStringFormat(bool dateSet)
        {
            DateSet = dateSet;
            foreach (PlotModel model in PlotModels())
            {
                TimeAxis(model).StringFormat = dateSet ? "yyyy-MM-dd HH:mm" : "HH:mm";
            }
        }

        /// <summary>
        /// Reads the whole file first, so that a file that can't be read or parsed throws and
        /// leaves the loaded data as it was.
        /// </summary>
        public void LoadData(DateTime start, string filename)
        {
            List<double[]> samples = new List<double[]>();
            string[] lines = File.ReadAllLines(filename);
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0)
                {
                    continue;
                }
                string[] fields = lines[i].Split(',');
                if (fields.Length != 5)
                {
                    throw new FormatException("Line " + (i + 1) + " doesn't hold five values.");
                }
                double[] sample = new double[5];
                for (int j = 0; j < 5; j++)
                {
                    sample[j] = double.Parse(fields[j], NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                samples.Add(sample);
            }
            if (samples.Count < 2)
            {
                throw new InvalidDataException("The log holds fewer than two samples.");
            }

            startDate = start;
            logStart = start.AddSeconds(samples[0][0]);
            logEnd = start.AddSeconds(samples[samples.Count - 1][0]);
            PlotModel[] models = PlotModels();
            double[] max = new double[3];
            double[] min = new double[3];
            for (int line = 0; line < 3; line++)
            {
                LineSeries series = new LineSeries();
                max[line] = double.MinValue;
                min[line] = double.MaxValue;
                foreach (double[] sample in samples)
                {
                    series.Points.Add(DateTimeAxis.CreateDataPoint(start.AddSeconds(sample[0]), sample[line + 1]));
                    max[line] = Math.Max(max[line], sample[line + 1]);
                    min[line] = Math.Min(min[line], sample[line + 1]);
                }
                models[line].Series.Clear();
                models[line].Series.Add(series);
            }
            v12max = max[0];
            v12min = min[0];
            v23max = max[1];
            v23min = min[1];
            v31max = max[2];
            v31min = min[2];

            // One fault a run of consecutive samples with the same nonzero code.
            interestZones.Clear();
            TodoItem zone = null;
            foreach (double[] sample in samples)
            {
                int code = (int)sample[4];
                TimeSpan offset = TimeSpan.FromSeconds(sample[0]);
                if (zone != null && zone.type == code)
                {
                    zone.end_ts = offset;
                    zone.end_dt = start + offset;
                }
                else if (code != 0)
                {
                    zone = new TodoItem { type = code, start_ts = offset, end_ts = offset, start_dt = start + offset, end_dt = start + offset };
                    interestZones.Add(zone);
                }
                else
                {
                    zone = null;
                }
            }
            zoomTo(0, 100);
        }

        /// <summary>
        /// Zooms to start..end on the 0 to 100 scale of the log's span.
        /// </summary>
        public void zoomTo(long start, long end)
        {
            TimeSpan span = logEnd - logStart;
            Zoom(logStart + TimeSpan.FromTicks(span.Ticks * start / 100), logStart + TimeSpan.FromTicks(span.Ticks * end / 100));
        }

        /// <summary>
        /// Zooms to offsets from the start date; returns them on the 0 to 100 scale.
        /// </summary>
        public long[] zoomFromDays(TimeSpan start, TimeSpan end)
        {
            return zoomFromDates(startDate + start, startDate + end);
        }

        /// <summary>
        /// Zooms to start..end; returns them on the 0 to 100 scale, kept within 0 to 100.
        /// </summary>
        public long[] zoomFromDates(DateTime start, DateTime end)
        {
            Zoom(start, end);
            return new long[] { ToScale(start), ToScale(end) };
        }

        private long ToScale(DateTime date)
        {
            double percent = 100.0 * (date - logStart).Ticks / (logEnd - logStart).Ticks;
            return (long)Math.Max(0, Math.Min(100, Math.Round(percent)));
        }

        private void Zoom(DateTime start, DateTime end)
        {
            firstDate = start;
            enddate = end;
            returnFirstSpan = start - startDate;
            returnEndSpan = end - startDate;
            foreach (PlotModel model in PlotModels())
            {
                TimeAxis(model).Zoom(DateTimeAxis.ToDouble(start), DateTimeAxis.ToDouble(end));
                model.InvalidatePlot(true);
            }
        }

        private PlotModel[] PlotModels()
        {
            return new[] { PlotModel1, PlotModel2, PlotModel3 };
        }

        private static DateTimeAxis TimeAxis(PlotModel model)
        {
            return (DateTimeAxis)model.Axes[0];
        }

        private static PlotModel CreatePlotModel(string title)
        {
            PlotModel model = new PlotModel { Title = title };
            model.Axes.Add(new DateTimeAxis { Position = AxisPosition.Bottom });
            model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = "V" });
            return model;
        }
    }
}
