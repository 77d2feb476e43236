/*
 * Tests MainWindowModel against small CSV logs written to a per-test temporary file. Loading
 * should build one series per line voltage, the max and min figures and the fault runs, then zoom
 * to the whole log. The zoom tests trace how zoomTo, zoomFromDates and zoomFromDays map between
 * dates, offsets from the start date and the 0 to 100 scale, and they check the time axes through
 * a forced plot update. Other tests check that a reload refills the same fault list and that the
 * axis format follows whether a start date was given. They also check that each kind of bad file
 * throws before any loaded state changes.
 */
using System;
using System.IO;
using System.Linq;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlotDemo.ViewModels;
using Xunit;

namespace OxyPlotDemo.Tests
{
    public class MainWindowModelTests : IDisposable
    {
        private static readonly DateTime Start = new DateTime(2020, 3, 1, 8, 0, 0);

        // Ten minutes of samples: an under voltage of two samples, an over voltage right after it,
        // a gap, then a one-sample phase failure on the last sample.
        private const string Log =
            "seconds,V12,V23,V31,fault\n" +
            "0,400.2,399.8,401.0,0\n" +
            "60,351.7,398.9,400.4,1\n" +
            "120,352.3,399.1,400.0,1\n" +
            "180,452.0,399.5,400.1,2\n" +
            "240,400.1,400.3,399.6,0\n" +
            "600,400.0,0,399.9,3\n";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty temporary
        /// file, and Dispose deletes it again.
        /// </summary>
        private readonly string file = Path.GetTempFileName();

        public void Dispose()
        {
            // File.Delete doesn't throw for a missing file, so the bad-file case that deletes the
            // file first still disposes without error.
            File.Delete(file);
        }

        /// <summary>
        /// Sets the date format before loading, because LoadData doesn't set it.
        /// </summary>
        private MainWindowModel Load(string csv, DateTime start)
        {
            File.WriteAllText(file, csv);
            MainWindowModel model = new MainWindowModel();
            model.SetStringFormat(true);
            model.LoadData(start, file);
            return model;
        }

        private static DateTimeAxis TimeAxis(OxyPlot.PlotModel plot)
        {
            // Found by type rather than by position.
            return plot.Axes.OfType<DateTimeAxis>().Single();
        }

        // The range the time axis shows once the plot updates, as a view would.
        private static Tuple<double, double> Shown(OxyPlot.PlotModel plot)
        {
            ((OxyPlot.IPlotModel)plot).Update(true);
            // The actual range is only recomputed by the update, so it reflects the last Zoom
            // call.
            return Tuple.Create(TimeAxis(plot).ActualMinimum, TimeAxis(plot).ActualMaximum);
        }

        [Fact]
        public void LoadDataPlotsFiguresFaultsAndWholeLog()
        {
            MainWindowModel model = Load(Log, Start);

            LineSeries v23 = (LineSeries)model.PlotModel2.Series.Single();
            // Six samples give six points; point 3 is the 180-second sample, and its X is the axis
            // value of Start plus three minutes.
            Assert.Equal(6, v23.Points.Count);
            Assert.Equal(DateTimeAxis.ToDouble(Start.AddSeconds(180)), v23.Points[3].X);
            Assert.Equal(399.5, v23.Points[3].Y);
            // The order is v12 max and min, v23 max and min, v31 max and min; v23's minimum is the
            // 0 of the last sample.
            Assert.Equal(new[] { 452.0, 351.7, 400.3, 0, 401.0, 399.6 },
                new[] { model.v12max, model.v12min, model.v23max, model.v23min, model.v31max, model.v31min });

            // Codes 0,1,1,2,0,3 give three runs: the two code-1 samples merge into one zone, and
            // the code-2 sample right after them starts another.
            Assert.Equal(new[] { 1, 2, 3 }, model.interestZones.Select(z => z.type));
            Assert.Equal(new[] { "Under Voltage", "Over Voltage", "Phase Failure" }, model.interestZones.Select(z => z.Title));
            TodoItem under = model.interestZones[0];
            Assert.Equal(TimeSpan.FromSeconds(60), under.start_ts);
            Assert.Equal(TimeSpan.FromSeconds(120), under.end_ts);
            Assert.Equal(Start.AddSeconds(60), under.start_dt);
            Assert.Equal(Start.AddSeconds(120), under.end_dt);
            // A one-sample run starts and ends at the same offset.
            Assert.Equal(TimeSpan.FromSeconds(600), model.interestZones[2].start_ts);
            Assert.Equal(TimeSpan.FromSeconds(600), model.interestZones[2].end_ts);

            // LoadData ends with zoomTo(0, 100), so the view spans the first to the last sample, 0
            // to 600 seconds.
            Assert.Equal(Start, model.firstDate);
            Assert.Equal(Start.AddMinutes(10), model.enddate);
            Assert.Equal(TimeSpan.Zero, model.returnFirstSpan);
            Assert.Equal(TimeSpan.FromMinutes(10), model.returnEndSpan);
        }

        [Fact]
        public void ReloadRefillsTheSameFaultList()
        {
            MainWindowModel model = Load(Log, Start);
            var zones = model.interestZones;
            File.WriteAllText(file, "seconds,V12,V23,V31,fault\n30,1,2,3,4\n90,1,2,3,0\n");
            model.LoadData(Start, file);

            // LoadData clears and refills the list rather than replacing it, so a holder of the
            // old reference sees the new faults.
            Assert.Same(zones, model.interestZones);
            Assert.Equal("Voltage Unbalance", Assert.Single(zones).Title);
            // The view restarts at the new log's first sample, 30 seconds in.
            Assert.Equal(Start.AddSeconds(30), model.firstDate);
            // The series are cleared before adding, so a reload doesn't stack a second series.
            Assert.Single(model.PlotModel1.Series);
        }

        [Fact]
        public void ZoomToSliderScale()
        {
            MainWindowModel model = Load(Log, Start);
            // The log spans 600 seconds: 20% is 120 seconds and 50% is 300, so the view runs from
            // minute 2 to minute 5.
            model.zoomTo(20, 50);

            Assert.Equal(Start.AddMinutes(2), model.firstDate);
            Assert.Equal(Start.AddMinutes(5), model.enddate);
            Assert.Equal(TimeSpan.FromMinutes(2), model.returnFirstSpan);
            Assert.Equal(TimeSpan.FromMinutes(5), model.returnEndSpan);
            foreach (var plot in new[] { model.PlotModel1, model.PlotModel2, model.PlotModel3 })
            {
                Assert.Equal(Tuple.Create(DateTimeAxis.ToDouble(Start.AddMinutes(2)), DateTimeAxis.ToDouble(Start.AddMinutes(5))), Shown(plot));
            }
        }

        [Fact]
        public void ZoomFromDatesReturnsRoundedScaleWithinRange()
        {
            MainWindowModel model = Load(Log, Start);
            // -30 seconds is -5%, which clamps to 0; 333 seconds is 55.5%, which Math.Round takes
            // to the even 56. The view itself keeps the unclamped dates.
            long[] scale = model.zoomFromDates(Start.AddSeconds(-30), Start.AddSeconds(333));

            Assert.Equal(new long[] { 0, 56 }, scale);
            Assert.Equal(Start.AddSeconds(-30), model.firstDate);
            Assert.Equal(Start.AddSeconds(333), model.enddate);
            Assert.Equal(DateTimeAxis.ToDouble(Start.AddSeconds(333)), Shown(model.PlotModel3).Item2);

            // 60 to 660 seconds is 10% to 110%, and 110 clamps to 100.
            scale = model.zoomFromDates(Start.AddMinutes(1), Start.AddMinutes(11));
            Assert.Equal(new long[] { 10, 100 }, scale);
        }

        [Fact]
        public void ZoomFromDaysCountsFromTheStartDate()
        {
            // The log starts two minutes after the start date, so offsets and the scale differ.
            File.WriteAllText(file, "seconds,V12,V23,V31,fault\n120,1,1,1,0\n720,1,1,1,0\n");
            MainWindowModel model = new MainWindowModel();
            model.SetStringFormat(false);
            model.LoadData(Start, file);
            // The offsets count from Start, but the scale counts from the log's first sample at
            // minute 2 over its 10-minute span: minute 3 is 10% and minute 7 is 50%.
            long[] scale = model.zoomFromDays(TimeSpan.FromMinutes(3), TimeSpan.FromMinutes(7));

            Assert.Equal(new long[] { 10, 50 }, scale);
            Assert.Equal(Start.AddMinutes(3), model.firstDate);
            Assert.Equal(TimeSpan.FromMinutes(7), model.returnEndSpan);
            Assert.Equal(DateTimeAxis.ToDouble(Start.AddMinutes(3)), Shown(model.PlotModel1).Item1);
        }

        [Fact]
        public void StringFormatShowsTheCalendarDateOnlyWithAStartDate()
        {
            MainWindowModel model = new MainWindowModel();
            model.SetStringFormat(true);
            Assert.True(model.DateSet);
            Assert.Contains("yyyy", TimeAxis(model.PlotModel1).StringFormat);
            model.SetStringFormat(false);
            Assert.False(model.DateSet);
            // The other two models are checked after the switch, so all three axes change
            // together.
            Assert.DoesNotContain("y", TimeAxis(model.PlotModel2).StringFormat);
            Assert.DoesNotContain("d", TimeAxis(model.PlotModel3).StringFormat);
        }

        /// <summary>
        /// The cases are a line of four fields, a value that doesn't parse, a single sample, and a
        /// missing file.
        /// </summary>
        [Theory]
        [InlineData("seconds,V12,V23,V31,fault\n0,1,2,3,0\n60,1,2,3\n")]
        [InlineData("seconds,V12,V23,V31,fault\n0,1,2,3,0\n60,1,x,3,0\n")]
        [InlineData("seconds,V12,V23,V31,fault\n0,1,2,3,0\n")]
        [InlineData(null)]
        public void BadFileThrowsAndKeepsTheEarlierLoad(string csv)
        {
            MainWindowModel model = Load(Log, Start);
            if (csv == null)
            {
                File.Delete(file);
            }
            else
            {
                File.WriteAllText(file, csv);
            }

            // A different start date is passed, so a partial load would show in the checks that
            // follow.
            Assert.ThrowsAny<Exception>(() => model.LoadData(Start.AddDays(1), file));
            Assert.Equal(3, model.interestZones.Count);
            Assert.Equal(452.0, model.v12max);
            Assert.Equal(6, ((LineSeries)model.PlotModel1.Series.Single()).Points.Count);
            Assert.Equal(Start.AddMinutes(10), model.enddate);
            // Zooming to the whole log lands on the old start again, so startDate and the log's
            // span were kept too.
            model.zoomTo(0, 100);
            Assert.Equal(Start, model.firstDate);
        }
    }
}
