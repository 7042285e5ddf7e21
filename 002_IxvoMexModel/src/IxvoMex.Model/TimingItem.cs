/*
 * One opening period: display text, start and closing hour and minute as integers, and the days of
 * the week it applies to.
 */
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class TimingItem
    {
        public string DisplayText { get; set; }

        public int StartHour { get; set; }

        public int StartMinutes { get; set; }

        public int ClosingHour { get; set; }

        public int ClosingMinutes { get; set; }

        public List<string> DaysofWeek { get; set; }

    }
}
