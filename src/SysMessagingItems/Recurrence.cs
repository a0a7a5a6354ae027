namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// Recurrence of an appointment: the pattern that is set, and the dates it repeats on.
    /// </summary>
    public class Recurrence
    {
        public Custom CustomRecurrence { get; set; }

        public Daily DailyRecurrence { get; set; }

        public Weekly WeeklyRecurrence { get; set; }

        public Monthly MonthlyRecurrence { get; set; }

        public Yearly YearlyRecurrence { get; set; }

        public MoveRecurrence MoveRecurrence { get; set; }

        public string RepeatDates { get; set; }
    }
}
