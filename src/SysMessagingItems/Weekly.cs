/*
 * Weekly recurrence pattern that Recurrence.WeeklyRecurrence holds, with interval, weekday string,
 * occurrence count and end setting.
 */
namespace TORTEZA.SysMessagingItems
{
    public class Weekly
    {
        public int Interval { get; set; }

        public bool NoEndDate { get; set; }

        public int Occurrence { get; set; }

        public int RepeatforUnit { get; set; }

        public string WeekDays { get; set; }
    }
}
