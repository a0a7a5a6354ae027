using System.Collections;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// Base of every mailbox item that is exported.
    /// </summary>
    public class GenericMessageItem
    {
        public GenericMessageItem()
        {
            Attachments = new ArrayList();
        }

        public string Subject { get; set; }

        /// <summary>Attachment objects of the item.</summary>
        public ArrayList Attachments { get; set; }

        /// <summary>The item's full type name in lower case, for example "torteza.sysmessagingitems.mail".</summary>
        public string IPMClass
        {
            get { return GetType().FullName.ToLower(); }
        }
    }
}
