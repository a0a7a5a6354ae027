/*
 * Checks how MailExportHelper picks output paths and writes files, using the fresh temporary
 * folder that TempFolderTest creates for each test and deletes afterwards. Each test calls one
 * helper method and compares the exact path or text it returns. Several tests also check side
 * effects on disk, such as folders the helper creates. The last test compares the option string
 * built from nine flags.
 */
using System.IO;
using Xunit;

namespace MailExport.Tests
{
    public class OutputPathTests : TempFolderTest
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own helper.
        /// </summary>
        private readonly MailExportHelper _helper = new MailExportHelper();

        [Fact]
        public void GetValidMessageFilePath_AddsASuffixToATakenName_AndMovesALongPathToTheIssueFolder()
        {
            File.WriteAllText(Path.Combine(Dir, "mail.msg"), "");

            // The taken name gets "_1" before the extension, unlike GetUniqueFilePath below, which
            // numbers in parentheses.
            Assert.Equal(Dir + "\\mail_1.msg", _helper.GetValidMessageFilePath(Dir, Dir + "\\mail.msg"));
            string strLongName = new string('m', 250) + ".msg";
            string strIssueFolder = Dir + "\\" + AppSettings.IssueFolderName;
            // The 250-character name under a "sub" folder is too long to keep where it was asked
            // for.
            string strPath = _helper.GetValidMessageFilePath(Dir, Dir + "\\sub\\" + strLongName);
            Assert.StartsWith(strIssueFolder + "\\mmm", strPath);
            Assert.EndsWith("m.msg", strPath);
            // The expected length is 252 whatever the temp folder's length is, so the name must be
            // cut to fit rather than kept whole.
            Assert.Equal(252, strPath.Length);
            Assert.True(Directory.Exists(strIssueFolder));
        }

        [Fact]
        public void GetUniqueFilePath_KeepsAFreeNameAndNumbersATakenOne()
        {
            Assert.Equal(Dir + "\\report.msg", _helper.GetUniqueFilePath(Dir + "\\report.msg"));
            File.WriteAllText(Path.Combine(Dir, "report.msg"), "");
            File.WriteAllText(Path.Combine(Dir, "report(1).msg"), "");

            // Both "report.msg" and "report(1).msg" are taken, so the numbering steps past 1 to 2.
            Assert.Equal(Dir + "\\report(2).msg", _helper.GetUniqueFilePath(Dir + "\\report.msg"));
        }

        [Fact]
        public void ShortenPathIfLong_KeepsAShortPath_ShortensALongName_AndMovesWhenForced()
        {
            string strShort = Dir + "\\new\\item.msg";
            Assert.Equal(strShort, _helper.ShortenPathIfLong(Dir, strShort, false, out bool blnChanged));
            Assert.False(blnChanged);
            // Even an unchanged path makes its parent folder exist.
            Assert.True(Directory.Exists(Path.Combine(Dir, "new")));

            string strPath = _helper.ShortenPathIfLong(Dir, Dir + "\\" + new string('n', 250) + ".msg", false, out blnChanged);
            Assert.True(blnChanged);
            // The expected path is Dir.Length + 1 + (242 - Dir.Length - 1) + 4 characters, which
            // is 246 for any Dir, with the name cut and ".msg" kept.
            Assert.Equal(Dir + "\\" + new string('n', 242 - Dir.Length - 1) + ".msg", strPath);

            // With the force flag, a short path still moves into the issue folder under the given
            // destination, keeping only the file name.
            strPath = _helper.ShortenPathIfLong(Path.Combine(Dir, "short"), strShort, true, out blnChanged);
            Assert.True(blnChanged);
            Assert.Equal(Path.Combine(Dir, "short") + "\\" + AppSettings.IssueFolderName + "\\item.msg", strPath);
        }

        [Fact]
        public void SaveTextFile_OverwritesOnlyWhenAllowed()
        {
            string strPath = Path.Combine(Dir, "note.txt");
            _helper.SaveTextFile(strPath, "first", false);
            _helper.SaveTextFile(strPath, "second", false);
            Assert.Equal("first", File.ReadAllText(strPath));

            _helper.SaveTextFile(strPath, "third", true);
            Assert.Equal("third", File.ReadAllText(strPath));
        }

        [Fact]
        public void EnsureIssueFolder_CreatesItUnderTheDestination_OrTakesTheFilesFolder()
        {
            Assert.Equal(Dir + "\\" + AppSettings.IssueFolderName, _helper.EnsureIssueFolder(Dir, Dir + "\\a.msg"));
            Assert.True(Directory.Exists(Path.Combine(Dir, AppSettings.IssueFolderName)));
            // A null destination gives the file's own folder instead of an issue folder.
            Assert.Equal(Dir + "\\sub", _helper.EnsureIssueFolder(null, Dir + "\\sub\\a.msg"));
        }

        [Fact]
        public void BuildConversionOptions_TurnsEachFlagOnOrOff()
        {
            Assert.Equal("out -sender -rcpt -cc -date -attach -sattach -subject -images -msg -rfcheaders",
                _helper.BuildConversionOptions("out", true, true, true, true, true, true, true, true, true));
            // With every flag off, "-msg" still appears, while "-sattach" and "-rfcheaders" are
            // left out entirely rather than written as ":off".
            Assert.Equal("out -sender:off -rcpt:off -cc:off -date:off -attach:off -subject:off -images:off -msg",
                _helper.BuildConversionOptions("out", false, false, false, false, false, false, false, false, false));
        }
    }
}
