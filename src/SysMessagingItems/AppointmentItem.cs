namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A calendar appointment.
    /// </summary>
    public class AppointmentItem : GenericMessageItem
    {
        /// <summary>Size of the item in bytes.</summary>
        public int Size { get; set; }

        public string RTFBody { get; set; }

        /// <summary>0 daily, 1 weekly, 2 monthly, 3 yearly, 4 custom.</summary>
        public int RecurrenceType { get; set; }

        public Recurrence RecurrenceObject { get; set; }

        public string RecurrenceString { get; set; }

        /// <summary>0 free, 1 tentative, 2 busy, 3 out of office.</summary>
        public int BusyStatus { get; set; }

        public AppoinmentType AppoinmentType { get; set; }

        /// <summary>0 low, 1 normal, 2 high.</summary>
        public int Importance { get; set; }
    }
}
