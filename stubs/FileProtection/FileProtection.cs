// Stand-in for the protection of the calendar field list, which this repository does not hold.
// The field list is a protected file: no decoder is written here and no plain-text list takes its
// place, so DecryptXMLFile gives nothing and the calendar table is built without property rows.
namespace TORTEZA.MailExaminerCommon
{
    public class FileProtection
    {
        public string DecryptXMLFile(string filePath)
        {
            return null;
        }
    }
}
