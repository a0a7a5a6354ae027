/*
 * Daily recurrence pattern that Recurrence.DailyRecurrence holds: interval, occurrence count and
 * end settings.
 */
namespace TORTEZA.SysMessagingItems
{
    public class Daily
    {
        public int Interval { get; set; }

        public bool NoEndDate { get; set; }

        public int Occurrence { get; set; }

        public int RepeatforUnit { get; set; }
    }
}
