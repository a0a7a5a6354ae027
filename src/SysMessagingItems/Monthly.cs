/*
 * Monthly recurrence pattern that Recurrence.MonthlyRecurrence holds, with day of month, weekday
 * string, interval, subtype, occurrence count and end settings.
 */
namespace TORTEZA.SysMessagingItems
{
    public class Monthly
    {
        public int DayOfMonth { get; set; }

        public int Interval { get; set; }

        public bool NoEndDate { get; set; }

        public int Occurrence { get; set; }

        public int RecSubType { get; set; }

        public int RepeatforUnit { get; set; }

        public string Week_Day { get; set; }
    }
}
