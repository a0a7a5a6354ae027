/*
 * Supports exporting mail items to files: it picks collision-free output paths within a length
 * limit, converts EML sources to MSG files through MailBee, assembles temporary EML files with an
 * HTML body and attachments through Chilkat or MailBee, and renders item properties as HTML table
 * rows. CreateMsgFile drives the MSG path: it validates, lets ShortenPathIfLong choose or relocate
 * the target, then tries SaveMailAsMsg and falls back to ConvertEmlToMsg. Relocation writes the
 * shared static AppSettings.IssueFilePath. Most methods log and swallow exceptions, returning
 * null, false or their input, while disk-full IO errors raise LowDiskSpace.
 */
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using System;
using System.IO;
using System.Text;
using log4net;
using System.Threading;
using System.Xml;
using Itenso.Rtf;
using Itenso.Rtf.Support;
using Itenso.Rtf.Interpreter;
using Itenso.Rtf.Converter.Html;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using TORTEZA.MessagingHelper;

namespace MailExport
{
    /// <summary>
    /// Shared helper for export code. The lock, the low-space wait handle and the two events belong
    /// to each instance. The issue-file path lives in static AppSettings, so all instances share
    /// it. Most methods log failures through AppSettings.Logger and return null, false or their
    /// input instead of throwing, so callers must check the results.
    /// </summary>
    class MailExportHelper
    {
        #region Global Variables
        private const string __NAMESPACE = "Methods";
        /// <summary>
        /// Guards the probe loop in GetNewFileName so that calls on this instance run one at a
        /// time. It does not coordinate other instances or processes, and it only checks names
        /// without reserving them.
        /// </summary>
        private object lockThreadObject;
        /// <summary>
        /// Starts unsignalled. ConvertEmlToMsg blocks on it after raising LowDiskSpace on a worker
        /// thread, so a LowDiskSpace handler or other code must call Set on it, or that wait never
        /// ends.
        /// </summary>
        public AutoResetEvent LowSpaceEvent;
        /// <summary>
        /// Raised through RaiseLowDiskSpace whenever a disk-full condition is detected. That can
        /// come from an IO error whose message says the disk is full, or from the free-space check
        /// in CheckMinimumSpaceAvailable.
        /// </summary>
        public event LowDiskSpaceHandler LowDiskSpace;
        /// <summary>
        /// Raised by CreateMsgFile only when conversion succeeded and the written MSG path differs
        /// from the requested one. The argument carries both the requested and the actual path.
        /// </summary>
        public event ExportFileNameChanged FileNameChanged;
        public static object SharedLock = new object();

        /// <summary>
        /// Handlers receive no arguments, so they learn nothing about which path or drive ran low.
        /// </summary>
        public delegate void LowDiskSpaceHandler();
        #endregion

        #region Methods

        #region "File Manipulation"
        public MailExportHelper()
        {
            lockThreadObject = new object();

            // Loads log4net settings from the application configuration file on every
            // construction, so creating several helpers reconfigures logging each time.
            log4net.Config.XmlConfigurator.Configure();
            // false means unsignalled, so the first WaitOne blocks until someone calls Set.
            LowSpaceEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// Writes the text only when overwriting is allowed or the file does not exist yet. With
        /// overwrite off and an existing file, nothing is written and no error is reported. Any
        /// write failure, such as a missing folder, is logged and swallowed, so callers cannot tell
        /// a skip from a failure.
        /// </summary>
        internal void SaveTextFile(string strDestination, string data, bool isOverwriteEnabled)
        {
            try
            {
                //Manage File settings based on File Over Write Option
                if (false == isOverwriteEnabled)
                {
                    if (false == File.Exists(strDestination))
                    {
                        File.WriteAllText(strDestination, data);
                    }
                }
                else
                {
                    File.WriteAllText(strDestination, data); //create the file
                }
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("Methods->CreateFile :: " + ex.Message);
                AppSettings.Logger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                // Clearing the parameters only affects this method's own references; the caller's
                // strings are untouched.
                strDestination = null;
                data = null;
            }
        }

        /// <summary>
        /// Returns a full path in the same folder whose file name is free, using the "(n)"
        /// numbering from GetNewFileName. If the numbered path goes past the 254-character limit,
        /// the name is shortened by as many characters as the numbering added, and then numbered
        /// again. On any failure, including input without a backslash, the error is logged and null
        /// is returned.
        /// </summary>
        public string GetUniqueFilePath(string sFileName)
        {
            string OutputFilePath = null;
            try
            {
                string outputFileWithoutChange = sFileName;

                // Only the bare file name comes back; the folder is rebuilt from the input below.
                // Example: with C:\out\a.msg and C:\out\a(1).msg both present, this yields
                // a(2).msg.
                string tempFileName = GetNewFileName(outputFileWithoutChange);
                // LastIndexOf returns -1 for a path with no backslash. Substring then throws,
                // which sends control to the catch with a null result.
                OutputFilePath = outputFileWithoutChange.Substring(0, outputFileWithoutChange.LastIndexOf('\\'));
                OutputFilePath = OutputFilePath + "\\" + tempFileName;

                bool blnIsLongPath = IsLongFilePath(OutputFilePath);

                if (blnIsLongPath)
                {
                    // The trim amount is the growth caused by numbering. Example: a 252-character
                    // input turned into a 255-character numbered path loses three characters from
                    // the end of the name, before its extension.
                    tempFileName = TrimCharsInFileName(tempFileName, OutputFilePath.Length - outputFileWithoutChange.Length);

                    OutputFilePath = outputFileWithoutChange.Substring(0, outputFileWithoutChange.LastIndexOf('\\'));
                    OutputFilePath = OutputFilePath + "\\" + tempFileName;


                    // Numbering again is needed because the trimmed name may already exist in the
                    // folder.
                    tempFileName = GetNewFileName(OutputFilePath);

                    OutputFilePath = outputFileWithoutChange.Substring(0, outputFileWithoutChange.LastIndexOf('\\'));
                    OutputFilePath = OutputFilePath + "\\" + tempFileName;

                }


            }
            catch (Exception eobjEx)
            {
                AppSettings.Logger.Error("PDFManagerClass -> GetNewFilePathIfFileAlreadyExists :: " + eobjEx.Message);
                AppSettings.Logger.Error("Stack Strace :: " + eobjEx.StackTrace);
            }

            return OutputFilePath;

        }

        /// <summary>
        /// Returns the folder where relocated files go. With no destination folder, it returns the
        /// folder part of outPutFilePath unchanged. Otherwise it returns the destination plus
        /// AppSettings.IssueFolderName, creating that subfolder if needed. Trailing backslashes on
        /// the destination are removed first, so exactly one separator joins the parts.
        /// </summary>
        internal string EnsureIssueFolder(string strDestinationFolderPath, string outPutFilePath)
        {
            string strIssueFolder = null;
            try
            {
                if (string.IsNullOrEmpty(strDestinationFolderPath))
                {
                    // No issue folder is created in this branch. An outPutFilePath without a
                    // backslash throws here and yields null.
                    strDestinationFolderPath = outPutFilePath.Substring(0, outPutFilePath.LastIndexOf('\\'));
                }
                else
                {
                    if (!Directory.Exists(strDestinationFolderPath.TrimEnd('\\') + "\\" + AppSettings.IssueFolderName))
                    {
                        Directory.CreateDirectory(strDestinationFolderPath.TrimEnd('\\') + "\\" + AppSettings.IssueFolderName);
                        strDestinationFolderPath = strDestinationFolderPath.TrimEnd('\\') + "\\" + AppSettings.IssueFolderName;
                    }
                    else
                    {
                        strDestinationFolderPath = strDestinationFolderPath.TrimEnd('\\') + "\\" + AppSettings.IssueFolderName;
                    }
                }

                // Only reached when no exception occurred; every failure path leaves the result
                // null.
                strIssueFolder = strDestinationFolderPath;
            }
            catch (IOException ioEx)
            {
                // Disk-full is recognised only by this message text. Any other IO error returns
                // null without a log entry.
                if (ioEx.Message.Contains("There is not enough space on the disk"))
                {
                    RaiseLowDiskSpace();
                }
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("Methods->CreateIssueFileFolder :: " + ex.Message);
                AppSettings.Logger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                outPutFilePath = null;
            }
            return strIssueFolder;
        }

        #region "GetAvailableFileName"-Previous


        /// <summary>
        /// Relocates a target into the issue folder. It takes the file name of outPutFilePath,
        /// places it under the folder from EnsureIssueFolder, renumbers it if taken, and trims it
        /// with GetShortFilePath using fileExtension. If anything throws, the original
        /// outPutFilePath is returned unchanged.
        /// </summary>
        private string GetAvailableFileName(string strDestinationFolderPath, string outPutFilePath, string fileExtension)
        {
            string fileNameToCreate = null;
            // Starts as the input, so the catch path returns the unrelocated path.
            string outputPathAfterCreation = outPutFilePath;
            try
            {



                ExportFileInfo objExportFileInfo = new ExportFileInfo();
                objExportFileInfo.OriginalFileName = outputPathAfterCreation;


                strDestinationFolderPath = EnsureIssueFolder(strDestinationFolderPath, outputPathAfterCreation);

                // Example: C:\deep\...\Report.msg with destination D:\exp gives Report.msg, which
                // is then placed as D:\exp\<issue folder>\Report.msg.
                fileNameToCreate = outputPathAfterCreation.Substring(outputPathAfterCreation.LastIndexOf("\\") + 1).Trim();
                // Written to the static AppSettings.IssueFilePath, so any code reading it sees the
                // latest relocation. GetValidMessageFilePath stores a folder, not a file, in the
                // same setting.
                AppSettings.IssueFilePath = strDestinationFolderPath + "\\" + fileNameToCreate;

                // If Report.msg already exists in the issue folder, this returns Report(1).msg,
                // and the shared path is updated to match.
                string mStrFileName = GetNewFileName(AppSettings.IssueFilePath);
                AppSettings.IssueFilePath = strDestinationFolderPath + "\\" + mStrFileName;

                string actualFileNameWithoutExt = GetFileNameWithoutExtension(mStrFileName);

                // Rebuilds the path from the folder, the numbered stem and the caller's extension,
                // trimming the stem if the result is over 254 characters.
                outputPathAfterCreation = GetShortFilePath(strDestinationFolderPath, actualFileNameWithoutExt, fileExtension);

                objExportFileInfo.ChangedFileName = outputPathAfterCreation;

            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("MailToPDFConvertor Class -> GetValidPathName() :: " + e.Message);
                AppSettings.Logger.Error("Stack Strace :: " + e.StackTrace);
            }
            return outputPathAfterCreation;
        }


        #endregion

        /// <summary>
        /// Returns the last path segment without its final extension: C:\a\b.c.msg gives b.c, and a
        /// name with no dot is returned whole. Null or empty input returns null.
        /// </summary>
        internal string GetFileNameWithoutExtension(string outputFilePath)
        {
            string actualFileNameWithoutExt = null;
            try
            {
                if (!string.IsNullOrEmpty(outputFilePath))
                {
                    actualFileNameWithoutExt = outputFilePath.Substring(outputFilePath.LastIndexOf('\\') + 1);
                    // Only the part after the last backslash is checked, so a dot in a folder name
                    // does not count.
                    if (actualFileNameWithoutExt.Contains("."))
                    {
                        actualFileNameWithoutExt = actualFileNameWithoutExt.Substring(0, actualFileNameWithoutExt.LastIndexOf('.'));
                    }
                }
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("Methods->GetFileNameWithoutExtension :: " + ex.Message);
                AppSettings.Logger.Error("StackTrace :: " + ex.StackTrace);
            }
            return actualFileNameWithoutExt;
        }

        /// <summary>
        /// Joins folder, stem and extension. When that exceeds 254 characters, characters are
        /// dropped from the end of the stem until folder plus stem is at most 242 characters.
        /// Example: a 230-character folder, a 40-character stem and .msg give 275 characters, so
        /// the stem is cut to 11 and the result is 246. A folder of 241 characters or more can
        /// leave the result above the limit.
        /// </summary>
        internal string GetShortFilePath(string currentFolderPath, string currentFileNameWithoutExt, string currentFileExt)
        {
            string fileNameToCreate = null;
            try
            {
                // Used only to test the length. Trailing backslashes on the folder are stripped so
                // that exactly one separator is inserted.
                string origFilePath = currentFolderPath.TrimEnd('\\') + "\\" + currentFileNameWithoutExt + currentFileExt;

                //Get File Name
                fileNameToCreate = currentFolderPath.TrimEnd('\\') + "\\" + currentFileNameWithoutExt;

                int intCharPos = currentFileNameWithoutExt.Length;
                if (origFilePath.Length > 254)
                {
                    // The 242 bound leaves 12 characters below the 254 limit for the extension.
                    while (fileNameToCreate.Length > 242)
                    {
                        // Stops with one stem character left, so at least one character of the
                        // name remains even if the path is still too long.
                        if (intCharPos == 1)
                        {
                            break;
                        }
                        fileNameToCreate = currentFolderPath.TrimEnd('\\') + "\\" + currentFileNameWithoutExt.Substring(0, intCharPos - 1);
                        intCharPos--;
                    }
                }
                else
                {
                    // Short paths return here with the stem untouched.
                    return fileNameToCreate + currentFileExt;
                }
                fileNameToCreate = fileNameToCreate + currentFileExt;
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("Methods->GetShortFilePath :: " + ex.Message);
                AppSettings.Logger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                currentFolderPath = null;
                currentFileNameWithoutExt = null;
                currentFileExt = null;
            }
            return fileNameToCreate;
        }

        /// <summary>
        /// Chooses the path to write and reports through isPathChanged whether length trimming or
        /// relocation applied. Without forcing, it first sanitises folder names through
        /// EnsureFolderPath. A path over 254 characters gets its stem trimmed, and if it is still
        /// too long it moves to the issue folder when strDestinationFolderPath is given. If the
        /// folder cannot be ensured, or forcing is requested, it relocates through
        /// GetAvailableFileName. Empty input is returned as is.
        /// </summary>
        internal string ShortenPathIfLong(string strDestinationFolderPath, string outPutFilePath, bool isforceShortPath, out bool isPathChanged)
        {

            isPathChanged = false;
            string mStrFolderPath = null;
            string newFileName = null;
            string fileExtension = null;


            try
            {
                if (!string.IsNullOrEmpty(outPutFilePath))
                {

                    if (!isforceShortPath)
                    {
                        // EnsureFolderPath may rewrite outPutFilePath with sanitised folder names,
                        // so every later step works on that rewritten path.
                        if (EnsureFolderPath(ref outPutFilePath))
                        {
                            mStrFolderPath = outPutFilePath.Substring(0, outPutFilePath.LastIndexOf('\\'));
                            newFileName = outPutFilePath.Substring(outPutFilePath.LastIndexOf('\\') + 1);
                            // Requires a dot in the file name. Without one, LastIndexOf gives -1,
                            // Substring throws, and the catch returns the path as rewritten so
                            // far, with isPathChanged still false.
                            newFileName = newFileName.Substring(0, newFileName.LastIndexOf('.'));
                            fileExtension = outPutFilePath.Substring(outPutFilePath.LastIndexOf('.'));
                            // A path of exactly 254 characters counts as short; 255 or more is
                            // long.
                            isPathChanged = IsLongFilePath(outPutFilePath);
                            if (isPathChanged)
                            {
                                string availFileName = GetShortFilePath(mStrFolderPath, newFileName, fileExtension);
                                bool blnIsPathCheck = IsLongFilePath(availFileName);
                                if (blnIsPathCheck)
                                {
                                    // When relocation is possible, the trimmed path is discarded
                                    // and GetAvailableFileName rebuilds from the untrimmed one.
                                    if (!string.IsNullOrEmpty(strDestinationFolderPath))
                                    {
                                        outPutFilePath = GetAvailableFileName(strDestinationFolderPath, outPutFilePath, fileExtension);
                                    }
                                    else
                                    {
                                        // With nowhere to relocate, the trimmed path is returned
                                        // even though it still exceeds 254 characters.
                                        outPutFilePath = availFileName;
                                    }

                                }
                                else
                                {
                                    outPutFilePath = availFileName;
                                }

                            }
                        }
                        else
                        {
                            // EnsureFolderPath reported that the folder neither exists nor was
                            // created. That happens when the path is 254 characters or longer, or
                            // when an error occurred, so the target is relocated.
                            isPathChanged = true;
                            string tmpExt = outPutFilePath.Substring(outPutFilePath.LastIndexOf('.'));
                            // With an empty strDestinationFolderPath, EnsureIssueFolder returns
                            // the file's own folder. The file is then renumbered and trimmed in
                            // place instead of being moved.
                            outPutFilePath = GetAvailableFileName(strDestinationFolderPath, outPutFilePath, tmpExt);
                        }
                    }
                    else
                    {
                        // Forcing skips every length check and always relocates through
                        // GetAvailableFileName.
                        isPathChanged = true;
                        string tmpExt = outPutFilePath.Substring(outPutFilePath.LastIndexOf('.'));
                        outPutFilePath = GetAvailableFileName(strDestinationFolderPath, outPutFilePath, tmpExt);
                    }
                }
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("Methods->GetShortFilePathIfExceedsLongPath :: " + ex.Message);
                AppSettings.Logger.Error("Stack Strace :: " + ex.StackTrace);
            }
            return outPutFilePath;
        }

        /// <summary>
        /// Rebuilds the folder part of outPutFilePath segment by segment. The first segment (the
        /// drive) and the final file name stay as they are, and every middle segment passes through
        /// RemoveInvalidFileNameChars. The result is written back through the ref parameter.
        /// Returns true if the folder already exists or was created, and it is created only when
        /// the rebuilt path is shorter than 254 characters. Example: on Windows, C:\a:b\c.msg
        /// becomes C:\a_b\c.msg.
        /// </summary>
        private bool EnsureFolderPath(ref string outPutFilePath)
        {
            bool isCreated = false;
            try
            {
                if (!string.IsNullOrEmpty(outPutFilePath))
                {
                    // Also acts as a guard: a path without a backslash throws here, and the method
                    // returns false.
                    string mStrParentFolder = outPutFilePath.Substring(0, outPutFilePath.LastIndexOf("\\"));
                    string[] mStrFolders = outPutFilePath.Split('\\');

                    int intCount = 0;
                    string strFolderPath = "";
                    // Walks every segment except the last. Example: the segments C:, reports, q1
                    // and x.msg build C:\reports\q1, with x.msg kept aside.
                    foreach (string folder in mStrFolders)
                    {
                        //Don't do anything for last folder
                        if (intCount + 1 == mStrFolders.Length)
                        {
                            break;
                        }

                        // The post-increment tests the old count, so only the first segment is
                        // taken unsanitised, which keeps a drive colon intact.
                        if (intCount++ == 0)
                            strFolderPath = folder;
                        else
                            strFolderPath = strFolderPath + "\\" + RemoveInvalidFileNameChars(folder);
                    }

                    if (!string.IsNullOrEmpty(strFolderPath))
                    {
                        // The file name is reattached without sanitising, so invalid characters in
                        // it survive this step.
                        outPutFilePath = strFolderPath + "\\" + mStrFolders[mStrFolders.Length - 1];
                    }

                    if (Directory.Exists(strFolderPath))
                    {
                        isCreated = true;
                    }
                    else if (outPutFilePath.Length < 254)
                    {
                        // CreateDirectory builds every missing level of the path in one call.
                        Directory.CreateDirectory(strFolderPath);
                        isCreated = true;
                    }
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("MailToPDFConvertor Class -> GetValidPathName() :: " + e.Message);
                AppSettings.Logger.Error("Stack Strace :: " + e.StackTrace);
            }
            return isCreated;
        }
        #endregion

        #region "Conversion"

        #region "EML TO MSG"

        /// <summary>
        /// Checks all three inputs instead of stopping at the first failure, logging one error per
        /// missing value, and returns false if any is missing. An empty string counts as missing
        /// for both text values.
        /// </summary>
        internal bool ValidateParameters(string strDestinationFolderPath, string strPreferredFileName, GenericMessageItem objMsgItem)
        {
            bool blnIsValidParameters = true;

            try
            {
                if (string.IsNullOrEmpty(strDestinationFolderPath))
                {
                    AppSettings.Logger.Error("Methods->ValidateParameters :: " + AppSettings.EmptyDestinationMessage);
                    blnIsValidParameters = false;
                }
                if (string.IsNullOrEmpty(strPreferredFileName))
                {
                    AppSettings.Logger.Error("Methods->ValidateParameters :: " + AppSettings.EmptyFileNameMessage);
                    blnIsValidParameters = false;
                }
                if (objMsgItem == null)
                {
                    AppSettings.Logger.Error("Methods->ValidateParameters :: " + AppSettings.NullMessageItemMessage);
                    blnIsValidParameters = false;
                }
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("Methods->ValidateParameters :: ", ex);
                AppSettings.Logger.Error("Stack Trace :: " + ex.StackTrace);

            }
            finally
            {
                strDestinationFolderPath = null;
                strPreferredFileName = null;
                objMsgItem = null;
            }
            return blnIsValidParameters;
        }

        /// <summary>
        /// Keeps everything before the first backslash untouched, usually a drive such as C:. In
        /// the rest, each character from Path.GetInvalidPathChars, plus * " ? / &gt; &lt; and :, is
        /// replaced with an underscore, while backslashes stay. Example: C:\a&lt;b&gt;\c?.msg
        /// becomes C:\a_b_\c_.msg.
        /// </summary>
        public static string RemoveInvalidPathChars(string outputFileWithoutChange)
        {
            string TempOutputFilePath = null, fileOnlyPath = null;


            try
            {
                // The split is what lets the drive keep its colon while colons elsewhere are
                // replaced. A path with no backslash makes IndexOf return -1 and Substring throw,
                // and concatenating the two still-null parts then returns an empty string.
                fileOnlyPath = outputFileWithoutChange.Substring(0, outputFileWithoutChange.IndexOf("\\", 0));
                TempOutputFilePath = outputFileWithoutChange.Substring(outputFileWithoutChange.IndexOf("\\", 0));

                foreach (char chInvalidPathChar in System.IO.Path.GetInvalidPathChars())
                {
                    TempOutputFilePath = TempOutputFilePath.Replace(chInvalidPathChar, '_');

                }
                // These characters are replaced explicitly because the set from
                // GetInvalidPathChars leaves some of them out.
                TempOutputFilePath = TempOutputFilePath.Replace("*", "_");
                TempOutputFilePath = TempOutputFilePath.Replace("\"", "_");
                TempOutputFilePath = TempOutputFilePath.Replace("?", "_");
                TempOutputFilePath = TempOutputFilePath.Replace("/", "_");
                TempOutputFilePath = TempOutputFilePath.Replace(">", "_");
                TempOutputFilePath = TempOutputFilePath.Replace("<", "_");
                TempOutputFilePath = TempOutputFilePath.Replace(":", "_");
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->RemoveInvalidCharsFromFilePath :: " + e.Message);
                AppSettings.Logger.Error("StackTrace ::" + e.StackTrace);
            }

            return fileOnlyPath + TempOutputFilePath;
        }

        /// <summary>
        /// Builds a free, sanitised target path for a message file. It cleans the path, puts .html
        /// output into a subfolder named after the file, and moves targets over 255 characters into
        /// destDirPath plus the issue folder. If the path is still too long, the whole path is cut
        /// to 248 characters plus the extension. HTML output gets its own numbered folder, and
        /// finally _1, _2 and so on are appended until the file name is free. On an outer failure,
        /// the path built so far is returned, possibly an empty string.
        /// </summary>
        internal string GetValidMessageFilePath(string destDirPath, string outputFileWithoutChange)
        {
            #region Local Variable Declaration

            string mFileExtension = string.Empty, mStrActualFileNameWithoutExt = string.Empty, fileToCreate = string.Empty, actualFileName = string.Empty;
            string mStrChangedAttachmentPath = string.Empty, numberedFileName = string.Empty;
            int intFileSuffixIndex = 0;

            #endregion

            try
            {


                // Sanitising first means every later substring works on the cleaned path.
                outputFileWithoutChange = RemoveInvalidPathChars(outputFileWithoutChange);
                // Requires a dot and a backslash in the path; if either is missing, the following
                // substrings throw into the outer catch.
                mFileExtension = outputFileWithoutChange.Substring(outputFileWithoutChange.LastIndexOf("."));
                actualFileName = outputFileWithoutChange.Substring(outputFileWithoutChange.LastIndexOf('\\') + 1);

                mStrChangedAttachmentPath = outputFileWithoutChange.Substring(0, outputFileWithoutChange.LastIndexOf("\\"));

                // Surrounding spaces and dots are stripped so the stem can also serve as a folder
                // name for HTML output.
                mStrActualFileNameWithoutExt = actualFileName.Substring(0, actualFileName.LastIndexOf('.')).Trim();
                mStrActualFileNameWithoutExt = mStrActualFileNameWithoutExt.Trim(new char[] { '.' });
                mStrActualFileNameWithoutExt = RemoveInvalidFileNameChars(mStrActualFileNameWithoutExt);

                numberedFileName = actualFileName;

                if (mFileExtension.ToLower() == ".html")
                {
                    // Example: C:\out\page.html becomes C:\out\page\page.html, giving the page a
                    // folder of its own.
                    fileToCreate = mStrChangedAttachmentPath + "\\" + mStrActualFileNameWithoutExt + "\\" + actualFileName;
                }
                else
                {
                    fileToCreate = mStrChangedAttachmentPath + "\\" + actualFileName;
                }

                // The limit here is 255, one above the 254 used by IsLongFilePath.
                if (fileToCreate.Length > 255)
                {
                    // The shared AppSettings.IssueFilePath is set to the issue folder itself,
                    // which the HTML folder check below compares against. The folder is created if
                    // missing.
                    AppSettings.IssueFilePath = destDirPath + "\\" + AppSettings.IssueFolderName;
                    if (!Directory.Exists(AppSettings.IssueFilePath)) Directory.CreateDirectory(AppSettings.IssueFilePath);
                    // Only the file name moves; for HTML output, the per-page subfolder is
                    // dropped.
                    actualFileName = fileToCreate.Substring(fileToCreate.LastIndexOf("\\") + 1).Trim();
                    fileToCreate = AppSettings.IssueFilePath + "\\" + actualFileName;

                    if (fileToCreate.Length > 255)
                    {
                        // Cuts the whole path, folder included, to 248 characters, strips
                        // surrounding spaces and dots, then re-adds the extension. With .html the
                        // result is at most 253 characters.
                        fileToCreate = fileToCreate.Substring(0, 248).Trim();
                        fileToCreate = fileToCreate.Trim(new char[] { '.' });
                        fileToCreate = fileToCreate + mFileExtension;
                    }

                    mStrChangedAttachmentPath = fileToCreate.Substring(0, fileToCreate.LastIndexOf("\\")).Trim();
                    actualFileName = fileToCreate.Substring(fileToCreate.LastIndexOf("\\") + 1).Trim();
                }

                // This comparison is case-sensitive.
                if (mFileExtension.Equals(".html") || mFileExtension.Equals(".htm"))
                {
                    mStrChangedAttachmentPath = fileToCreate.Substring(0, fileToCreate.LastIndexOf("\\")).Trim();
                    mStrChangedAttachmentPath = mStrChangedAttachmentPath.Trim(new char[] { '.' });

                    // Files placed in the issue folder share it, so no numbered folder is made
                    // there.
                    if (!mStrChangedAttachmentPath.Equals(AppSettings.IssueFilePath))
                    {
                        string strdirPath;
                        strdirPath = mStrChangedAttachmentPath;
                        // The suffix is added to the original folder name each time, giving page,
                        // page(1), page(2) rather than page(1)(2).
                        while (Directory.Exists(mStrChangedAttachmentPath))
                        {
                            intFileSuffixIndex++;
                            mStrChangedAttachmentPath = strdirPath + "(" + intFileSuffixIndex + ")";
                        }
                        // On a disk-full error, LowDiskSpace is raised. On any IO error here, the
                        // file path keeps its previous folder.
                        try
                        {
                            Directory.CreateDirectory(mStrChangedAttachmentPath);
                            fileToCreate = mStrChangedAttachmentPath + "\\" + actualFileName;
                        }
                        catch (IOException ioEx)
                        {
                            if (ioEx.Message.Contains("There is not enough space on the disk"))
                            {
                                RaiseLowDiskSpace();
                            }
                        }
                    }
                }
                // Reset so that file numbering starts at 1 no matter how many folders were skipped
                // above.
                intFileSuffixIndex = 0;
                while (true)
                {
                    try
                    {
                        mStrActualFileNameWithoutExt = actualFileName.Substring(0, actualFileName.LastIndexOf("."));

                        // Example: with a.msg and a_1.msg present, the loop settles on a_2.msg.
                        // The stem is re-read from the unnumbered name on each pass, so suffixes
                        // do not pile up.
                        if (File.Exists(fileToCreate))
                        {
                            intFileSuffixIndex++;
                            numberedFileName = mStrActualFileNameWithoutExt + "_" + intFileSuffixIndex.ToString();
                            fileToCreate = fileToCreate.Substring(0, fileToCreate.LastIndexOf("\\")) + "\\" + numberedFileName + mFileExtension;
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        AppSettings.Logger.Error("MailToPDFConvertor Class -> GetValidPathName() [while loop for file name]:: " + e.Message);
                        AppSettings.Logger.Error("Stack Strace :: " + e.StackTrace);
                    }
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("MailToPDFConvertor Class -> GetValidPathName() :: " + e.Message);
                AppSettings.Logger.Error("Stack Strace :: " + e.StackTrace);
            }
            return fileToCreate;
        }

        /// <summary>
        /// Converts an EML file to MSG at targetFilePath with MailBee. First, attachments named
        /// .eml or .msg are turned into files in tmpFolderPath and re-added from those files. The
        /// MSG is written only when at least one such attachment was found and isforceShortPath is
        /// true. Otherwise the method returns false, and CreateMsgFile falls back to
        /// ConvertEmlToMsg. An existing target is not overwritten; the first free name(n).msg is
        /// used instead.
        /// </summary>
        internal bool SaveMailAsMsg(string sourceFilePath, string tmpFolderPath, string targetFilePath, bool isforceShortPath)
        {
            MailBee.Mime.MailMessage objMailMessage = null;
            MailBee.Outlook.MsgConvert mailConvertor = null;
            System.Collections.ArrayList listOfAttachIndex = null;
            System.Collections.ArrayList listOfEmlPath = null;
            bool IsSuccessfulConversion = false;
            // The static license key is assigned before any converter is created, so every
            // converter made below uses it.
            MailBee.Outlook.MsgConvert.LicenseKey = AppSettings.MailBeeLicenseKey;
            try
            {
                listOfAttachIndex = new System.Collections.ArrayList();
                listOfEmlPath = new System.Collections.ArrayList();
                objMailMessage = new MailBee.Mime.MailMessage();
                // Throws for a missing or unreadable source, which the outer catch turns into
                // false.
                objMailMessage.LoadMessage(sourceFilePath);
                if (objMailMessage != null && objMailMessage.Attachments != null)
                {
                    for (int i_Loop = 0; i_Loop < objMailMessage.Attachments.Count; i_Loop++)
                    {
                        try
                        {
                            MailBee.Mime.Attachment objAttachment = objMailMessage.Attachments[i_Loop];
                            // The suffix checks are case-sensitive, so an attachment named X.EML
                            // stays an ordinary attachment.
                            if (objAttachment != null && objAttachment.Filename != null && (objAttachment.Filename.EndsWith(".eml") || objAttachment.Filename.EndsWith(".msg")))
                            {
                                byte[] attchmentByteArray = objAttachment.GetData();
                                if (attchmentByteArray != null)
                                {
                                    string strTempFilename = tmpFolderPath;
                                    Guid randomUId = System.Guid.NewGuid();
                                    if (objAttachment.Filename.EndsWith(".eml"))
                                    {
                                        // For .eml attachments, this temporary name only supplies
                                        // the folder; the bytes are written later under the
                                        // attachment's own name.
                                        strTempFilename = strTempFilename + "\\" + randomUId.ToString() + ".eml";
                                    }
                                    else
                                    {
                                        // For .msg attachments, the bytes go to a GUID-named
                                        // temporary file. That file is then handed to EmlToMsg to
                                        // produce a file under the attachment's own name.
                                        strTempFilename = strTempFilename + "\\" + randomUId.ToString() + ".msg";
                                        if (!File.Exists(strTempFilename))
                                            File.WriteAllBytes(strTempFilename, attchmentByteArray);
                                    }



                                    string outFilePath = strTempFilename;
                                    outFilePath = outFilePath.Remove(outFilePath.LastIndexOf("\\"));
                                    if (!string.IsNullOrEmpty(objAttachment.Filename))
                                    {
                                        // Sanitising the attachment name keeps it a single file
                                        // name inside tmpFolderPath.
                                        outFilePath = outFilePath + "\\" + RemoveInvalidFileNameChars(objAttachment.Filename);
                                    }

                                    if (!string.IsNullOrEmpty(outFilePath))
                                    {
                                        if (outFilePath.EndsWith(".eml"))
                                        {
                                            if (!File.Exists(outFilePath))
                                                File.WriteAllBytes(outFilePath, attchmentByteArray);//write attaced eml as it is
                                        }
                                        else if (outFilePath.EndsWith(".msg"))
                                        {
                                            mailConvertor = new MailBee.Outlook.MsgConvert();
                                            mailConvertor.EmlToMsg(strTempFilename, outFilePath);
                                        }
                                    }
                                    // Index and path are recorded in step, so the removal and
                                    // re-add passes below can match them.
                                    listOfAttachIndex.Add(i_Loop);
                                    listOfEmlPath.Add(outFilePath);


                                    // Only the GUID-named temporary file is deleted here; the
                                    // named copy stays until it has been re-added.
                                    if (File.Exists(strTempFilename))
                                        File.Delete(strTempFilename);


                                    attchmentByteArray = null; outFilePath = null; mailConvertor = null; strTempFilename = null;
                                }
                            }



                        }
                        catch (Exception ex1)
                        {
                            AppSettings.Logger.Error("In attachment loop 1st");
                            AppSettings.Logger.Error(ex1.Message);
                            AppSettings.Logger.Error(ex1.StackTrace);
                        }
                    }

                    if (listOfAttachIndex.Count > 0)
                    {
                        int attachmentCount = objMailMessage.Attachments.Count;
                        // Removing from the highest index down keeps pending indices valid.
                        // Example: with converted attachments at 1 and 3, removing 3 first leaves
                        // 1 where it was.
                        for (int i = attachmentCount - 1; i >= 0; i--)
                        {
                            try
                            {
                                // ArrayList.Contains compares boxed integers by value, so the
                                // stored loop indices match i.
                                if (listOfAttachIndex.Contains(i))
                                {
                                    objMailMessage.Attachments.RemoveAt(i);
                                }
                            }
                            catch (Exception ex2)
                            {
                                AppSettings.Logger.Error("In attachment loop 2nd");
                                AppSettings.Logger.Error(ex2.Message);
                                AppSettings.Logger.Error(ex2.StackTrace);
                            }
                        }


                        for (int i = 0; i < listOfEmlPath.Count; i++)
                        {
                            try
                            {
                                string tempEml = (string)listOfEmlPath[i];
                                // Re-added attachments go after the untouched ones, so their order
                                // in the MSG differs from the source.
                                objMailMessage.Attachments.Add(tempEml);
                                if (File.Exists(tempEml))
                                    File.Delete(tempEml);
                                tempEml = null;
                            }
                            catch (Exception ex3)
                            {
                                AppSettings.Logger.Error("In attachment loop 3rd");
                                AppSettings.Logger.Error(ex3.Message);
                                AppSettings.Logger.Error(ex3.StackTrace);
                            }
                        }

                        mailConvertor = new MailBee.Outlook.MsgConvert();
                        // An existing target is kept; the else branch writes to the first free
                        // name(n).msg instead.
                        if (!File.Exists(targetFilePath))
                        {
                            // Runs only when isforceShortPath is true. Every path through the body
                            // breaks, so at most one write is attempted.
                            while (isforceShortPath)
                            {
                                try
                                {
                                    mailConvertor.MailMessageToMsg(objMailMessage, targetFilePath);
                                    IsSuccessfulConversion = true;
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    if (ex.Message.Contains("There is not enough space on the disk"))
                                    {
                                        RaiseLowDiskSpace();
                                        IsSuccessfulConversion = false;
                                    }
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Strips the last .msg from the target. The match is case-sensitive,
                            // and a target without .msg makes the call throw into the outer catch.
                            string outputFilePathWithoutChange = targetFilePath.Remove(targetFilePath.LastIndexOf(".msg"), 4);
                            int duplicateFileIndex = 0;

                            // The pre-increment probes name(1).msg, name(2).msg and so on. With
                            // a(1).msg present, the loop stops at 2 and the output becomes
                            // a(2).msg.
                            while (File.Exists(outputFilePathWithoutChange + "(" + (++duplicateFileIndex).ToString() + ").msg"))
                            {
                            }

                            outputFilePathWithoutChange = outputFilePathWithoutChange + "(" + duplicateFileIndex.ToString() + ").msg";
                            while (isforceShortPath)
                            {
                                try
                                {
                                    mailConvertor.MailMessageToMsg(objMailMessage, outputFilePathWithoutChange);
                                    IsSuccessfulConversion = true;
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    if (ex.Message.Contains("There is not enough space on the disk"))
                                    {
                                        RaiseLowDiskSpace();
                                        IsSuccessfulConversion = false;
                                    }
                                    break;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("There is not enough space on the disk"))
                {
                    RaiseLowDiskSpace();
                    IsSuccessfulConversion = false;
                }
                // Every exception leads to false; the disk-full test only adds the event.
                IsSuccessfulConversion = false;
                AppSettings.Logger.Error(ex.Message);
                AppSettings.Logger.Error(ex.StackTrace);
            }
            finally
            {
                objMailMessage = null;
                mailConvertor = null;
                listOfAttachIndex = null;
                listOfEmlPath = null;
            }
            return IsSuccessfulConversion;
        }

        /// <summary>
        /// Converts an EML file straight to a Unicode MSG with MailBee, at a free path derived from
        /// mStrOutPutFilePath. On success, the final path is written back through the ref
        /// parameter. Returns false at once if the source does not exist, and false whenever the
        /// conversion throws. Like SaveMailAsMsg, it converts only when isforceShortPath is true.
        /// </summary>
        public bool ConvertEmlToMsg(string mStrEmlFilePath, ref string mStrOutPutFilePath, bool isforceShortPath)
        {
            MailBee.Outlook.MsgConvert objMsgConvertor = null;
            string mStrOutputFileWithoutChange = null;
            bool mBlnIsValidPath = false;

            try
            {
                if (!File.Exists(mStrEmlFilePath)) return false;
                objMsgConvertor = new MailBee.Outlook.MsgConvert();
                // MsgAsUnicode makes the converter write Unicode strings into the MSG.
                objMsgConvertor.MsgAsUnicode = true;
                try
                {
                    // A numbered name is chosen first, so an existing file is not overwritten by
                    // the conversion.
                    mStrOutputFileWithoutChange = GetUniqueFilePath(mStrOutPutFilePath);

                    // A single attempt: every branch of the body breaks.
                    while (isforceShortPath)
                    {
                        try
                        {
                            objMsgConvertor.EmlToMsg(mStrEmlFilePath, mStrOutputFileWithoutChange);
                            mBlnIsValidPath = true;
                            // The ref path is updated only on success, so after a failure the
                            // caller keeps the path it passed in.
                            mStrOutPutFilePath = mStrOutputFileWithoutChange;
                            break;
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.Contains("There is not enough space on the disk"))
                            {
                                RaiseLowDiskSpace();
                                mBlnIsValidPath = false;
                            }
                            break;
                        }
                    }
                }
                catch (IOException ioEx)
                {
                    if (ioEx.Message.Contains("There is not enough space on the disk"))
                    {
                        RaiseLowDiskSpace();
                        mBlnIsValidPath = false;
                    }
                    // Free-space fallback: the drive of the chosen output path is measured. If it
                    // is nearly full, the code waits on LowSpaceEvent and then converts once more.
                    System.IO.DriveInfo dinfo = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(mStrOutputFileWithoutChange));
                    // The integer division happens before the float conversion, so the value is
                    // whole megabytes rounded down: 15,000,000 free bytes give 14.
                    float availSpace = dinfo.AvailableFreeSpace / 1048576;
                    if (availSpace < 10)
                    {
                        // Raising the event on a separate thread lets this thread block on
                        // LowSpaceEvent while the handlers run.
                        System.Threading.Thread th1 = new System.Threading.Thread(RaiseLowDiskSpace);
                        th1.Start();
                        LowSpaceEvent.WaitOne();
                        // WaitOne on an AutoResetEvent already resets it; this Reset also discards
                        // a Set that arrived after the wait was released.
                        LowSpaceEvent.Reset();
                        // A fresh unique path is chosen because files may have appeared while
                        // waiting. Exceptions from this retry go to the outer catch.
                        mStrOutputFileWithoutChange = GetUniqueFilePath(mStrOutPutFilePath);
                        objMsgConvertor.EmlToMsg(mStrEmlFilePath, mStrOutputFileWithoutChange);
                    }
                }
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("MSGConvertor Class -> ConvertEMLToMSG :: " + ex.Message);
                AppSettings.Logger.Error("Stack Strace :: " + ex.StackTrace);
                mBlnIsValidPath = false;
            }
            finally
            {
                objMsgConvertor = null;
            }

            return mBlnIsValidPath;
        }


        #endregion

        /// <summary>
        /// Removes trimAmount characters from the end of the stem before the last dot and keeps the
        /// extension: abcdef.msg with 2 gives abcd.msg. If the stem is not longer than trimAmount,
        /// the name is returned unchanged. A name without a dot, or null or empty input, yields
        /// null.
        /// </summary>
        private string TrimCharsInFileName(string fileName, int trimAmount)
        {
            string trimmedFileName = null;
            try
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    string strFileExtension = fileName.Substring(fileName.LastIndexOf('.'));
                    string fileNameWithoutExt = null;
                    if (fileName.Contains("."))
                    {
                        fileNameWithoutExt = fileName.Substring(0, fileName.LastIndexOf('.'));
                        if (!(fileNameWithoutExt.Length > trimAmount))
                            return fileName;
                        trimmedFileName = fileNameWithoutExt.Substring(0, fileNameWithoutExt.Length - trimAmount) + strFileExtension;
                    }
                    else
                        trimmedFileName = fileName;


                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods -> TrimNCharsInFileName :: Error due to  " + e.Message);
                AppSettings.Logger.Error("Stack Strace :: " + e.StackTrace);
            }
            return trimmedFileName;
        }

        private string TrimCharsInFolderName(string folderName, int trimAmount)
        {
            string trimmedFolderName = null;
            try
            {
                if (!string.IsNullOrEmpty(folderName))
                {
                    string strFileExtension = folderName.Substring(folderName.LastIndexOf('.'));
                    string MstrWithOutExt = folderName.Substring(0, folderName.LastIndexOf('\\'));
                    trimmedFolderName = trimmedFolderName.Substring(0, trimmedFolderName.Length - trimAmount);
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods -> TrimNCharsInFileName :: Error due to  " + e.Message);
                AppSettings.Logger.Error("Stack Strace :: " + e.StackTrace);
            }
            return trimmedFolderName;
        }

        private void GetTempEmlFileName(ref string EmlTempfilename)
        {
            string FolderPath = "";
            try
            {
                FolderPath = System.IO.Path.GetDirectoryName(EmlTempfilename);
                EmlTempfilename = FolderPath + "\\" + System.Guid.NewGuid() + ".eml";
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->GetTempEmlFileName :: " + e.Message);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
        }

        private void ReplaceHtmlBody(ref Chilkat.Email objChkEmail)
        {
            int mIntIndex = 0;
            string mStrHtmlBody = null;
            try
            {
                mStrHtmlBody = objChkEmail.GetHtmlBody();
                if (!string.IsNullOrEmpty(mStrHtmlBody))
                {
                    if (mStrHtmlBody.Contains("<body>"))
                    {
                        mIntIndex = mStrHtmlBody.IndexOf("<body>");
                        if (!string.IsNullOrEmpty(AppSettings.BodyInsertHtml)) mStrHtmlBody = mStrHtmlBody.Insert(mIntIndex + 6, AppSettings.BodyInsertHtml);
                        mIntIndex = mStrHtmlBody.LastIndexOf("</body>");
                        mStrHtmlBody = mStrHtmlBody.Insert(mIntIndex, AppSettings.BodyInsertHtml);
                    }
                    else if (mStrHtmlBody.Contains("<head>"))
                    {
                        mIntIndex = mStrHtmlBody.IndexOf("<head>");
                        if (!string.IsNullOrEmpty(AppSettings.BodyInsertHtml)) mStrHtmlBody = mStrHtmlBody.Insert(mIntIndex + 6, AppSettings.BodyInsertHtml);
                        mIntIndex = mStrHtmlBody.LastIndexOf("</head>");
                        mStrHtmlBody = mStrHtmlBody.Insert(mIntIndex, AppSettings.BodyInsertHtml);
                    }
                    else
                    {
                        mStrHtmlBody = AppSettings.BodyInsertHtml + mStrHtmlBody + AppSettings.BodyInsertHtml;
                    }
                }
                else
                {
                    mStrHtmlBody = "<html><body>" + AppSettings.BodyInsertHtml + "</body></html>";
                }

                objChkEmail.SetHtmlBody(mStrHtmlBody);
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->ParserForBodyReplacer :: " + e.Message);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
        }

        private static bool ConvertWithAspose(string strInputPath, string strTargetPath, bool conversionStatus)
        {




            Aspose.Email.MailMessage Message = null;


            Aspose.Email.Mapi.MapiMessage objMapiMessage = null;
            strTargetPath = RemoveInvalidPathChars(strTargetPath);
            Message = Aspose.Email.MailMessage.Load(strInputPath);
            objMapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(Message);
            objMapiMessage.Save(strTargetPath);


            conversionStatus = true;
            return conversionStatus;
        }

        #endregion
        #region Other Functions

        /// <summary>
        /// Invokes the LowDiskSpace handlers on the calling thread. An exception from a handler is
        /// logged rather than passed on, and handlers after it in the invocation list are skipped.
        /// ConvertEmlToMsg also uses this method directly as a thread entry point.
        /// </summary>
        private void RaiseLowDiskSpace()
        {
            try
            {
                if (LowDiskSpace != null)
                    LowDiskSpace();
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("Methods->raiseEvent :: " + ex.Message);
                AppSettings.Logger.Error("StackTrace :: " + ex.StackTrace);
            }
        }




        /// <summary>
        /// Compares the free bytes on the drive of outputDestPath with neededSize, which is also in
        /// bytes. When space is short, it raises LowDiskSpace and sets the static
        /// DiskSpaceState.IsLowSpace flag. This method only ever sets that flag to true.
        /// </summary>
        public void CheckMinimumSpaceAvailable(string outputDestPath, int neededSize)
        {
            try
            {
                string sPathRoot = null;
                DriveInfo objDriveInfo = null;

                if (!string.IsNullOrEmpty(outputDestPath))
                {
                    sPathRoot = Path.GetPathRoot(outputDestPath);

                }
                // With an empty path, sPathRoot stays null and DriveInfo throws, so nothing is
                // raised and only a log entry results.
                objDriveInfo = new DriveInfo(sPathRoot);
                if (objDriveInfo.AvailableFreeSpace < neededSize)
                {
                    RaiseLowDiskSpace();
                    DiskSpaceState.IsLowSpace = true;
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->checkIfMinimumSpaceAvailableAtDestination :: ", e);
                AppSettings.Logger.Error("Stack Trace :: " + e.StackTrace);
            }

        }
        /// <summary>
        /// Replaces each character reported by Path.GetInvalidFileNameChars with an underscore. On
        /// Windows this includes backslash, slash and colon, so Re: a/b becomes Re_ a_b. Null input
        /// makes Replace throw, and the method returns null.
        /// </summary>
        public string RemoveInvalidFileNameChars(string fileName)
        {
            string sInvalidCharRemovedPath = fileName;
            try
            {
                foreach (char tempInvalidCharIterator in System.IO.Path.GetInvalidFileNameChars())
                {
                    sInvalidCharRemovedPath = sInvalidCharRemovedPath.Replace(tempInvalidCharIterator, '_');

                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->RemoveInvalidCharsFromFileName :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            return sInvalidCharRemovedPath;
        }

        /// <summary>
        /// True only for a non-empty path longer than 254 characters; exactly 254 counts as short.
        /// GetShortFilePath uses the same bound.
        /// </summary>
        internal bool IsLongFilePath(string outputFilePath)
        {
            bool blnIsLongPath = false;
            try
            {
                if (!string.IsNullOrEmpty(outputFilePath))
                {
                    if (outputFilePath.Length > 254)
                    {
                        blnIsLongPath = true;
                    }
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->IsLongFilePath :: ", e);
            }
            finally
            {
                outputFilePath = null;
            }
            return blnIsLongPath;
        }
        /// <summary>
        /// Returns only a file name, not a path, that does not yet exist in the folder of fileName,
        /// appending (1), (2) and so on to the stem. Example: with a.msg and a(1).msg in C:\out,
        /// the input C:\out\a.msg gives a(2).msg. Returns null for null, empty or backslash-free
        /// input.
        /// </summary>
        internal string GetNewFileName(string fileName)
        {
            string newFileName = null;
            int reNameIndex = 0;
            string strFolderPath = null;
            try
            {
                // The lock serialises probing within this instance only. Since no file is created
                // here, the name stays free only until something writes it.
                lock (lockThreadObject)
                {
                    if (!string.IsNullOrEmpty(fileName) && fileName.Contains("\\"))
                    {
                        strFolderPath = fileName.Substring(0, fileName.LastIndexOf('\\'));
                        strFolderPath = strFolderPath.TrimEnd('\\');

                        // Path.GetFileNameWithoutExtension drops only the last extension, so
                        // report.v2.msg gives the stem report.v2 and the extension .msg.
                        string mStrFileName = System.IO.Path.GetFileNameWithoutExtension(fileName);
                        string mStExt = System.IO.Path.GetExtension(fileName);


                        if (!string.IsNullOrEmpty(mStExt))
                        {
                            if (!mStExt.Contains("."))
                            {
                                mStExt = "." + mStExt;
                            }
                        }
                        string baseFileName = mStrFileName;
                        while (File.Exists(strFolderPath.TrimEnd('\\') + "\\" + baseFileName + mStExt))
                        {
                            reNameIndex++;
                            // The number is added to the original stem each time, giving a(2)
                            // rather than a(1)(2).
                            baseFileName = mStrFileName + "(" + reNameIndex + ")";

                        }
                        newFileName = baseFileName + mStExt;
                    }
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->GetNewFileName :: ", e);
                AppSettings.Logger.Error("StackTrace :: ", e);
            }
            return newFileName;
        }

        #region "Call Conversion"

        #region "Mail-MSG"


        /// <summary>
        /// Produces an MSG from emlSourceFilePath for the item described by createParams, returning
        /// the written path through MsgPath. The order is: validate, sanitise the file name, pick a
        /// path with ShortenPathIfLong, try SaveMailAsMsg, then ConvertEmlToMsg. If both fail and a
        /// ShortFolderPath is set, the path is rebuilt with forced relocation and both are tried
        /// again. FileNameChanged is raised only for a successful write to a changed path.
        /// </summary>
        internal bool CreateMsgFile(CreateParams createParams, out string MsgPath, string emlSourceFilePath, bool forceShortPath)
        {
            bool conversionSuccess = false;
            string outputPath = null;
            MsgPath = null;
            bool blnIsShortPath = false;

            try
            {

                // A validation failure returns false with MsgPath null and no file written.
                bool blnIsValidParameters = ValidateParameters(createParams.DestinationFolderPath, createParams.DestinationFileNameWithoutExtension, createParams.objGenericMsgItem);
                if (!blnIsValidParameters)
                {
                    return conversionSuccess;
                }

                // Sanitised before building the path, so characters such as colon or backslash in
                // the name cannot split or break the path.
                createParams.DestinationFileNameWithoutExtension = RemoveInvalidFileNameChars(createParams.DestinationFileNameWithoutExtension);

                blnIsShortPath = false;
                // ShortFolderPath is the relocation destination. Passing false lets
                // ShortenPathIfLong keep the normal folder when the path fits.
                outputPath = ShortenPathIfLong(createParams.ShortFolderPath, createParams.DestinationFolderPath.TrimEnd('\\') + "\\" + createParams.DestinationFileNameWithoutExtension + AppSettings.MsgExtension, false, out blnIsShortPath);


                conversionSuccess = SaveMailAsMsg(emlSourceFilePath, createParams.TempStorageFolderPath, outputPath, forceShortPath);

                if (!conversionSuccess)
                {
                    // ConvertEmlToMsg may replace outputPath with a numbered path, so MsgPath
                    // reports the file actually written.
                    conversionSuccess = ConvertEmlToMsg(emlSourceFilePath, ref outputPath, forceShortPath);

                }
                if (!conversionSuccess)
                {
                    if (!string.IsNullOrEmpty(createParams.ShortFolderPath))
                    {
                        blnIsShortPath = false;
                        // Forced relocation always goes through GetAvailableFileName, placing the
                        // file in the issue folder under ShortFolderPath.
                        outputPath = ShortenPathIfLong(createParams.ShortFolderPath, createParams.DestinationFolderPath.TrimEnd('\\') + "\\" + createParams.DestinationFileNameWithoutExtension + AppSettings.MsgExtension, true, out blnIsShortPath);


                        conversionSuccess = SaveMailAsMsg(emlSourceFilePath, createParams.TempStorageFolderPath, outputPath, forceShortPath);

                        if (!conversionSuccess)
                        {
                            conversionSuccess = ConvertEmlToMsg(emlSourceFilePath, ref outputPath, forceShortPath);

                        }
                    }

                }
                // Set even when every attempt failed, so callers must check the return value
                // before using MsgPath.
                MsgPath = outputPath;
                // The non-short-circuit & on two booleans gives the same result as &&; both flags
                // must be true.
                if (blnIsShortPath & conversionSuccess)
                {
                    ExportFileInfo objExportFileInfo = new ExportFileInfo();
                    objExportFileInfo.OriginalFileName = createParams.DestinationFolderPath.TrimEnd('\\') + "\\" + createParams.DestinationFileNameWithoutExtension + AppSettings.MsgExtension;
                    objExportFileInfo.ChangedFileName = outputPath;

                    if (FileNameChanged != null)
                    {
                        FileNameChanged(objExportFileInfo);
                    }

                }

            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->convertMailToMSG :: ", e);
                AppSettings.Logger.Error("Stack Strace :: " + e.StackTrace);
            }
            finally
            {
                createParams = null;
                outputPath = null;
            }
            return conversionSuccess;
        }

        /// <summary>
        /// Same flow as CreateMsgFile, but only through ConvertEmlToMsg, without sanitising the
        /// file name and without raising FileNameChanged. The forced retry runs even when
        /// ShortFolderPath is empty; in that case the file is renumbered and trimmed in its own
        /// folder.
        /// </summary>
        internal bool CreateMsgFileAlternate(CreateParams createParams, out string MsgPath, string emlSourceFilePath, bool forceShortPath)
        {
            bool success = false;
            string outputPath = null;
            MsgPath = null;
            bool blnIsShortPath = false;
            try
            {
                bool blnIsValidParameters = ValidateParameters(createParams.DestinationFolderPath, createParams.DestinationFileNameWithoutExtension, createParams.objGenericMsgItem);
                if (!blnIsValidParameters)
                {
                    return success;
                }
                blnIsShortPath = false;
                outputPath = ShortenPathIfLong(createParams.ShortFolderPath, createParams.DestinationFolderPath.TrimEnd('\\') + "\\" + createParams.DestinationFileNameWithoutExtension + AppSettings.MsgExtension, false, out blnIsShortPath);

                success = ConvertEmlToMsg(emlSourceFilePath, ref outputPath, forceShortPath);

                if (!success)
                {
                    blnIsShortPath = false;
                    outputPath = ShortenPathIfLong(createParams.ShortFolderPath, createParams.DestinationFolderPath.TrimEnd('\\') + "\\" + createParams.DestinationFileNameWithoutExtension + AppSettings.MsgExtension, true, out blnIsShortPath);


                    success = ConvertEmlToMsg(emlSourceFilePath, ref outputPath, forceShortPath);
                }

                // As in CreateMsgFile, the path is returned even when conversion failed.
                MsgPath = outputPath;
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->convertMailToMSG :: ", e);
                AppSettings.Logger.Error("Stack Strace :: " + e.StackTrace);
            }
            finally
            {
                createParams = null;
                outputPath = null;
            }
            return success;
        }

        #endregion

        #region "Mail- PDF"
        /// <summary>
        /// Returns the path of the AppSettings.TempEmlFolderName subfolder under outputFolderPath,
        /// creating it if needed. creationStatus is true whenever the folder is available
        /// afterwards, including when it already existed.
        /// </summary>
        internal string CreateTempEmlFolder(string outputFolderPath, out bool creationStatus)
        {
            string tempFolderPath = null;
            creationStatus = false;
            try
            {
                tempFolderPath = CreateFolder(outputFolderPath, AppSettings.TempEmlFolderName, out creationStatus);
            }


            catch (Exception ex)
            {
                AppSettings.Logger.Error("Methods->CreateFolderForTempStoringEmlFiles :: ", ex);
                AppSettings.Logger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                outputFolderPath = null;
            }

            return tempFolderPath;
        }

        /// <summary>
        /// Builds an EML file with Chilkat, holding htmlBody as an HTML alternative body plus the
        /// given attachments, and saves it under a new GUID name in tempEmlFolderPath. Because the
        /// path is assigned before saving, a save that throws still returns a path. creationStatus
        /// is therefore the value to check.
        /// </summary>
        internal string CreateTempEmlFileWithHtmlBody(string htmlBody, System.Collections.ArrayList attachmentsList, string tempEmlAttachmentFolderPath, string tempEmlFolderPath, string destinationFileName, out bool creationStatus)
        {
            string tempEmlHtmlBodyFilePath = null;
            Chilkat.Email objChkEmail = null;

            creationStatus = false;
            try
            {


                objChkEmail = new Chilkat.Email();
                objChkEmail.AddHtmlAlternativeBody(htmlBody);
                // Attachment files are staged in tempEmlAttachmentFolderPath while they are added.
                AddAttachmentsToChilkatEmail(ref objChkEmail, attachmentsList, tempEmlAttachmentFolderPath);

                // A GUID name keeps temporary files apart without any existence check.
                tempEmlHtmlBodyFilePath = tempEmlFolderPath.TrimEnd('\\') + "\\" + System.Guid.NewGuid().ToString() + ".eml";

                objChkEmail.SaveEml(tempEmlHtmlBodyFilePath);
                creationStatus = true;
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->CreateTemporaryEmlFileWithHtmlBody :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            finally
            {
                if (objChkEmail != null)
                {
                    objChkEmail = null;
                }
                htmlBody = null;
                tempEmlFolderPath = null;
                tempEmlAttachmentFolderPath = null;
                destinationFileName = null;
                attachmentsList = null;
            }

            return tempEmlHtmlBodyFilePath;
        }

        /// <summary>
        /// Adds each non-null entry of attachmentsList to the MailBee message. Embedded items go
        /// through AddEmbeddedAttachment; the rest are added from their bytes with their file name
        /// and content ID. Failures are handled per item, so one bad entry is logged and the rest
        /// are still added.
        /// </summary>
        internal void AddAttachmentsToMailMessage(ref MailBee.Mime.MailMessage objBeeMailMsg, System.Collections.ArrayList attachmentsList, string mStrTempAttachmentPath)
        {
            try
            {

                if (attachmentsList != null && attachmentsList.Count > 0)
                {
                    for (int aCounter = 0; aCounter < attachmentsList.Count; aCounter++)
                    {

                        try
                        {
                            if (attachmentsList[aCounter] != null)
                            {
                                Attachment objAttachment = null;
                                // Entries that are not Attachment objects throw
                                // InvalidCastException here and are skipped through the per-item
                                // catch.
                                objAttachment = (Attachment)attachmentsList[aCounter];
                                string attachName = objAttachment.FileName;

                                if (objAttachment != null && objAttachment.IsEmbeded)
                                {
                                    string strEmbeddedFileExtn = System.IO.Path.GetExtension(attachName);

                                    if (string.IsNullOrEmpty(strEmbeddedFileExtn))
                                        attachName = attachName + ".msg";

                                    AddEmbeddedAttachment(ref objBeeMailMsg, objAttachment, mStrTempAttachmentPath);
                                    strEmbeddedFileExtn = null;
                                }
                                else
                                    objBeeMailMsg.Attachments.Add(GetAttachmentBytes(objAttachment, mStrTempAttachmentPath), attachName, objAttachment.ContentID);

                                attachName = null;
                                objAttachment = null;
                            }
                        }
                        catch (Exception e)
                        {
                            AppSettings.Logger.Error("Methods->AddAttachments :: while adding attachement to chilkat", e);
                            AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->AddAttachments :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            finally
            {
                attachmentsList = null;
                mStrTempAttachmentPath = null;
            }
        }

        /// <summary>
        /// Attaches an embedded mail as an MSG file. MailManipulator writes the Mail to EML, either
        /// at its existing EML path or at a new GUID file in destinationFolderPath. The EML is
        /// converted to an MSG named after the sanitised subject and attached, and the temporary
        /// MSG and GUID EML are deleted. Does nothing when the attachment has no embedded message,
        /// and logs and returns when it is not a Mail.
        /// </summary>
        private void AddEmbeddedAttachment(ref MailBee.Mime.MailMessage objBeeMailMsg, Attachment objAttachment, string destinationFolderPath)
        {
            byte[] mBytesAttachments = new byte[255];
            object objEmbeddedMessage = null;
            Mail objMail = null;
            MailManipulator objMailManipulator = null;
            // The static MailBee license key is set before the converter is created.
            MailBee.Outlook.MsgConvert.LicenseKey = AppSettings.MailBeeLicenseKey;

            MailBee.Outlook.MsgConvert objMsgConvertor = null;

            try
            {


                objEmbeddedMessage = objAttachment.EmbeddedMessage;
                objMsgConvertor = new MailBee.Outlook.MsgConvert();
                if (objEmbeddedMessage != null)
                {
                    string strEMLFilePath = null;
                    bool blnConversionStatus = false;
                    // Compares the lower-cased full runtime type name, so only that exact type
                    // passes; an object of a derived type is rejected.
                    if (objEmbeddedMessage.GetType().ToString().ToLower().Equals("torteza.sysmessagingitems.mail"))
                        objMail = (Mail)objEmbeddedMessage;
                    else
                    {
                        AppSettings.Logger.Error("Attachment type different");
                        return;
                    }
                    objMailManipulator = new MailManipulator();

                    // When the Mail already has an EML path, that file is used and is not deleted
                    // afterwards. Only a GUID file created here is cleaned up.
                    if (string.IsNullOrEmpty(objMail.m_strEMLFilePath))
                    {
                        string guid = System.Guid.NewGuid().ToString();
                        strEMLFilePath = destinationFolderPath.TrimEnd('\\') + "\\" + guid + ".eml";
                        blnConversionStatus = objMailManipulator.convertEmailItemToEml(ref objMail, strEMLFilePath, destinationFolderPath);

                    }
                    else
                        blnConversionStatus = objMailManipulator.convertEmailItemToEml(ref objMail, objMail.m_strEMLFilePath, destinationFolderPath);

                    if (blnConversionStatus)
                    {
                        string strActualFilePath = null;
                        if (string.IsNullOrEmpty(objMail.m_strEMLFilePath))
                        {
                            mBytesAttachments = System.IO.File.ReadAllBytes(strEMLFilePath);
                            strActualFilePath = strEMLFilePath;
                        }
                        else
                        {
                            mBytesAttachments = System.IO.File.ReadAllBytes(objMail.m_strEMLFilePath);
                            strActualFilePath = objMail.m_strEMLFilePath;
                        }
                        // An empty subject falls back to No Subject, so two such embedded mails
                        // use the same temporary MSG name in turn.
                        string mStrSubject = null;
                        if (string.IsNullOrEmpty(objMail.Subject))
                            mStrSubject = "No Subject";
                        else
                            mStrSubject = objMail.Subject;
                        mStrSubject = RemoveInvalidFileNameChars(mStrSubject);
                        // The sanitised subject keeps the MSG a single file inside
                        // destinationFolderPath.
                        string strTempOutputPath = destinationFolderPath.TrimEnd('\\') + "\\" + mStrSubject + ".msg";
                        objMsgConvertor.EmlToMsg(strActualFilePath, strTempOutputPath);

                        objBeeMailMsg.Attachments.Add(strTempOutputPath);
                        // Cleanup errors are ignored, so a temporary file that cannot be deleted
                        // does not affect an attachment already added.
                        try
                        {
                            if (!string.IsNullOrEmpty(strTempOutputPath))
                                if (System.IO.File.Exists(strTempOutputPath))
                                    System.IO.File.Delete(strTempOutputPath);
                        }
                        catch
                        { }

                        strActualFilePath = null; strTempOutputPath = null;
                    }
                    try
                    {
                        if (!string.IsNullOrEmpty(strEMLFilePath))
                            if (System.IO.File.Exists(strEMLFilePath))
                                System.IO.File.Delete(strEMLFilePath);
                    }
                    catch
                    { }
                }

            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->AddEmbededAttachment :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            finally
            {
                objEmbeddedMessage = null;
                objMail = null;
                objMailManipulator = null;
            }
        }


        #endregion

        #region "Mail - OutlookViewer"
        /// <summary>
        /// Creates a temporary EML with an HTML body and attachments. With useOwn, the Chilkat
        /// builder is used. Otherwise MailBee sets BodyHtmlText, adds attachments through
        /// AddAttachmentsToMailMessage and saves under a new GUID name in tempEmlFolderPath. Both
        /// routes report success through creationStatus and can return a path even when saving
        /// threw.
        /// </summary>
        internal string CreateTempEmlFile(string htmlBody, System.Collections.ArrayList attachmentsList, string tempEmlAttachmentFolderPath, string tempEmlFolderPath, string destinationFileName, out bool creationStatus, bool useOwn)
        {

            if (useOwn)
                return CreateTempEmlFileWithHtmlBody(htmlBody, attachmentsList, tempEmlAttachmentFolderPath, tempEmlFolderPath, destinationFileName, out creationStatus);
            else
            {
                string tempEmlHtmlBodyFilePath = null;

                creationStatus = false;
                try
                {
                    MailBee.Mime.MailMessage objBeeMailMsg = null;
                    objBeeMailMsg = new MailBee.Mime.MailMessage();
                    objBeeMailMsg.BodyHtmlText = htmlBody;
                    AddAttachmentsToMailMessage(ref objBeeMailMsg, attachmentsList, tempEmlAttachmentFolderPath);

                    tempEmlHtmlBodyFilePath = tempEmlFolderPath.TrimEnd('\\') + "\\" + System.Guid.NewGuid().ToString() + ".eml";

                    objBeeMailMsg.SaveMessage(tempEmlHtmlBodyFilePath);
                    creationStatus = true;
                    if (objBeeMailMsg != null)
                    {
                        objBeeMailMsg = null;
                    }
                }
                catch (Exception e)
                {
                    AppSettings.Logger.Error("Methods->CreateTemporaryEmlFileWithHtmlBody :: ", e);
                    AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
                }
                finally
                {
                    htmlBody = null;
                    tempEmlFolderPath = null;
                    tempEmlAttachmentFolderPath = null;
                    destinationFileName = null;
                    attachmentsList = null;
                }

                return tempEmlHtmlBodyFilePath;
            }
        }

        /// <summary>
        /// Chilkat counterpart of AddAttachmentsToMailMessage. Embedded items go through the
        /// Chilkat AddEmbeddedAttachment, and the rest are added as in-memory data under their file
        /// name, without a content ID.
        /// </summary>
        internal void AddAttachmentsToChilkatEmail(ref Chilkat.Email objChkEmail, System.Collections.ArrayList attachmentsList, string tempEmlAttachmentFolderPath)
        {
            try
            {

                if (attachmentsList != null && attachmentsList.Count > 0)
                {
                    for (int aCounter = 0; aCounter < attachmentsList.Count; aCounter++)
                    {

                        try
                        {
                            if (attachmentsList[aCounter] != null)
                            {
                                Attachment objAttachment = null;
                                // Entries that are not Attachment objects throw
                                // InvalidCastException here and are skipped through the per-item
                                // catch.
                                objAttachment = (Attachment)attachmentsList[aCounter];
                                string attachName = objAttachment.FileName;

                                if (objAttachment != null && objAttachment.IsEmbeded)
                                {
                                    string strEmbeddedFileExtn = System.IO.Path.GetExtension(attachName);

                                    if (string.IsNullOrEmpty(strEmbeddedFileExtn))//select extension is empty
                                        attachName = attachName + ".msg";

                                    AddEmbeddedAttachment(ref objChkEmail, objAttachment, tempEmlAttachmentFolderPath);
                                    strEmbeddedFileExtn = null;
                                }
                                else
                                    objChkEmail.AddDataAttachment(attachName, GetAttachmentBytes(objAttachment, tempEmlAttachmentFolderPath));
                                attachName = null;
                                objAttachment = null;
                            }
                        }
                        catch (Exception e)
                        {
                            AppSettings.Logger.Error("Methods->AddAttachments :: while adding attachement to chilkat", e);
                            AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->AddAttachments :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            finally
            {
                attachmentsList = null;
                tempEmlAttachmentFolderPath = null;
            }
        }

        /// <summary>
        /// Chilkat counterpart of the MailBee AddEmbeddedAttachment, with one addition. When the
        /// attachment has no embedded message, its bytes or its file on disk are copied to
        /// destinationFolderPath under the sanitised name and extension. The copy is attached from
        /// there and then deleted.
        /// </summary>
        private void AddEmbeddedAttachment(ref Chilkat.Email objChkEmail, Attachment objAttachment, string destinationFolderPath)
        {
            byte[] mBytesAttachments = new byte[255];
            object objEmbeddedMessage = null;
            Mail objMail = null;
            MailManipulator objMailManipulator = null;
            MailBee.Outlook.MsgConvert.LicenseKey = AppSettings.MailBeeLicenseKey;

            MailBee.Outlook.MsgConvert objMsgConvertor = null;

            try
            {


                objEmbeddedMessage = objAttachment.EmbeddedMessage;
                objMsgConvertor = new MailBee.Outlook.MsgConvert();
                if (objEmbeddedMessage != null)
                {
                    string strEMLFilePath = null;
                    bool blnConversionStatus = false;
                    if (objEmbeddedMessage.GetType().ToString().ToLower().Equals("torteza.sysmessagingitems.mail"))
                        objMail = (Mail)objEmbeddedMessage;
                    else
                    {
                        AppSettings.Logger.Error("Attachment type different");
                        return;
                    }
                    objMailManipulator = new MailManipulator();

                    if (string.IsNullOrEmpty(objMail.m_strEMLFilePath))
                    {
                        string guid = System.Guid.NewGuid().ToString();
                        strEMLFilePath = destinationFolderPath.TrimEnd('\\') + "\\" + guid + ".eml";
                        blnConversionStatus = objMailManipulator.convertEmailItemToEml(ref objMail, strEMLFilePath, destinationFolderPath);

                    }
                    else
                        blnConversionStatus = objMailManipulator.convertEmailItemToEml(ref objMail, objMail.m_strEMLFilePath, destinationFolderPath);

                    if (blnConversionStatus)
                    {
                        string strActualFilePath = null;
                        if (string.IsNullOrEmpty(objMail.m_strEMLFilePath))
                        {
                            mBytesAttachments = System.IO.File.ReadAllBytes(strEMLFilePath);
                            strActualFilePath = strEMLFilePath;
                        }
                        else
                        {
                            mBytesAttachments = System.IO.File.ReadAllBytes(objMail.m_strEMLFilePath);
                            strActualFilePath = objMail.m_strEMLFilePath;
                        }
                        string mStrSubject = null;
                        if (string.IsNullOrEmpty(objMail.Subject))
                            mStrSubject = "No Subject";
                        else
                            mStrSubject = objMail.Subject;
                        mStrSubject = RemoveInvalidFileNameChars(mStrSubject);
                        string strTempOutputPath = destinationFolderPath.TrimEnd('\\') + "\\" + mStrSubject + ".msg";
                        objMsgConvertor.EmlToMsg(strActualFilePath, strTempOutputPath);

                        objChkEmail.AddFileAttachment(strTempOutputPath);
                        try
                        {
                            if (!string.IsNullOrEmpty(strTempOutputPath))
                                if (System.IO.File.Exists(strTempOutputPath))
                                    System.IO.File.Delete(strTempOutputPath);
                        }
                        catch
                        { }

                        strActualFilePath = null; strTempOutputPath = null;
                    }
                    try
                    {
                        if (!string.IsNullOrEmpty(strEMLFilePath))
                            if (System.IO.File.Exists(strEMLFilePath))
                                System.IO.File.Delete(strEMLFilePath);
                    }
                    catch
                    { }
                }
                else
                {
                    // A null or empty extension is used as is and adds nothing to the name; a
                    // non-empty one is sanitised.
                    string strExt = string.IsNullOrEmpty(objAttachment.Extension) ? objAttachment.Extension : RemoveInvalidFileNameChars(objAttachment.Extension);
                    string mstrFileName = null;
                    mstrFileName = GetFileNameWithoutExtension(objAttachment.FileName);
                    mstrFileName = RemoveInvalidFileNameChars(mstrFileName);
                    // File.Copy does not overwrite, so an existing file of the same name makes the
                    // copy throw, and the attachment is skipped through the catch.
                    string strTempOutputPath = destinationFolderPath.TrimEnd('\\') + "\\" + mstrFileName + strExt;
                    // In-memory bytes take priority; Attachment_Path is read only when AsArray is
                    // null.
                    if (objAttachment.AsArray != null)
                        System.IO.File.WriteAllBytes(strTempOutputPath, objAttachment.AsArray);
                    else
                        System.IO.File.Copy(objAttachment.Attachment_Path, strTempOutputPath);
                    objChkEmail.AddFileAttachment(strTempOutputPath);
                    try
                    {
                        if (!string.IsNullOrEmpty(strTempOutputPath))
                            if (System.IO.File.Exists(strTempOutputPath))
                                System.IO.File.Delete(strTempOutputPath);
                    }
                    catch
                    { }


                }

            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->AddEmbededAttachment :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            finally
            {
                objEmbeddedMessage = null;
                objMail = null;
                objMailManipulator = null;
            }
        }

        /// <summary>
        /// Returns the bytes to attach. Ordinary attachments give AsArray. An embedded Mail gives
        /// the contents of its EML file, which MailManipulator first writes to the Mail's own EML
        /// path or to a GUID file in destinationFolderPath. A GUID file is deleted afterwards.
        /// </summary>
        internal byte[] GetAttachmentBytes(Attachment objAttachment, string destinationFolderPath)
        {
            byte[] mBytesAttachments = new byte[255];
            object objEmbeddedMessage = null;
            Mail objMail = null;
            MailManipulator objMailManipulator = null;


            try
            {

                if (!objAttachment.IsEmbeded)
                {
                    mBytesAttachments = objAttachment.AsArray;
                }
                else
                {
                    objEmbeddedMessage = objAttachment.EmbeddedMessage;
                    if (objEmbeddedMessage != null)
                    {
                        string strEMLFilePath = null;
                        bool blnConversionStatus = false;
                        // The cast has no type check, so an embedded object of another type throws
                        // here and the catch logs it.
                        objMail = (Mail)objEmbeddedMessage;

                        objMailManipulator = new MailManipulator();

                        if (string.IsNullOrEmpty(objMail.m_strEMLFilePath))
                        {
                            string guid = System.Guid.NewGuid().ToString();
                            strEMLFilePath = destinationFolderPath.TrimEnd('\\') + "\\" + guid + ".eml";
                            blnConversionStatus = objMailManipulator.convertEmailItemToEml(ref objMail, strEMLFilePath, destinationFolderPath);

                        }
                        else
                            blnConversionStatus = objMailManipulator.convertEmailItemToEml(ref objMail, objMail.m_strEMLFilePath, destinationFolderPath);

                        if (blnConversionStatus)
                        {

                            if (string.IsNullOrEmpty(objMail.m_strEMLFilePath))
                                mBytesAttachments = System.IO.File.ReadAllBytes(strEMLFilePath);
                            else
                                mBytesAttachments = System.IO.File.ReadAllBytes(objMail.m_strEMLFilePath);

                        }
                        try
                        {
                            if (!string.IsNullOrEmpty(strEMLFilePath))
                                if (System.IO.File.Exists(strEMLFilePath))
                                    System.IO.File.Delete(strEMLFilePath);
                        }
                        catch
                        { }
                    }
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->GetAttachmentBytes :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            finally
            {
                objEmbeddedMessage = null;
                objMail = null;
                objMailManipulator = null;
            }
            return mBytesAttachments;
        }
        #endregion


        /// <summary>
        /// Builds an option string: the output location followed by one switch per display setting.
        /// Each switch appears in plain form when enabled and with :off when disabled. Headers add
        /// -rfcheaders only when enabled, -msg is always present, and -sattach follows the attach
        /// switch when attachments are saved. Example: all display flags true, saving off and
        /// location C:\o give C:\o -sender -rcpt -cc -date -attach -subject -images -msg
        /// -rfcheaders.
        /// </summary>
        internal string BuildConversionOptions(string strOPLocation, bool mail_Sender, bool mail_To, bool mail_CC, bool mail_showSubject, bool mail_sentrecieved, bool mail_showattachments, bool mail_showimages, bool mail_showHeaders, bool saveAttachmnts)
        {
            string strOptions = null;

            string showSender = null;
            string showTo = null;
            string showCC = null;
            string showDate = null;
            string showAttachment = null;
            string attachmentSaveStr = null;
            string showSubject = null;
            string showImages = null;
            string showHeader = null;

            try
            {

                if (!mail_Sender)
                {
                    showSender = "-sender:off";
                }
                else
                {
                    showSender = "-sender";
                }


                // for To, TO
                if (!mail_To)
                {
                    showTo = "-rcpt:off";
                }
                else
                {
                    showTo = "-rcpt";
                }


                if (!mail_CC)
                {
                    showCC = "-cc:off";
                }
                else
                {
                    showCC = "-cc";
                }

                if (!mail_sentrecieved)
                {
                    showDate = "-date:off";
                }
                else
                {
                    showDate = "-date";
                }

                if (!mail_showattachments)
                {
                    showAttachment = "-attach:off";
                }
                else
                {
                    showAttachment = "-attach";
                }

                // The leading space is included here because this text is joined to the attach
                // switch without a separator.
                if (saveAttachmnts)
                {
                    attachmentSaveStr = " -sattach";
                }
                else
                {
                    attachmentSaveStr = "";
                }
                if (!mail_showSubject)
                {
                    showSubject = "-subject:off";
                }
                else
                {
                    showSubject = "-subject";
                }


                if (!mail_showimages)
                {
                    showImages = "-images:off";
                }
                else
                {
                    showImages = "-images";
                }

                if (!mail_showHeaders)
                {
                    showHeader = "";
                }
                else
                {
                    showHeader = "-rfcheaders";
                }

                // With headers off, the string ends in -msg followed by spaces, which the Trim
                // below removes. A null location likewise leaves only a leading space, which is
                // also trimmed.
                strOptions = strOPLocation + " " + showSender + " " + showTo + " " + showCC + " " + showDate + " " + showAttachment + attachmentSaveStr + " " + showSubject + " " + showImages + " -msg " + showHeader;
                strOptions = strOptions.Trim();
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->GetOptionString :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            finally
            {
                showSender = null;
                showTo = null;
                showCC = null;
                showDate = null;
                showAttachment = null;
                showSubject = null;
                showImages = null;
                showHeader = null;
            }

            return strOptions;
        }

        /// <summary>
        /// Maps the appointment kind to display text; a value not listed returns null.
        /// </summary>
        internal string GetAppointmentTypeName(AppoinmentType appointmentType)
        {
            string strAppointmentTypeString = null;
            try
            {
                switch (appointmentType)
                {
                    case AppoinmentType.Appoinment:
                        strAppointmentTypeString = "Appoinment";
                        break;
                    case AppoinmentType.Reminder:
                        strAppointmentTypeString = "Reminder";
                        break;
                    case AppoinmentType.Anniversary:
                        strAppointmentTypeString = "Anniversary";
                        break;
                    case AppoinmentType.All_Day_Event:
                        strAppointmentTypeString = "All day event";
                        break;
                    case AppoinmentType.Meeting:
                        strAppointmentTypeString = "Meeting";
                        break;
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->GetAppointmentString :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            return strAppointmentTypeString;
        }

        /// <summary>
        /// Joins the file names of the given attachments with a comma and space, appending the
        /// Extension property when the name has none. It also rewrites each attachment's FileName
        /// in place with invalid characters replaced by underscores, so callers see the sanitised
        /// names afterwards. Null or empty input, or no named attachment, returns null.
        /// </summary>
        internal string GetAttachmentNames(System.Collections.ArrayList attachments)
        {
            string strAttachments = null;
            try
            {
                if (attachments != null && attachments.Count > 0)
                {
                    foreach (Attachment objAttachment in attachments)
                    {
                        if (objAttachment != null && !string.IsNullOrEmpty(objAttachment.FileName))
                        {
                            foreach (char invalidFileNameChar in System.IO.Path.GetInvalidFileNameChars())
                            {
                                objAttachment.FileName = objAttachment.FileName.Replace(invalidFileNameChar, '_');
                            }

                            // Example: a.pdf is listed as is, while a name b with Extension .txt
                            // is listed as b.txt.
                            if (Path.GetExtension(objAttachment.FileName) != null && Path.GetExtension(objAttachment.FileName) != "")
                                strAttachments = strAttachments + ", " + objAttachment.FileName;
                            else if (objAttachment.Extension != null)
                                strAttachments = strAttachments + ", " + objAttachment.FileName + objAttachment.Extension;
                            else
                                strAttachments = strAttachments + ", " + objAttachment.FileName;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(strAttachments))
                {
                    strAttachments = strAttachments.Trim();
                    // Each name was added after a comma, so the first entry starts with one; this
                    // removes it.
                    strAttachments = strAttachments.Trim(',');
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->GetAttachments :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            finally
            {
                attachments = null;
            }
            return strAttachments;
        }

        /// <summary>
        /// Maps 1, 2 and 3 to Tentative, Busy and Out of Office. Every other value, including 0 and
        /// negatives, reads as Free.
        /// </summary>
        internal string GetFreeBusyStatusName(int busyStatus)
        {

            switch (busyStatus.ToString())
            {
                case "1":
                    return "Tentative";
                case "2":
                    return "Busy";
                case "3":
                    return "Out of Office";
                default:
                    return "Free";
            }
        }

        /// <summary>
        /// 0, 1 and 2 map to Low, Normal and High; any other value returns null.
        /// </summary>
        internal string GetImportanceName(int importance)
        {
            string strImportanceString = null;
            try
            {
                switch (importance.ToString())
                {
                    case "0":
                        strImportanceString = "Low";
                        break;
                    case "1":
                        strImportanceString = "Normal";
                        break;
                    case "2":
                        strImportanceString = "High";
                        break;
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->GetImportanceString :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            return strImportanceString;
        }

        /// <summary>
        /// Expects the lower-cased full type name of a messaging item, in the same style as the
        /// type check in AddEmbeddedAttachment. The match is case-sensitive, and unknown names
        /// return null.
        /// </summary>
        internal string GetOutlookItemTypeName(string genericMailType)
        {

            switch (genericMailType)
            {
                case "torteza.sysmessagingitems.appointmentitem":
                    return "AppointmentItem";
                case "torteza.sysmessagingitems.contactitem":
                    return "ContactItem";
                case "torteza.sysmessagingitems.journalitem":
                    return "JournalItem";
                case "torteza.sysmessagingitems.mail":
                    return "MailItem";
                case "torteza.sysmessagingitems.noteitem":
                    return "StickyNoteItem";
                case "torteza.sysmessagingitems.taskitem":
                    return "TaskItem";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Appends one HTML row per property of each recurrence pattern present, labelled with
        /// display names from dict_PropertyDetails. Patterns are checked independently, so if
        /// several are set, the RepeatDates row appears once per pattern. A missing dictionary key
        /// throws KeyNotFoundException into the outer catch: rows already appended stay, and the
        /// rest are skipped.
        /// </summary>
        internal void AppendRecurrenceProperties(Recurrence objRecurrence, ref StringBuilder strbuild_Html, Dictionary<string, CalendarItemInfo> dict_PropertyDetails)
        {
            Custom objCustomRecurrence = null;
            Daily objDailyRecurrence = null;
            Monthly objMonthlyRecurrence = null;
            Weekly objWeeklyRecurrence = null;
            Yearly objYearlyRecurrence = null;

            try
            {
                if (objRecurrence != null)
                {
                    if (objRecurrence.CustomRecurrence != null)
                    {
                        objCustomRecurrence = objRecurrence.CustomRecurrence;
                        // AppendPropertyRow drops empty values, so only populated fields produce
                        // rows.
                        AppendPropertyRow(dict_PropertyDetails["Duration"].DisplayName, objCustomRecurrence.Duration, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["RepeatEndDates"].DisplayName, objCustomRecurrence.RepeatEndDates, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["RepeatStartDates"].DisplayName, objCustomRecurrence.RepeatStartDates, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["RepeatDates"].DisplayName, objRecurrence.RepeatDates, ref strbuild_Html);
                    }
                    if (objRecurrence.DailyRecurrence != null)
                    {
                        objDailyRecurrence = objRecurrence.DailyRecurrence;
                        AppendPropertyRow(dict_PropertyDetails["Interval"].DisplayName, objDailyRecurrence.Interval, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["NoEndDate"].DisplayName, objDailyRecurrence.NoEndDate, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["Occurrence"].DisplayName, objDailyRecurrence.Occurrence, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["RepeatforUnit"].DisplayName, objDailyRecurrence.RepeatforUnit, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["RepeatDates"].DisplayName, objRecurrence.RepeatDates, ref strbuild_Html);
                    }
                    if (objRecurrence.MonthlyRecurrence != null)
                    {
                        objMonthlyRecurrence = objRecurrence.MonthlyRecurrence;
                        AppendPropertyRow(dict_PropertyDetails["DayOfMonth"].DisplayName, objMonthlyRecurrence.DayOfMonth, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["Interval"].DisplayName, objMonthlyRecurrence.Interval, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["NoEndDate"].DisplayName, objMonthlyRecurrence.NoEndDate, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["Occurrence"].DisplayName, objMonthlyRecurrence.Occurrence, ref strbuild_Html);
                        // Enum values are shown by their member names through ToString.
                        AppendPropertyRow(dict_PropertyDetails["RecSubType"].DisplayName, objMonthlyRecurrence.RecSubType.ToString(), ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["RepeatforUnit"].DisplayName, objMonthlyRecurrence.RepeatforUnit, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["Week_Day"].DisplayName, objMonthlyRecurrence.Week_Day, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["RepeatDates"].DisplayName, objRecurrence.RepeatDates, ref strbuild_Html);
                    }
                    if (objRecurrence.MoveRecurrence != null)
                    {
                        MoveRecurrence objMoveRecurrence = objRecurrence.MoveRecurrence;
                        AppendPropertyRow(dict_PropertyDetails["MoveRecurrence"].DisplayName, objMoveRecurrence.ToString(), ref strbuild_Html);
                    }
                    if (objRecurrence.WeeklyRecurrence != null)
                    {
                        objWeeklyRecurrence = objRecurrence.WeeklyRecurrence;
                        AppendPropertyRow(dict_PropertyDetails["Interval"].DisplayName, objWeeklyRecurrence.Interval, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["NoEndDate"].DisplayName, objWeeklyRecurrence.NoEndDate, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["Occurrence"].DisplayName, objWeeklyRecurrence.Occurrence, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["RepeatforUnit"].DisplayName, objWeeklyRecurrence.RepeatforUnit, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["WeekDays"].DisplayName, objWeeklyRecurrence.WeekDays, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["RepeatDates"].DisplayName, objRecurrence.RepeatDates, ref strbuild_Html);
                    }
                    if (objRecurrence.YearlyRecurrence != null)
                    {
                        objYearlyRecurrence = objRecurrence.YearlyRecurrence;
                        AppendPropertyRow(dict_PropertyDetails["DayOfMonth"].DisplayName, objYearlyRecurrence.DayOfMonth, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["Interval"].DisplayName, objYearlyRecurrence.Interval, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["MonthOfYearEnum"].DisplayName, objYearlyRecurrence.MonthOfYearEnum.ToString(), ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["NoEndDate"].DisplayName, objYearlyRecurrence.NoEndDate, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["Occurrence"].DisplayName, objYearlyRecurrence.Occurrence, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["RecSubType"].DisplayName, objYearlyRecurrence.RecSubType.ToString(), ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["RepeatforUnit"].DisplayName, objYearlyRecurrence.RepeatforUnit, ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["WeekDaysEnum"].DisplayName, objYearlyRecurrence.WeekDaysEnum.ToString(), ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["WeekEnum"].DisplayName, objYearlyRecurrence.WeekEnum.ToString(), ref strbuild_Html);
                        AppendPropertyRow(dict_PropertyDetails["RepeatDates"].DisplayName, objRecurrence.RepeatDates, ref strbuild_Html);
                    }
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->AppendRecurrenceProperties :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            finally
            {
                objRecurrence = null;
                objCustomRecurrence = null;
                objDailyRecurrence = null;
                objMonthlyRecurrence = null;
                objWeeklyRecurrence = null;
                objYearlyRecurrence = null;
                dict_PropertyDetails = null;
            }
        }

        /// <summary>
        /// 0 to 4 map to Daily, Weekly, Monthly, Yearly and Custom; any other value falls through
        /// to null.
        /// </summary>
        internal string GetRecurrenceTypeName(int recurrenceType)
        {
            try
            {
                switch (recurrenceType.ToString())
                {
                    case "0":
                        return "Daily";
                    case "1":
                        return "Weekly";
                    case "2":
                        return "Monthly";
                    case "3":
                        return "Yearly";
                    case "4":
                        return "Custom";
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->GetRecurrenceTypeString :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Opens the document with html and head tags, links the stylesheet only if the file exists
        /// on disk, and closes the head. No table is opened here, while AddHtmlFooter closes one,
        /// so callers must append the opening table tag in between.
        /// </summary>
        internal void AddHtmlHeader(string cssPath, ref StringBuilder strbuild_Html)
        {
            try
            {
                strbuild_Html.Append("<html>");
                strbuild_Html.Append("<head>");
                if (!string.IsNullOrEmpty(cssPath))
                {
                    if (File.Exists(cssPath))
                    {
                        // The file path is used as the href exactly as given.
                        strbuild_Html.Append("<link rel='stylesheet' type='text/css' href='" + cssPath + "'>");
                    }
                }
                strbuild_Html.Append("</head>");
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->AddHtmlHeaderDetails :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Closes the table and the document, so it must come after AddHtmlHeader and the rows.
        /// </summary>
        internal void AddHtmlFooter(ref StringBuilder strbuild_Html)
        {
            try
            {
                strbuild_Html.Append("</table>");
                strbuild_Html.Append("</html>");
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->AddHtmlFooterDetails :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Appends a row of two cells, the bold name and the value, when the value is non-null and
        /// its text is non-empty. The name is always HTML-encoded, and the value is too unless
        /// blnIsHtml is set. Example: name A&amp;B and value 5 give &lt;tr&gt;&lt;td
        /// nowrap&gt;&lt;B&gt;A&amp;amp;B&lt;/B&gt;&lt;/td&gt;&lt;td&gt;5&lt;/td&gt;&lt;/tr&gt;.
        /// DateTime.MinValue counts as empty and produces no row.
        /// </summary>
        internal void AppendPropertyRow(string strPropertyName, object fieldValue, ref StringBuilder strbuild_Html, bool blnIsHtml = false)
        {
            try
            {
                if (fieldValue != null && !string.IsNullOrEmpty(fieldValue.ToString()))
                {
                    string strFieldValue = null;
                    if (fieldValue != null)
                    {
                        // Checked by type name on the boxed value. DateTime values go through
                        // GetDateTimeValue, which gives null for MinValue.
                        if (fieldValue.GetType().Name.Equals("DateTime"))
                        {
                            fieldValue = GetDateTimeValue((DateTime)fieldValue);
                        }
                    }

                    if (fieldValue != null && !string.IsNullOrEmpty(fieldValue.ToString()))
                    {
                        strFieldValue = fieldValue.ToString();
                    }
                    if (!string.IsNullOrEmpty(strFieldValue))
                    {
                        strbuild_Html.Append("<tr>");
                        // With blnIsHtml set, the value is inserted as markup without escaping.
                        strFieldValue = "<td nowrap><B>" + System.Net.WebUtility.HtmlEncode(strPropertyName) + "</B></td><td>" + (blnIsHtml ? strFieldValue : System.Net.WebUtility.HtmlEncode(strFieldValue)) + "</td>";
                        strbuild_Html.Append(strFieldValue);
                        strbuild_Html.Append("</tr>");
                    }
                }
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("Methods->AppendPropertyNameAndValue :: ", ex);
                AppSettings.Logger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                strPropertyName = null;
                fieldValue = null;
            }
        }

        /// <summary>
        /// Returns null for DateTime.MinValue, which the row builder treats as no value; otherwise
        /// returns the current culture's default text form.
        /// </summary>
        internal string GetDateTimeValue(DateTime dtVal)
        {
            string strDateString = null;
            try
            {
                if (dtVal == DateTime.MinValue)
                {
                    strDateString = null;
                }
                else
                {
                    strDateString = Convert.ToString(dtVal);
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->GetDateTimeValue :: " + e.Message);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            return strDateString;
        }

        /// <summary>
        /// Reads a public property by name through reflection, returning null when it does not
        /// exist. A Duration value is treated as whole minutes and returned as a TimeSpan: 90 gives
        /// 01:30:00. If parsing fails, the raw value is returned, because it was assigned before
        /// the parse.
        /// </summary>
        internal object GetFieldValue(object objItem, string strPropertyName)
        {
            object objRetValue = null;
            try
            {
                Type objType = objItem.GetType();
                if (objType.GetProperty(strPropertyName) != null)
                {
                    objRetValue = objType.GetProperty(strPropertyName).GetValue(objItem, null);
                    if (strPropertyName == "Duration" && objRetValue != null)
                    {
                        int timeInMinutes = int.Parse(objRetValue.ToString());
                        TimeSpan objTimeSpan = TimeSpan.FromMinutes(timeInMinutes);
                        objRetValue = objTimeSpan;
                    }
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->GetFieldValue :: ", e);
                AppSettings.Logger.Error("StackTrace ::" + e.StackTrace);
            }
            return objRetValue;
        }

        /// <summary>
        /// Uses a Windows Forms RichTextBox to turn RTF into plain text. If loading fails, the
        /// original RTF string is returned.
        /// </summary>
        internal string ConvertRtfToPlainText(string Rtf)
        {
            string plainText = Rtf;
            System.Windows.Forms.RichTextBox rtBox = null;

            try
            {
                rtBox = new System.Windows.Forms.RichTextBox();
                rtBox.Rtf = Rtf;
                plainText = rtBox.Text;
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->GetPlainTextFromRtfScript :: ", e);
                AppSettings.Logger.Error("StackTrace ::" + e.StackTrace);
            }
            finally
            {
                rtBox = null;
            }
            return plainText;


        }

        /// <summary>
        /// Appends one row per non-null custom property, using the key as the label. Keys are
        /// copied into a string array first, so a non-string key throws InvalidCastException and no
        /// rows are added. Hashtable order is unspecified, so the rows follow no defined order.
        /// </summary>
        internal void AppendCustomProperties(System.Collections.Hashtable hashTableCustomProperties, ref StringBuilder strbuild_Html)
        {
            string[] keys = null;
            object value = null;

            try
            {

                if (hashTableCustomProperties != null && hashTableCustomProperties.Count > 0)
                {
                    keys = new string[hashTableCustomProperties.Count];
                    hashTableCustomProperties.Keys.CopyTo(keys, 0);

                    for (int i = 0; i < keys.Length; i++)
                    {
                        try
                        {
                            // A failing row is logged, and the loop moves on to the next key.
                            value = hashTableCustomProperties[keys[i]];

                            if (value != null)
                            {
                                AppendPropertyRow(keys[i], value, ref strbuild_Html);

                            }
                        }
                        catch (Exception e)
                        {
                            AppSettings.Logger.Error("Methods->AppendCustomProperties :: while appending custom property", e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->AppendCustomProperties :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            finally
            {
                hashTableCustomProperties = null;
                keys = null;
                value = null;
            }
        }
        /// <summary>
        /// Converts RTF to HTML with the Itenso RTF interpreter at full conversion scope. Null or
        /// empty input, or a parse failure, returns null.
        /// </summary>
        internal string ConvertRtfToHtml(string rtfStr)
        {

            IRtfDocument doc = null;
            RtfHtmlConvertSettings settings = null;
            RtfHtmlConverter converter = null;
            string output = null;
            try
            {
                if (!string.IsNullOrEmpty(rtfStr))
                {
                    rtfStr = rtfStr.Replace("\0", "");
                    doc = RtfInterpreterTool.BuildDoc(rtfStr);
                    settings = new RtfHtmlConvertSettings();
                    settings.ConvertScope = RtfHtmlConvertScope.All;

                    converter = new RtfHtmlConverter(doc, settings);
                    output = converter.Convert();
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->ConvertRtfToHtml :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            finally
            {
                doc = null;
                settings = null;
                converter = null;
                rtfStr = null;
            }
            return output;
        }

        /// <summary>
        /// Reads property display settings from an encrypted XML file. FileProtection decrypts it,
        /// and each Property element carrying all three configured attributes becomes an entry
        /// keyed by its property name. The dictionary is never null: a missing file or any error
        /// yields whatever was collected so far, possibly nothing.
        /// </summary>
        internal Dictionary<string, CalendarItemInfo> GetPropertyDetailsFromXml(string xmlFilePath)
        {
            XmlDocument dom = null;
            Dictionary<string, CalendarItemInfo> PropertyNameList = new Dictionary<string, CalendarItemInfo>();
            bool blnValueForPropertySelected = true;
            try
            {
                if (File.Exists(xmlFilePath))
                {
                    FileProtection objFileProtection = new FileProtection();
                    string strXMLEncString = objFileProtection.DecryptXMLFile(xmlFilePath);

                    if (!string.IsNullOrEmpty(strXMLEncString))
                    {
                        dom = new XmlDocument();
                        // Clearing XmlResolver stops the parser from fetching external resources
                        // the document refers to.
                        dom.XmlResolver = null;
                        dom.LoadXml(strXMLEncString);
                        XmlNodeList objPropertyNodeList = dom.GetElementsByTagName("Property");
                        if (objPropertyNodeList != null && objPropertyNodeList.Count > 0)
                        {
                            foreach (XmlNode objProperty in objPropertyNodeList)
                            {
                                try
                                {
                                    // Elements missing any of the three attributes are skipped
                                    // without a log entry.
                                    if (objProperty.Attributes[AppSettings.PropertyNameAttribute] != null
                                        && objProperty.Attributes[AppSettings.DisplayNameAttribute] != null
                                        && objProperty.Attributes[AppSettings.SelectedAttribute] != null)
                                    {
                                        CalendarItemInfo objPropertyDetails = new CalendarItemInfo();
                                        objPropertyDetails.PropertyName = objProperty.Attributes[AppSettings.PropertyNameAttribute].Value;
                                        objPropertyDetails.DisplayName = objProperty.Attributes[AppSettings.DisplayNameAttribute].Value;
                                        // TryParse sets the flag to false when the text is not
                                        // true or false in any letter case, so an unreadable value
                                        // means not selected.
                                        bool.TryParse(objProperty.Attributes[AppSettings.SelectedAttribute].Value, out blnValueForPropertySelected);
                                        objPropertyDetails.IsSelected = blnValueForPropertySelected;
                                        // The first element for a property name wins; later
                                        // duplicates are ignored.
                                        if (!PropertyNameList.ContainsKey(objProperty.Attributes[AppSettings.PropertyNameAttribute].Value))
                                        {
                                            PropertyNameList.Add(objProperty.Attributes[AppSettings.PropertyNameAttribute].Value, objPropertyDetails);
                                        }
                                        objPropertyDetails = null;
                                    }
                                }
                                catch (Exception)
                                {
                                    AppSettings.Logger.Error("Methods->GetPropertyDetailsFromXMLFile :: while reading property from xml file");
                                }
                            }
                        }
                    }
                }
                else
                {
                    AppSettings.Logger.Error("Methods->GetPropertyDetailsFromXMLFile :: " + AppSettings.FileNotFoundMessage + " at location " + xmlFilePath);
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->GetPropertyDetailsFromXMLFile :: ", e);
                AppSettings.Logger.Error("StackTrace :: " + e.StackTrace);
            }
            return PropertyNameList;
        }

        /// <summary>
        /// Like ValidateParameters, with a fourth required value: the temporary storage folder. All
        /// four are checked, and each missing one is logged.
        /// </summary>
        internal bool ValidateExtendedParameters(string strDestinationFolderPath, string strPreferredFileName, GenericMessageItem objMsgItem, string strTempStorageFolderPath)
        {
            bool blnIsValidParameters = true;

            try
            {
                if (string.IsNullOrEmpty(strDestinationFolderPath))
                {
                    AppSettings.Logger.Error("Methods->ValidateParameters :: " + AppSettings.EmptyDestinationMessage);
                    blnIsValidParameters = false;
                }
                if (string.IsNullOrEmpty(strPreferredFileName))
                {
                    AppSettings.Logger.Error("Methods->ValidateParameters :: " + AppSettings.EmptyFileNameMessage);
                    blnIsValidParameters = false;
                }
                if (objMsgItem == null)
                {
                    AppSettings.Logger.Error("Methods->ValidateParameters :: " + AppSettings.NullGenericItemMessage);
                    blnIsValidParameters = false;
                }
                if (string.IsNullOrEmpty(strTempStorageFolderPath))
                {
                    AppSettings.Logger.Error("Methods->ValidateParameters :: " + AppSettings.EmptyCreatorEmailMessage);
                    blnIsValidParameters = false;
                }
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("Methods->ValidateParameters :: ", ex);
                AppSettings.Logger.Error("Stack Trace :: " + ex.StackTrace);
            }
            finally
            {
                strDestinationFolderPath = null;
                strPreferredFileName = null;
                objMsgItem = null;
                strTempStorageFolderPath = null;
            }
            return blnIsValidParameters;
        }

        /// <summary>
        /// Returns destinationFolder combined with folderName, creating the folder if missing.
        /// isCreated is true whenever the folder exists afterwards, not only when it was made now.
        /// Any IO error during creation returns null with isCreated false, and only disk-full
        /// errors raise LowDiskSpace.
        /// </summary>
        internal string CreateFolder(string destinationFolder, string folderName, out bool isCreated)
        {
            string tempFolderPath = null;
            isCreated = false;
            try
            {
                // Path.Combine inserts a separator as needed, and a rooted folderName replaces
                // destinationFolder entirely.
                string strFolderPath = System.IO.Path.Combine(destinationFolder, folderName);

                if (!System.IO.Directory.Exists(strFolderPath))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(strFolderPath);
                        tempFolderPath = strFolderPath;
                        isCreated = true;
                    }
                    catch (IOException ioEx)
                    {
                        if (ioEx.Message.Contains("There is not enough space on the disk"))
                        {
                            RaiseLowDiskSpace();
                        }
                    }

                }
                else
                {
                    tempFolderPath = strFolderPath;
                    isCreated = true;
                }
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("Methods->CreateFolder :: ", ex);
                AppSettings.Logger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                destinationFolder = null;
                folderName = null;
            }


            return tempFolderPath;
        }

        /// <summary>
        /// Returns the folder of the executing assembly, which is the one holding this code and not
        /// necessarily the host executable. If the lookup throws, the initial literal text is
        /// returned instead of a folder.
        /// </summary>
        internal string GetApplicationPath()
        {
            string DllStoredPath = "getApplicationPath";
            try
            {
                DllStoredPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->getApplicationPath :: " + e.Message);
                AppSettings.Logger.Error("Stack Strace :: " + e.StackTrace);
            }
            return DllStoredPath;
        }

        /// <summary>
        /// Returns true when the file is gone afterwards, including for an empty path or a file
        /// that was already absent. Returns false only when File.Delete throws, for example on a
        /// locked file or missing permission.
        /// </summary>
        internal bool DeleteFile(string attachmentTempPath)
        {
            bool blnIsAttachmentDeleted = false;
            try
            {
                if (!string.IsNullOrEmpty(attachmentTempPath))
                {
                    if (File.Exists(attachmentTempPath))
                    {
                        File.Delete(attachmentTempPath);
                        blnIsAttachmentDeleted = true;
                    }
                    else
                    {
                        blnIsAttachmentDeleted = true;
                    }
                }
                else
                {
                    blnIsAttachmentDeleted = true;
                }
            }
            catch (Exception e)
            {
                AppSettings.Logger.Error("Methods->DeleteFile :: ", e);
                AppSettings.Logger.Error("StackTrace ::" + e.StackTrace);
            }
            finally
            {
                attachmentTempPath = null;
            }
            return blnIsAttachmentDeleted;
        }

        #endregion

        #endregion

        #endregion

    }
}
