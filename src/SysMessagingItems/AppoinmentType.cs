/*
 * Kinds of appointment that AppointmentItem.AppoinmentType can hold.
 */
namespace TORTEZA.SysMessagingItems
{
    public enum AppoinmentType
    {
        Appoinment,
        Reminder,
        Anniversary,
        All_Day_Event,
        Meeting
    }
}
