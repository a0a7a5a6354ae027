/*
 * Yearly recurrence pattern that Recurrence.YearlyRecurrence holds; unlike Monthly, its weekday is
 * an integer rather than a string, beside month, week, interval and occurrence settings.
 */
namespace TORTEZA.SysMessagingItems
{
    public class Yearly
    {
        public int DayOfMonth { get; set; }

        public int Interval { get; set; }

        public int MonthOfYearEnum { get; set; }

        public bool NoEndDate { get; set; }

        public int Occurrence { get; set; }

        public int RecSubType { get; set; }

        public int RepeatforUnit { get; set; }

        public int WeekDaysEnum { get; set; }

        public int WeekEnum { get; set; }
    }
}
