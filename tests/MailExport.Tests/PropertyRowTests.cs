/*
 * Checks the helper methods that turn mail and calendar item data into readable names, HTML table
 * rows and text. The name lookups map codes to labels, and some fall back to a default or null for
 * unknown codes. The Append methods add rows to a caller's StringBuilder in the shape that Row
 * rebuilds. The RTF converters and the XML reader are checked on small or missing input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TORTEZA.SysMessagingItems;
using Xunit;

namespace MailExport.Tests
{
    /// <summary>
    /// No files are written here, so the class needs no temporary folder.
    /// </summary>
    public class PropertyRowTests
    {
        private readonly MailExportHelper _helper = new MailExportHelper();

        /// <summary>
        /// Mirrors one HTML table row as the Append methods are expected to write it: the name is
        /// bold and kept on one line, and the value sits in the next cell.
        /// </summary>
        private static string Row(string strName, string strValue)
        {
            return "<tr><td nowrap><B>" + strName + "</B></td><td>" + strValue + "</td></tr>";
        }

        [Fact]
        public void NameLookups_GiveTheNamesOfKnownValues_AndTheirDefaultsOtherwise()
        {
            Assert.Equal("Out of Office", _helper.GetFreeBusyStatusName(3));
            // An unknown free/busy code falls back to "Free", while the importance and recurrence
            // lookups below give null for the same unknown code 7.
            Assert.Equal("Free", _helper.GetFreeBusyStatusName(7));
            Assert.Equal("High", _helper.GetImportanceName(2));
            Assert.Null(_helper.GetImportanceName(7));
            Assert.Equal("Custom", _helper.GetRecurrenceTypeName(4));
            Assert.Null(_helper.GetRecurrenceTypeName(7));
            Assert.Equal("All day event", _helper.GetAppointmentTypeName(AppoinmentType.All_Day_Event));
            Assert.Equal("AppointmentItem", _helper.GetOutlookItemTypeName(new AppointmentItem().IPMClass));
            Assert.Equal("MailItem", _helper.GetOutlookItemTypeName(new Mail().IPMClass));
            // A lowercased type name that isn't an item class gives no item type name.
            Assert.Null(_helper.GetOutlookItemTypeName(new Attachment().GetType().FullName.ToLower()));
            Assert.Equal("Review", _helper.GetFieldValue(new AppointmentItem { Subject = "Review" }, "Subject"));
            // An unknown property name gives null instead of throwing.
            Assert.Null(_helper.GetFieldValue(new AppointmentItem(), "NoSuchProperty"));
        }

        [Fact]
        public void GetAttachmentNames_CleansNamesAndAddsMissingExtensions()
        {
            ArrayList attachments = new ArrayList
            {
                new Attachment { FileName = "a/b.txt" },
                new Attachment { FileName = "report", Extension = ".pdf" },
                new Attachment { FileName = "" },
                new Attachment { FileName = "notes" },
            };

            // "a/b.txt" has its slash replaced, "report" gets its separate ".pdf" extension, the
            // empty name is dropped, and "notes" stays without an extension; names are joined by
            // ", ".
            Assert.Equal("a_b.txt, report.pdf, notes", _helper.GetAttachmentNames(attachments).Trim());
            // An empty list gives null, not an empty string.
            Assert.Null(_helper.GetAttachmentNames(new ArrayList()));
        }

        [Fact]
        public void AppendRecurrenceProperties_WritesARowForEachFieldOfTheSetPattern()
        {
            Dictionary<string, CalendarItemInfo> fields = new Dictionary<string, CalendarItemInfo>();
            foreach (string strName in new[] { "Interval", "NoEndDate", "Occurrence", "RepeatforUnit", "WeekDays", "RepeatDates" })
                fields.Add(strName, new CalendarItemInfo { PropertyName = strName, DisplayName = "Shown " + strName });
            // RepeatDates is set on the Recurrence itself, while the other five values come from
            // the weekly pattern.
            Recurrence objRecurrence = new Recurrence
            {
                RepeatDates = "5/1, 5/8",
                WeeklyRecurrence = new Weekly { Interval = 1, NoEndDate = true, Occurrence = 2, RepeatforUnit = 3, WeekDays = "Monday" },
            };
            StringBuilder sbHtml = new StringBuilder();

            _helper.AppendRecurrenceProperties(objRecurrence, ref sbHtml, fields);

            Assert.Equal(Row("Shown Interval", "1") + Row("Shown NoEndDate", "True") + Row("Shown Occurrence", "2")
                + Row("Shown RepeatforUnit", "3") + Row("Shown WeekDays", "Monday") + Row("Shown RepeatDates", "5/1, 5/8"), sbHtml.ToString());
        }

        [Fact]
        public void AppendCustomProperties_SkipsNullEmptyAndUnsetDateValues()
        {
            Hashtable properties = new Hashtable
            {
                { "Room", "Blue" },
                { "Empty", "" },
                { "Nothing", null },
                { "Unset", DateTime.MinValue },
            };
            StringBuilder sbHtml = new StringBuilder();

            _helper.AppendCustomProperties(properties, ref sbHtml);

            // Here the row label is the hashtable key itself.
            Assert.Equal(Row("Room", "Blue"), sbHtml.ToString());
        }

        [Fact]
        public void ConvertRtf_GivesHtmlAndPlainText()
        {
            const string strRtf = @"{\rtf1\ansi Hello {\b bold} world}";

            string strHtml = _helper.ConvertRtfToHtml(strRtf);
            Assert.Contains("Hello ", strHtml);
            // The check matches the bold text inside some element without fixing which tag is
            // used.
            Assert.Contains(">bold</", strHtml);
            Assert.Null(_helper.ConvertRtfToHtml(""));
            // Formatting is dropped, and Trim allows surrounding whitespace in the output.
            Assert.Equal("Hello bold world", _helper.ConvertRtfToPlainText(strRtf).Trim());
        }

        [Fact]
        public void GetPropertyDetailsFromXml_OnAMissingFile_GivesNoProperties()
        {
            // A file named by a new GUID won't exist, so this checks that a missing file yields an
            // empty result rather than an exception.
            Assert.Empty(_helper.GetPropertyDetailsFromXml(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml")));
        }
    }
}
