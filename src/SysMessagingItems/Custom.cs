/*
 * Custom recurrence pattern that Recurrence.CustomRecurrence holds, with repeat date strings.
 */
namespace TORTEZA.SysMessagingItems
{
    public class Custom
    {
        public int Duration { get; set; }

        public string RepeatStartDates { get; set; }

        public string RepeatEndDates { get; set; }
    }
}
