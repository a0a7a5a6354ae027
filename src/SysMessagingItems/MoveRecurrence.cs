namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// Marks an appointment whose occurrence was moved.
    /// </summary>
    public class MoveRecurrence
    {
    }
}
