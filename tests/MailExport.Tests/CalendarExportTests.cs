/*
 * Runs CalendarToMsgConverter.SaveCalendar inside the folder Dir, building an appointment with two
 * attachments through Params and reading each written .msg back with MsgReader. Successful saves
 * are checked for heading, field rows, attachment names and bytes, a numbered name when the name
 * is taken, and a moved file when the path is too long. Refused saves must leave no .msg under
 * Dir, and in some cases must leave Dir empty.
 */
using CalendarExport;
using MsgReader.Outlook;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using Xunit;

namespace MailExport.Tests
{
    public class CalendarExportTests : TempFolderTest
    {
        private CreateParams Params(string strDestination, string strSubject)
        {
            AppointmentItem objAppointment = new AppointmentItem { Subject = strSubject };
            objAppointment.Attachments.Add(new Attachment { FileName = "agenda.txt", AsArray = Encoding.ASCII.GetBytes("agenda") });
            // These bytes include a zero, and the later check on Data expects them to come back
            // unchanged.
            objAppointment.Attachments.Add(new Attachment { FileName = "plan.bin", AsArray = new byte[] { 1, 0, 2 } });
            return new CreateParams
            {
                objGenericMsgItem = objAppointment,
                DestinationFolderPath = strDestination,
                DestinationFileNameWithoutExtension = strSubject,
                TempStorageFolderPath = Path.Combine(Dir, "temp"),
                ShortFolderPath = Path.Combine(Dir, "short"),
            };
        }

        [Fact]
        public void SaveCalendar_WritesMsgWithHeadingAndAttachments_AndNumbersATakenName()
        {
            string strOut = Path.Combine(Dir, "out");
            CalendarToMsgConverter objConverter = new CalendarToMsgConverter();

            Assert.True(objConverter.SaveCalendar(Params(strOut, "Team Meeting"), out string strPath, true));
            Assert.Equal(strOut + "\\Team Meeting.msg", strPath);
            using (Storage.Message objMsg = new Storage.Message(strPath))
            {
                Assert.Contains("<h1 align=center>Team Meeting</h1>", objMsg.BodyHtml);
                Assert.Equal(new[] { "agenda.txt", "plan.bin" }, objMsg.Attachments.Cast<Storage.Attachment>().Select(a => a.FileName));
                Assert.Equal(new byte[] { 1, 0, 2 }, ((Storage.Attachment)objMsg.Attachments[1]).Data);
            }

            Assert.True(objConverter.SaveCalendar(Params(strOut, "Team Meeting"), out strPath, true));
            // A second save under the same name is expected to get (1) before the extension rather
            // than overwrite the first file.
            Assert.Equal(strOut + "\\Team Meeting(1).msg", strPath);
            // Directory.GetFiles throws for a folder that does not exist, so this expects the temp
            // EML folder under Dir/temp to exist but to be emptied after the save.
            Assert.Empty(Directory.GetFiles(Path.Combine(Dir, "temp", AppSettings.TempEmlFolderName)));
        }

        [Fact]
        public void SaveCalendar_WritesARowForEachSelectedField_WithTheItemsTextEncoded()
        {
            CalendarToMsgConverter objConverter = new CalendarToMsgConverter();
            // The field list is a protected file that no test can read: it is put in as it would be loaded.
            Dictionary<string, CalendarItemInfo> fields = new Dictionary<string, CalendarItemInfo>();
            foreach (string strName in new[] { "Subject", "RecurrenceType" })
                fields.Add(strName, new CalendarItemInfo { PropertyName = strName, DisplayName = "Shown " + strName, IsSelected = true });
            // The private field _objFieldProps is filled through reflection with a dictionary
            // keyed by property name; if that field is renamed, GetField gives null and SetValue
            // throws.
            typeof(CalendarToMsgConverter).GetField("_objFieldProps", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objConverter, fields);
            CreateParams objParams = Params(Path.Combine(Dir, "out"), "Budget");
            ((AppointmentItem)objParams.objGenericMsgItem).Subject = "Budget <draft> & notes";
            ((AppointmentItem)objParams.objGenericMsgItem).RecurrenceType = 1;

            Assert.True(objConverter.SaveCalendar(objParams, out string strPath, true));
            using (Storage.Message objMsg = new Storage.Message(strPath))
            {
                Assert.Contains("<h1 align=center>Budget &lt;draft&gt; &amp; notes</h1>", objMsg.BodyHtml);
                // Rows are expected in the dictionary's order, Subject then RecurrenceType, with
                // <, > and & HTML-encoded in both heading and cell, and RecurrenceType 1 shown as
                // Weekly.
                Assert.Contains("<tr><td nowrap><B>Shown Subject</B></td><td>Budget &lt;draft&gt; &amp; notes</td></tr>"
                    + "<tr><td nowrap><B>Shown RecurrenceType</B></td><td>Weekly</td></tr>", objMsg.BodyHtml);
            }
        }

        [Fact]
        public void SaveCalendar_WithoutPremium_WritesNothing()
        {
            string strOut = Path.Combine(Dir, "out");

            // Only the last argument differs from a successful save; with it false the call must
            // return false and no .msg may appear anywhere under Dir.
            Assert.False(new CalendarToMsgConverter().SaveCalendar(Params(strOut, "Team Meeting"), out _, false));
            Assert.Empty(Directory.GetFiles(Dir, "*.msg", SearchOption.AllDirectories));
        }

        [Fact]
        public void SaveCalendar_RefusesAnEmptyFileName()
        {
            Assert.False(new CalendarToMsgConverter().SaveCalendar(Params(Path.Combine(Dir, "out"), ""), out _, true));
            // Not even the temp or short folders may appear, so the empty name must be refused
            // before any folder is made.
            Assert.Empty(Directory.GetFileSystemEntries(Dir));
        }

        [Fact]
        public void SaveCalendar_WhileLowSpaceIsFlagged_WritesNothingAndClearsTheFlag()
        {
            // IsLowSpace is static, so the test expects SaveCalendar to reset it to false;
            // otherwise it would stay set for later exports in the same process.
            DiskSpaceState.IsLowSpace = true;

            Assert.False(new CalendarToMsgConverter().SaveCalendar(Params(Path.Combine(Dir, "out"), "Team Meeting"), out _, true));
            Assert.False(DiskSpaceState.IsLowSpace);
            Assert.Empty(Directory.GetFileSystemEntries(Dir));
        }

        [Fact]
        public void SaveCalendar_ToATooLongPath_MovesTheFileAndRaisesTheRenameNotice()
        {
            // A 250-character folder name makes the destination too long, so the file is expected
            // under ShortFolderPath\IssueFiles with the same name, and the out path must report
            // that new place.
            string strOut = Dir + "\\" + new string('d', 250);
            ExportFileInfo objNotice = null;
            CalendarToMsgConverter objConverter = new CalendarToMsgConverter();
            objConverter.FileNameChanged += objInfo => objNotice = objInfo;

            Assert.True(objConverter.SaveCalendar(Params(strOut, "Team Meeting"), out string strPath, true));
            Assert.Equal(strOut + "\\Team Meeting.msg", objNotice.OriginalFileName);
            Assert.Equal(Path.Combine(Dir, "short") + "\\" + AppSettings.IssueFolderName + "\\Team Meeting.msg", objNotice.ChangedFileName);
            Assert.Equal(objNotice.ChangedFileName, strPath);
            Assert.True(File.Exists(strPath));
        }
    }
}
