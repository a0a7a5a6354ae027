/*
 * Runs MailExportHelper inside the folder Dir: WriteEml makes source .eml files with MimeKit,
 * Params wraps a Mail item, and the written .msg files are read back with MsgReader. The checks
 * cover CreateMsgFile and CreateMsgFileAlternate writing files, numbering a taken name, moving a
 * file whose path is too long and refusing bad parameters. They also cover CreateTempEmlFile
 * building an .eml from HTML and attachments, for both values of its last argument.
 */
using MimeKit;
using MsgReader.Outlook;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using Xunit;

namespace MailExport.Tests
{
    public class MailExportTests : TempFolderTest
    {
        /// <summary>
        /// xUnit makes a new test-class instance for each test, so each test gets its own helper,
        /// and a FileNameChanged handler added in one test does not reach another.
        /// </summary>
        private readonly MailExportHelper _helper = new MailExportHelper();

        private string WriteEml(string strSubject, string strAttachmentName, byte[] attachmentBytes)
        {
            MimeMessage objMessage = new MimeMessage();
            objMessage.From.Add(new MailboxAddress("Ann", "ann@example.com"));
            objMessage.To.Add(new MailboxAddress("Bob", "bob@example.com"));
            objMessage.Subject = strSubject;
            BodyBuilder objBuilder = new BodyBuilder { TextBody = "body of " + strSubject };
            if (strAttachmentName != null)
                objBuilder.Attachments.Add(strAttachmentName, attachmentBytes);
            objMessage.Body = objBuilder.ToMessageBody();
            // Source files go into the subfolder src, which keeps them out of top-level checks
            // such as Directory.GetFiles(Dir).
            Directory.CreateDirectory(Path.Combine(Dir, "src"));
            string strPath = Path.Combine(Dir, "src", strSubject + ".eml");
            objMessage.WriteTo(strPath);
            return strPath;
        }

        private CreateParams Params(string strDestination, string strName)
        {
            // Temp storage is Dir itself, so any temporary file left behind would show up in
            // Directory.GetFiles(Dir).
            return new CreateParams
            {
                objGenericMsgItem = new Mail(),
                DestinationFolderPath = strDestination,
                DestinationFileNameWithoutExtension = strName,
                TempStorageFolderPath = Dir,
                ShortFolderPath = Path.Combine(Dir, "short"),
            };
        }

        [Fact]
        public void CreateMsgFile_ReAddsTheEmlAttachment_AndLeavesNoTemporaryFile()
        {
            byte[] innerBytes = File.ReadAllBytes(WriteEml("Inner", null, null));
            string strOut = Path.Combine(Dir, "out");

            // The inner mail's raw .eml bytes are attached as attached mail.eml; the .msg must
            // carry them as one attachment whose data still holds the Subject: Inner header.
            Assert.True(_helper.CreateMsgFile(Params(strOut, "Outer"), out string strPath, WriteEml("Outer", "attached mail.eml", innerBytes), true));
            Assert.Equal(strOut + "\\Outer.msg", strPath);
            using (Storage.Message objMsg = new Storage.Message(strPath))
            {
                Assert.Equal("Outer", objMsg.Subject);
                Assert.Contains("Subject: Inner", Encoding.ASCII.GetString(((Storage.Attachment)objMsg.Attachments.Single()).Data));
            }
            // GetFiles is not recursive, so only files left directly in Dir count; src and out are
            // subfolders.
            Assert.Empty(Directory.GetFiles(Dir));
        }

        [Fact]
        public void CreateMsgFileAndAlternate_WithoutEmlAttachments_ConvertTheEml_AndNumberATakenName()
        {
            string strEml = WriteEml("Plain", null, null);
            string strOut = Path.Combine(Dir, "out");

            Assert.True(_helper.CreateMsgFile(Params(strOut, "Plain"), out string strPath, strEml, true));
            Assert.Equal(strOut + "\\Plain.msg", strPath);
            // The alternate method writes to the same name and is expected to get Plain(1).msg,
            // with the plain text body kept.
            Assert.True(_helper.CreateMsgFileAlternate(Params(strOut, "Plain"), out strPath, strEml, true));
            Assert.Equal(strOut + "\\Plain(1).msg", strPath);
            using (Storage.Message objMsg = new Storage.Message(strPath))
                Assert.Equal("body of Plain", objMsg.BodyText.Trim());
        }

        [Fact]
        public void CreateMsgFile_ToATooLongPath_RaisesTheHelpersRenameNotice()
        {
            string strOut = Dir + "\\" + new string('d', 250);
            ExportFileInfo objNotice = null;
            _helper.FileNameChanged += objInfo => objNotice = objInfo;

            Assert.True(_helper.CreateMsgFile(Params(strOut, "Plain"), out string strPath, WriteEml("Plain", null, null), true));
            Assert.Equal(strOut + "\\Plain.msg", objNotice.OriginalFileName);
            Assert.Equal(Path.Combine(Dir, "short") + "\\" + AppSettings.IssueFolderName + "\\Plain.msg", objNotice.ChangedFileName);
            // The notice comes from the helper's own FileNameChanged event.
            Assert.True(File.Exists(objNotice.ChangedFileName));
        }

        [Fact]
        public void CreateMsgFileAndAlternate_RefuseInvalidParameters()
        {
            string strEml = WriteEml("Plain", null, null);
            CreateParams objNoItem = Params(Path.Combine(Dir, "out"), "Plain");
            objNoItem.objGenericMsgItem = null;

            // Each call fails on one field: an empty destination, a null file name, or a null item
            // for the alternate method.
            Assert.False(_helper.CreateMsgFile(Params("", "Plain"), out _, strEml, true));
            Assert.False(_helper.CreateMsgFile(Params(Path.Combine(Dir, "out"), null), out _, strEml, true));
            Assert.False(_helper.CreateMsgFileAlternate(objNoItem, out _, strEml, true));
            Assert.Empty(Directory.GetFiles(Dir, "*.msg", SearchOption.AllDirectories));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CreateTempEmlFile_WritesTheHtmlBodyAndAttachments_WithEmbeddedMailsAsMsg(bool useOwn)
        {
            string strKeptEml = WriteEml("Kept file", null, null);
            ArrayList attachments = new ArrayList
            {
                new Attachment { FileName = "notes.txt", AsArray = Encoding.ASCII.GetBytes("notes") },
                new Attachment { FileName = "Minutes", IsEmbeded = true, EmbeddedMessage = new Mail { Subject = "Minutes" } },
                new Attachment { FileName = "Kept", IsEmbeded = true, EmbeddedMessage = new Mail { m_strEMLFilePath = strKeptEml } },
            };

            string strEml = _helper.CreateTempEmlFile("<p>Agenda</p>", attachments, Dir, Dir, "item", out bool blnCreated, useOwn);

            Assert.True(blnCreated);
            MimeMessage objEml = MimeMessage.Load(strEml);
            Assert.Contains("<p>Agenda</p>", objEml.HtmlBody);
            MimePart[] parts = objEml.Attachments.Cast<MimePart>().ToArray();
            // Embedded mails come out as .msg attachments named after the mail's subject, not the
            // attachment's FileName: the third one has FileName Kept and no Subject, so it is
            // expected as No Subject.msg.
            Assert.Equal(new[] { "notes.txt", "Minutes.msg", "No Subject.msg" }, parts.Select(p => p.FileName));
            Assert.Equal("Minutes", ReadAttachedMsg(parts[1]).Subject);
            // Its subject Kept file comes from the .eml at m_strEMLFilePath, so that existing file
            // supplies the content, and the next check expects it not to be deleted.
            Assert.Equal("Kept file", ReadAttachedMsg(parts[2]).Subject);
            Assert.True(File.Exists(strKeptEml));
        }

        private static Storage.Message ReadAttachedMsg(MimePart objPart)
        {
            MemoryStream objData = new MemoryStream();
            objPart.Content.DecodeTo(objData);
            // DecodeTo leaves the stream at its end, so it is rewound before MsgReader reads it.
            objData.Position = 0;
            return new Storage.Message(objData);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CreateTempEmlFile_LeavesOutAnEmbeddedItemThatIsNotAMail(bool useOwn)
        {
            ArrayList attachments = new ArrayList
            {
                new Attachment { FileName = "notes.txt", AsArray = Encoding.ASCII.GetBytes("notes") },
                new Attachment { FileName = "Meeting", IsEmbeded = true, EmbeddedMessage = new AppointmentItem { Subject = "Meeting" } },
            };

            string strEml = _helper.CreateTempEmlFile("<p>Agenda</p>", attachments, Dir, Dir, "item", out bool blnCreated, useOwn);

            Assert.True(blnCreated);
            // An embedded AppointmentItem must be dropped without failing the call: blnCreated
            // stays true and only notes.txt is attached.
            Assert.Equal(new[] { "notes.txt" }, MimeMessage.Load(strEml).Attachments.Cast<MimePart>().Select(p => p.FileName));
        }
    }
}
