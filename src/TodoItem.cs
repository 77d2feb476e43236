/*
 * Holds one interest zone shown in the window's list: either absolute start and end times or span
 * offsets, plus a numeric kind that Title turns into a label.
 */
using System;

namespace OxyPlotDemo
{
    public class TodoItem
    {
        /// <summary>
        /// Computed on each read from type, so changing type changes the label.
        /// </summary>
        public string Title
        {
            get
            {
                return this.CustomTitle();
            }
        }

        public DateTime start_dt { get; set; }
        public DateTime end_dt { get; set; }
        public TimeSpan start_ts { get; set; }
        public TimeSpan end_ts { get; set; }
        public int type { get; set; }

        /// <summary>
        /// Codes 1 to 4 have names; any other code, including 0, gives Unknown.
        /// </summary>
        public string CustomTitle()
        {
            switch(type) {
                case 1:
                    return "Under Voltage";
                case 2:
                    return "Over Voltage";
                case 3:
                    return "Phase Failure";
                case 4:
                    return "Voltage Unbalance";
                default:
                    return "Unknown";


            }

        }
    }
}
