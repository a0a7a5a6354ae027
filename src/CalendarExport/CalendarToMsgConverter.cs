/*
 * Turns one calendar appointment into a .msg file by rendering its configured fields as an HTML
 * table, writing a temporary EML with that body and the item's attachments, and converting the EML
 * through MailExportHelper. The constructor loads the field table from an XML file and relays the
 * helper's low-disk event as FullInfoRequested. SaveCalendar is the entry point: it stores the
 * premium flag that the private methods read, runs an optional space check, then calls
 * CreateAndSaveToMsg. If the first save fails, a retry builds a destination path that may be
 * shortened and converts again, raising FileNameChanged when a shortened path succeeds.
 * DiskSpaceState is static state shared with the helper, read and written here on each call.
 */
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using log4net;
using MailExport;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CalendarExport
{
    /// <summary>
    /// Each instance owns one MailExportHelper and one field table, both set up once in the
    /// constructor and reused by every SaveCalendar call.
    /// </summary>
    internal class CalendarToMsgConverter
    {
        public const string ConverterName = "CalendarToMSGConverter";

        /// <summary>
        /// Handlers take no arguments; the event only signals that the helper reported low disk
        /// space.
        /// </summary>
        public delegate void FullInfoHandler();
        public event FullInfoHandler FullInfoRequested;

        /// <summary>
        /// Overwritten at the start of each SaveCalendar call and passed to both SaveMailAsMsg and
        /// ConvertEmlToMsg, so it is false until the first call.
        /// </summary>
        Boolean bEnablePremiumFlag = false;
        /// <summary>
        /// Raised only after a successful retry whose output path was shortened, carrying the
        /// intended and the actual file names.
        /// </summary>
        public event ExportFileNameChanged FileNameChanged;
        MailExportHelper objExportHelper = null;
        /// <summary>
        /// Field configuration keyed by string; each CalendarItemInfo gives a property name, a
        /// display name and an IsSelected flag that decide which rows are rendered.
        /// </summary>
        Dictionary<string, CalendarItemInfo> _objFieldProps = null;

        public CalendarToMsgConverter()
        {
            // Failures here are logged, not thrown. If the helper cannot be built it stays null
            // and every later call fails inside its own catch and returns false or null.
            try
            {
                // Configures log4net from the application configuration file, and does so again
                // for every new instance.
                log4net.Config.XmlConfigurator.Configure();
                objExportHelper = new MailExportHelper();
                objExportHelper.LowDiskSpace += new MailExportHelper.LowDiskSpaceHandler(objExportHelper_LowDiskSpace);
                _objFieldProps = new Dictionary<string, CalendarItemInfo>();
                // The path is the application path plus "\XML\" plus the configured file name. If
                // loading throws, the empty dictionary from the previous line remains and no field
                // rows are rendered.
                _objFieldProps = objExportHelper.GetPropertyDetailsFromXml(objExportHelper.GetApplicationPath() + "\\XML\\" + AppSettings.strFILENAME_XML_FILEINFO);
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("CalendarToMSGConverter->CalendarToMSGConverter :: ", ex);
                AppSettings.Logger.Error(" StackTrace:: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Exceptions thrown by FullInfoRequested subscribers are logged here and do not reach the
        /// helper that raised the event.
        /// </summary>
        void objExportHelper_LowDiskSpace()
        {
            try
            {
                // With no subscribers the low-space signal is dropped.
                if (FullInfoRequested != null)
                    FullInfoRequested();
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("CalendarToMSGConverter->objMethods_eDriveFullInfo :: ", ex);
                AppSettings.Logger.Error(" StackTrace:: " + ex.StackTrace);
            }

        }

        /// <summary>
        /// Method to Save Calendar to .Msg Format
        /// </summary>
        /// <param name="objCreateParams">Parameters holding the item, the destination and the temporary storage paths</param>
        /// <param name="szRetryFilePath">Output file path of the retry, which runs when the first save fails</param>
        /// <param name="bEnablePremium">Premium Flag to be passed from Calling application</param>
        /// <returns>True when the message file was saved</returns>
        internal Boolean SaveCalendar(CreateParams objCreateParams, out string szRetryFilePath, Boolean bEnablePremium)
        {
            Boolean blnRetValue = false;
            bEnablePremiumFlag = bEnablePremium;          
            szRetryFilePath = null;

            try
            {
                // The space check runs only in premium mode. The cast assumes an AppointmentItem;
                // any other item type throws, which is logged, and the method returns false.
                if (bEnablePremiumFlag)
                    objExportHelper.CheckMinimumSpaceAvailable(objCreateParams.DestinationFolderPath, ((AppointmentItem)objCreateParams.objGenericMsgItem).Size);

                // DiskSpaceState.IsLowSpace is shared state that the space check can set. While
                // it is set, no file is written and the method returns false. It is cleared on
                // every call that gets this far, so one skipped item does not block the next one.
                if (!DiskSpaceState.IsLowSpace)
                    blnRetValue = CreateAndSaveToMsg(objCreateParams, out szRetryFilePath);

                DiskSpaceState.IsLowSpace = false;
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("CalendarToMSGConverter->SaveCalendar :: ", ex);
                AppSettings.Logger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
                // Clearing the parameter affects only this local copy of the reference; the
                // caller's object is untouched.
                objCreateParams = null;
            }

            return blnRetValue;
        }


        /// <summary>
        /// Returns false at the first failed step: validation, HTML rendering, temp folder, EML
        /// creation, or both save attempts. Exceptions are logged and also give false unless the
        /// result was already set to true.
        /// </summary>
        private Boolean CreateAndSaveToMsg(CreateParams objCreateParams, out string szRetryFilePath)
        {
            Boolean blnRetValue = false;
            Boolean blnIsValidParameters = false;
            string szOutputFilePath = null;
            Boolean blnEmlFolderCreated = false;
            string szEmlFolderPath = null;
            string szEmlFilePath = null;
            Boolean blnEmlCreated = false;
            Boolean blnIsShortPath = false;
            szRetryFilePath = null;

            try
            {               
                blnIsValidParameters =
                    objExportHelper.ValidateExtendedParameters(objCreateParams.DestinationFolderPath, objCreateParams.DestinationFileNameWithoutExtension, objCreateParams.objGenericMsgItem, objCreateParams.TempStorageFolderPath);
                // The destination folder is recorded in shared state before validity is checked,
                // so even rejected items update it.
                DiskSpaceState.szCalendarPath = objCreateParams.DestinationFolderPath;
                if (!blnIsValidParameters)
                {
                    return blnRetValue;
                }

                // The cleaned name is written back into the caller's CreateParams object, so the
                // caller sees the changed name afterwards.
                objCreateParams.DestinationFileNameWithoutExtension = objExportHelper.RemoveInvalidFileNameChars(objCreateParams.DestinationFileNameWithoutExtension);

                string szHtmlMsgBody = GetPropertiesInHtmlFormat(((AppointmentItem)objCreateParams.objGenericMsgItem), objCreateParams.CssStyleSheetFilePath);

                // An empty or null body means rendering failed; GetPropertiesInHtmlFormat returns
                // null when it catches an exception.
                if (string.IsNullOrEmpty(szHtmlMsgBody))
                {
                    AppSettings.Logger.Error("CalendarToMSGConverter->convertCalToMSG :: " 
                        + AppSettings.NULLVALUEREPLACINGHTML);
                    return blnRetValue;
                }

                szEmlFolderPath = objExportHelper.CreateTempEmlFolder(objCreateParams.TempStorageFolderPath, out blnEmlFolderCreated);

                if (!blnEmlFolderCreated)
                {
                    AppSettings.Logger.Error("CalendarToMSGConverter->convertCalToMSG :: "
                        + AppSettings.ERRORCREATINGEMLFOLDER + "Eml Folder Path: '" + objCreateParams.TempStorageFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + AppSettings.TempEmlFolderName +  "'");
                    return blnRetValue;
                }

                try
                {
                    // The HTML-body EML is tried first. The plain CreateTempEmlFile fallback runs
                    // only if that call throws and blnEmlCreated is still false; if the fallback
                    // also throws, the outer catch logs it.
                    szEmlFilePath =
                    objExportHelper.CreateTempEmlFileWithHtmlBody(szHtmlMsgBody, objCreateParams.objGenericMsgItem.Attachments,
                    objCreateParams.TempStorageFolderPath, szEmlFolderPath, objCreateParams.DestinationFileNameWithoutExtension, out blnEmlCreated);
                }
                catch 
                {
                    if (!blnEmlCreated)
                    {
                        szEmlFilePath =
                            objExportHelper.CreateTempEmlFile(szHtmlMsgBody, objCreateParams.objGenericMsgItem.Attachments,
                            objCreateParams.TempStorageFolderPath, szEmlFolderPath, objCreateParams.DestinationFileNameWithoutExtension, out blnEmlCreated, false);
                    }
                }
            
                if (!blnEmlCreated)
                {
                    AppSettings.Logger.Error("CalendarToMSGConverter->convertCalToMSG :: "
                        + AppSettings.ERRORCREATINGEMLFILE + "Eml File Path: " + objCreateParams.TempStorageFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + AppSettings.TempEmlFolderName + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".eml");
                    return blnRetValue;
                }

               
                // On this first attempt szOutputFilePath is still null, since nothing has assigned
                // it since its declaration.
                blnRetValue =
                    objExportHelper.SaveMailAsMsg(szEmlFilePath, objCreateParams.TempStorageFolderPath, szOutputFilePath, bEnablePremiumFlag);

                if (!blnRetValue)
                {
                    // The retry validates again without the temp folder and cleans the file name
                    // again before building the path.
                    Boolean bResult = objExportHelper.ValidateParameters(objCreateParams.DestinationFolderPath, objCreateParams.DestinationFileNameWithoutExtension, objCreateParams.objGenericMsgItem);
                    if (!bResult)
                    {
                        return blnRetValue;
                    }

                    objCreateParams.DestinationFileNameWithoutExtension = objExportHelper.RemoveInvalidFileNameChars(objCreateParams.DestinationFileNameWithoutExtension);
                    blnIsShortPath = false;
                    // blnIsShortPath is reset and then set by ShortenPathIfLong. It becomes true only
                    // when the path was actually changed, and that drives the rename notification
                    // below.
                    szOutputFilePath = objExportHelper.ShortenPathIfLong(objCreateParams.ShortFolderPath, objCreateParams.DestinationFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + AppSettings.MsgExtension, blnIsShortPath, out blnIsShortPath);
                   
                    // ConvertEmlToMsg receives the path by ref and may change it; the value left
                    // after the call is what is reported as the retry path and as the changed
                    // name.
                    blnRetValue = objExportHelper.ConvertEmlToMsg(szEmlFilePath, ref szOutputFilePath, bEnablePremiumFlag);
                   
                    // szRetryFilePath receives the output path of the retry, even when the retry fails.
                    szRetryFilePath = szOutputFilePath;
                }
                // blnIsShortPath is only set inside the retry branch, so this notification fires
                // only when the retry succeeded on a shortened path. The non-short-circuit & gives
                // the same result as && because both operands are plain booleans.
                if (blnIsShortPath & blnRetValue)
                {
                    ExportFileInfo objInfo = new ExportFileInfo();
                    // Rebuilt the same way as the unshortened target passed to ShortenPathIfLong,
                    // so subscribers can map the intended name to the file actually written.
                    objInfo.OriginalFileName = objCreateParams.DestinationFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + AppSettings.MsgExtension;
                    objInfo.ChangedFileName = szOutputFilePath;
                    if (FileNameChanged != null)
                    {
                        FileNameChanged(objInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("CalendarToMSGConverter->convertCalToMSG :: ", ex);
                AppSettings.Logger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                // The temporary EML is deleted on every path, including early returns and exceptions.
                objExportHelper.DeleteFile(szEmlFilePath);
                objCreateParams = null;
                szOutputFilePath = null;
                szEmlFolderPath = null;
                szEmlFilePath = null;
            }
            // If a FileNameChanged handler throws, the exception is logged but the true result
            // already set is still returned.
            return blnRetValue;
        }


        /// <summary>
        /// To Get the Properties in a HTML Format
        /// </summary>
        /// <param name="objAppointmentItem">Object which is holding the values in corresponding properties</param>
        /// <param name="szCssStyleSheetFilePath">Style Sheet Path</param>
        /// <returns>Calendar Content</returns>
        private string GetPropertiesInHtmlFormat(AppointmentItem objAppointmentItem, string szCssStyleSheetFilePath)
        {
            // Builds the page in this order: helper header, subject heading, table rows for
            // selected fields, helper footer.
            StringBuilder sbContent = new StringBuilder();

            StringReader objReader = null;
            StringWriter objWriter = null;
            try
            {
                objExportHelper.AddHtmlHeader(szCssStyleSheetFilePath, ref sbContent);

                // The subject is HTML-encoded, so its text shows as written.
                sbContent.Append("<h1 align=center>" + System.Net.WebUtility.HtmlEncode(objAppointmentItem.Subject) + "</h1>");
                sbContent.Append("<table border=1 align=center>");

                // Rows follow the enumeration order of the dictionary. Only entries flagged
                // IsSelected are rendered.
                if (_objFieldProps != null && _objFieldProps.Count > 0)
                {
                    // Each field is handled in its own try/catch inside
                    // AppendPropertyNameAndValueInHtmlFormat, so one failing field is logged and
                    // the remaining rows are still added.
                    foreach (KeyValuePair<string, CalendarItemInfo> item in _objFieldProps)
                    {
                        if (item.Value.IsSelected)
                        { 
                            AppendPropertyNameAndValueInHtmlFormat(objAppointmentItem, item.Value, ref sbContent); 
                        }
                    }
                }
                
                objExportHelper.AddHtmlFooter(ref sbContent);

                objReader = new StringReader(sbContent.ToString());
                objWriter = new StringWriter();

                // ReadToEnd consumes all remaining text, so this loop runs at most once. The
                // result is the whole HTML with one "<br>" appended, for example "<html>…</html>"
                // becomes "<html>…</html><br>".
                while (objReader.Peek() > -1)
                {
                    string szRecentLine = objReader.ReadToEnd();
                    objWriter.Write(szRecentLine + "<br>");
                }
                // The finally block still closes the reader and writer after this value has been
                // taken.
                return objWriter.GetStringBuilder().ToString();
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("CalendarToMSGConverter->GetPropertiesInHtmlFormat :: ", ex);
                AppSettings.Logger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                sbContent = null;
                objAppointmentItem = null;

                if (objReader != null)
                {
                    objReader.Close();
                    objReader = null;
                }

                if (objWriter != null)
                {
                    objWriter.Close();
                    objWriter = null;
                }
            }
            // Reached only after an exception; the null tells CreateAndSaveToMsg to stop without
            // writing a file.
            return null;
        }


        /// <summary>
        /// Method to append the property Name and Value in Html format
        /// </summary>
        /// <param name="objAppointmentItem">Object which is holding the values in corresponding properties</param>
        /// <param name="objFieldProps">Obj field properties</param>
        /// <param name="sbContent">Output String builder</param>
        private void AppendPropertyNameAndValueInHtmlFormat(AppointmentItem objAppointmentItem, CalendarItemInfo objFieldProps, ref StringBuilder sbContent)
        {
            // Mapped cases put a string in szValue and set blnConvert so that one row is appended
            // after the switch. The recurrence object and the default case write their own rows
            // instead.
            string szValue = null;
            bool blnConvert = false;
            bool blnIsHtml = false;
            object objValue = null;
          
            try
            {
                // The lowered name is matched against all-lowercase case labels, so "RTFBody" in
                // the XML reaches the "rtfbody" case. A label spelled differently from the
                // configured name never matches and the field falls to the default case.
                string szfieldname = objFieldProps.PropertyName.ToLower();

                switch (szfieldname)
                {
                    case "rtfbody":

                        // The HTML conversion is preferred and flagged as HTML for the row. An
                        // empty result falls back to the plain-text conversion, which is appended
                        // with blnIsHtml false.
                        blnConvert = true;
                        szValue = objExportHelper.ConvertRtfToHtml(objAppointmentItem.RTFBody);
                        blnIsHtml = !string.IsNullOrEmpty(szValue);
                        if (string.IsNullOrEmpty(szValue))
                        {
                            szValue = objExportHelper.ConvertRtfToPlainText(objAppointmentItem.RTFBody);
                        }

                        break;
                    case "rtfscript":
                        blnConvert = true;
                        // The raw RTF text is shown as the value without conversion.
                        szValue = objAppointmentItem.RTFBody;
                        break;
                    case "attachments":
                        szValue = objExportHelper.GetAttachmentNames(objAppointmentItem.Attachments);
                        blnConvert = true;
                        break;
                    case "recurrencetype":
                        szValue = objExportHelper.GetRecurrenceTypeName(objAppointmentItem.RecurrenceType);
                        blnConvert = true;
                        break;
                    case "recurrenceobject":
                        blnConvert = false;
                        // The helper writes the recurrence rows itself and receives the whole
                        // field table, not just this entry.
                        objExportHelper.AppendRecurrenceProperties(objAppointmentItem.RecurrenceObject, ref sbContent, _objFieldProps);
                        break;
                    case "busystatus":
                        szValue = objExportHelper.GetFreeBusyStatusName(objAppointmentItem.BusyStatus);
                        blnConvert = true;
                        break;
                    case "appoinmenttype":
                        szValue = objExportHelper.GetAppointmentTypeName(objAppointmentItem.AppoinmentType);
                        blnConvert = true;
                        break;
                    case "ipmclass":
                        szValue = objExportHelper.GetOutlookItemTypeName(objAppointmentItem.IPMClass);
                        blnConvert = true;
                        break;
                    case "importance":
                        szValue = objExportHelper.GetImportanceName(objAppointmentItem.Importance);
                        blnConvert = true;
                        break;
                    default:
                        blnConvert = false;
                        // Looks up the value by the configured PropertyName in its original case,
                        // not the lowered copy. A null value adds no row at all.
                        objValue = objExportHelper.GetFieldValue(objAppointmentItem, objFieldProps.PropertyName);
                        if (objValue != null)
                        {
                            // When the configured display name is "Is Recurring" and the value is
                            // true, an extra RecurrenceString row is added right after it.
                            if (objFieldProps.DisplayName == "Is Recurring" && objValue.Equals(true))
                            {
                                objExportHelper.AppendPropertyRow(objFieldProps.DisplayName, objValue, ref sbContent);
                                objExportHelper.AppendPropertyRow("RecurrenceString", objAppointmentItem.RecurrenceString, ref sbContent);                            
                            }
                            else
                                objExportHelper.AppendPropertyRow(objFieldProps.DisplayName, objValue, ref sbContent);
                        }
                        break;

                }

                if (blnConvert)
                {
                    // blnIsHtml is true only for the rtfbody case when the HTML conversion
                    // produced text.
                    objExportHelper.AppendPropertyRow(objFieldProps.DisplayName
                        , szValue, ref sbContent, blnIsHtml);
                    
                }
            }
            catch (Exception ex)
            {
                // The error is logged without rethrowing, so the caller's loop continues with the
                // next field.
                AppSettings.Logger.Error("CalendarToMSGConverter->AppendPropertyNameAndValueInHtmlFormat :: ", ex);
            }
            finally
            {
                objAppointmentItem = null;
                objFieldProps = null;
            }
        }


    }
}
