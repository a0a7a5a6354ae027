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
    internal class CalendarToMsgConverter
    {
        public const string ConverterName = "CalendarToMSGConverter";

        public delegate void FullInfoHandler();
        public event FullInfoHandler FullInfoRequested;

        /// <summary>
        /// Set from each SaveCalendar call and reused by the conversion steps of that call.
        /// </summary>
        Boolean bEnablePremiumFlag = false;
        public event ExportFileNameChanged FileNameChanged;
        MailExportHelper objRleProcessor = null;
        Dictionary<string, CalendarItemInfo> _objFieldProps = null;

        public CalendarToMsgConverter()
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure();
                objRleProcessor = new MailExportHelper();
                // LowDiskSpace from the helper is passed on as FullInfoRequested, so callers can
                // react without subscribing to the helper themselves.
                objRleProcessor.LowDiskSpace += new MailExportHelper.LowDiskSpaceHandler(objMethods_eDrive);
                _objFieldProps = new Dictionary<string, CalendarItemInfo>();
                // The field list is loaded once per converter from the XML folder under the
                // application path. If loading fails, the error is only logged. The dictionary may
                // then be null or empty, and the HTML table is built with no property rows.
                _objFieldProps = objRleProcessor.GetPropertyDetailsFromXml(objRleProcessor.GetApplicationPath() + "\\XML\\" + AppSettings.strFILENAME_XML_FILEINFO);
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("CalendarToMSGConverter->CalendarToMSGConverter :: ", ex);
                AppSettings.Logger.Error(" StackTrace:: " + ex.StackTrace);
            }
        }

        void objMethods_eDrive()
        {
            try
            {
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
        /// <param name="szErrMsg">Output file path when the file had to be saved under another name</param>
        /// <param name="bEnablePremium">Premium Flag to be passed from Calling application</param>
        /// <returns>True when the message file was saved</returns>
        internal Boolean SaveCalendar(CreateParams objCreateParams, out string szErrMsg, Boolean bEnablePremium)
        {
            Boolean blnRetValue = false;
            bEnablePremiumFlag = bEnablePremium;          
            szErrMsg = null;

            try
            {
                // The space check runs only in premium mode. It gets the destination folder and
                // the appointment's Size, so it can raise LowDiskSpace before anything is written.
                if (bEnablePremiumFlag)
                    objRleProcessor.CheckMinimumSpaceAvailable(objCreateParams.DestinationFolderPath, ((AppointmentItem)objCreateParams.objGenericMsgItem).Size);

                // DiskSpaceState.blnItemExist is shared state that the space check can set. While
                // it is set, no file is written and the method returns false. It is cleared on
                // every call that gets this far, so one skipped item does not block the next one.
                if (!DiskSpaceState.blnItemExist)
                    blnRetValue = CreateAndSaveToMsg(objCreateParams, out szErrMsg);

                // The flag is cleared whether or not a conversion ran. If an exception is thrown
                // earlier in the try block, this line is skipped and the flag stays as it was.
                DiskSpaceState.blnItemExist = false;
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("CalendarToMSGConverter->SaveCalendar :: ", ex);
                AppSettings.Logger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
                objCreateParams = null;
            }

            return blnRetValue;
        }


        private Boolean CreateAndSaveToMsg(CreateParams objCreateParams, out string szErrMsg)
        {
            Boolean blnRetValue = false;
            Boolean blnElementStatus = false;
            string szOutputFilePath = null;
            Boolean blnFlag = false;
            string szEmlFilePath = null;
            string szEmlFileNameWithoutExtension = null;
            Boolean blnEmlCreated = false;
            Boolean blnZip = false;
            szErrMsg = null;

            try
            {               
                blnElementStatus =
                    objRleProcessor.ValidateExtendedParameters(objCreateParams.DestinationFolderPath, objCreateParams.DestinationFileNameWithoutExtension, objCreateParams.objGenericMsgItem, objCreateParams.TempStorageFolderPath);
                // The destination folder is recorded in shared disk-space state before the
                // validation result is checked, so it is set even for items that are rejected.
                DiskSpaceState.szCalendarPath = objCreateParams.DestinationFolderPath;
                if (!blnElementStatus)
                {
                    return blnRetValue;
                }

                // Invalid file-name characters are stripped before the name is used for the
                // temporary EML file and the output MSG path.
                objCreateParams.DestinationFileNameWithoutExtension = objRleProcessor.RemoveInvalidFileNameChars(objCreateParams.DestinationFileNameWithoutExtension);

                string szHtmlMsgBody = GetPropertiesInHtmlFormat(((AppointmentItem)objCreateParams.objGenericMsgItem), objCreateParams.CssStyleSheetFilePath);

                if (string.IsNullOrEmpty(szHtmlMsgBody))
                {
                    AppSettings.Logger.Error("CalendarToMSGConverter->convertCalToMSG :: " 
                        + AppSettings.NULLVALUEREPLACINGHTML);
                    return blnRetValue;
                }

                szEmlFilePath = objRleProcessor.CreateTempEmlFolder(objCreateParams.TempStorageFolderPath, out blnFlag);

                if (!blnFlag)
                {
                    AppSettings.Logger.Error("CalendarToMSGConverter->convertCalToMSG :: "
                        + AppSettings.ERRORCREATINGEMLFOLDER + "Eml Folder Path: '" + objCreateParams.TempStorageFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + AppSettings.TempEmlFolderName +  "'");
                    return blnRetValue;
                }

                // The first attempt builds the EML with the HTML body. If it throws before
                // reporting success, a second attempt uses CreateTempEmlFile with its last
                // argument false. If the first attempt had already succeeded, its result is kept.
                try
                {
                    szEmlFileNameWithoutExtension =
                    objRleProcessor.CreateTempEmlFileWithHtmlBody(szHtmlMsgBody, ((GenericMessageItem)(AppointmentItem)objCreateParams.objGenericMsgItem).Attachments,
                    objCreateParams.TempStorageFolderPath, szEmlFilePath, objCreateParams.DestinationFileNameWithoutExtension, out blnEmlCreated);
                }
                catch 
                {
                    if (!blnEmlCreated)
                    {
                        szEmlFileNameWithoutExtension =
                            objRleProcessor.CreateTempEmlFile(szHtmlMsgBody, ((GenericMessageItem)(AppointmentItem)objCreateParams.objGenericMsgItem).Attachments,
                            objCreateParams.TempStorageFolderPath, szEmlFilePath, objCreateParams.DestinationFileNameWithoutExtension, out blnEmlCreated, false);
                    }
                }
            
                // Whichever attempt ran, a false blnEmlCreated stops the conversion here. The
                // logged path is rebuilt from the temporary folder, the EML folder name and the
                // destination name.
                if (!blnEmlCreated)
                {
                    AppSettings.Logger.Error("CalendarToMSGConverter->convertCalToMSG :: "
                        + AppSettings.ERRORCREATINGEMLFILE + "Eml File Path: " + objCreateParams.TempStorageFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + AppSettings.TempEmlFolderName + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".eml");
                    return blnRetValue;
                }

               
                blnRetValue =
                    objRleProcessor.SaveMailAsMsg(szEmlFileNameWithoutExtension, objCreateParams.TempStorageFolderPath, szOutputFilePath, bEnablePremiumFlag);

                // When the first save fails, the name is cleaned again and the target path is
                // passed through ShortenPathIfLong with ShortFolderPath. The conversion is then
                // retried with ConvertEmlToMsg, which may change szOutputFilePath through ref.
                if (!blnRetValue)
                {
                    Boolean bResult = objRleProcessor.ValidateParameters(objCreateParams.DestinationFolderPath, objCreateParams.DestinationFileNameWithoutExtension, objCreateParams.objGenericMsgItem);
                    if (!bResult)
                    {
                        return blnRetValue;
                    }

                    objCreateParams.DestinationFileNameWithoutExtension = objRleProcessor.RemoveInvalidFileNameChars(objCreateParams.DestinationFileNameWithoutExtension);
                    blnZip = false;
                    // blnZip is reset and then set by ShortenPathIfLong. It becomes true only when
                    // the path was actually changed, and that drives the rename notification
                    // below.
                    szOutputFilePath = objRleProcessor.ShortenPathIfLong(objCreateParams.ShortFolderPath, objCreateParams.DestinationFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + AppSettings.MsgExtension, blnZip, out blnZip);
                   
                    blnRetValue = objRleProcessor.ConvertEmlToMsg(szEmlFileNameWithoutExtension, ref szOutputFilePath, bEnablePremiumFlag);
                   
                    // szErrMsg receives the output path of the retry, even when the retry fails.
                    // It is not an error text.
                    szErrMsg = szOutputFilePath;
                }
                // The non-short-circuit & evaluates both flags. A rename is reported only when the
                // path was shortened and the retry succeeded. For example, the original path
                // "D:\Out\Meeting.msg" and a shortened output path are both passed to
                // FileNameChanged.
                if (blnZip & blnRetValue)
                {
                    ExportFileInfo objInfo = new ExportFileInfo();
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
                objRleProcessor.DeleteFile(szEmlFileNameWithoutExtension);
                objCreateParams = null;
                szOutputFilePath = null;
                szEmlFilePath = null;
                szEmlFileNameWithoutExtension = null;
            }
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
            StringBuilder sbContent = new StringBuilder();

            StringReader objReader = null;
            StringWriter objWriter = null;
            try
            {
                objRleProcessor.AddHtmlHeader(szCssStyleSheetFilePath, ref sbContent);

                // The subject is HTML-encoded, so its text shows as written.
                sbContent.Append("<h1 align=center>" + System.Net.WebUtility.HtmlEncode(objAppointmentItem.Subject) + "</h1>");
                sbContent.Append("<table border=1 align=center>");

                // Rows follow the enumeration order of the dictionary. Only entries flagged
                // IsSelected are rendered.
                if (_objFieldProps != null && _objFieldProps.Count > 0)
                {
                    foreach (KeyValuePair<string, CalendarItemInfo> item in _objFieldProps)
                    {
                        if (item.Value.IsSelected)
                        { 
                            AppendPropertyNameAndValueInHtmlFormat(objAppointmentItem, item.Value, ref sbContent); 
                        }
                    }
                }
                
                objRleProcessor.AddHtmlFooter(ref sbContent);

                objReader = new StringReader(sbContent.ToString());
                objWriter = new StringWriter();

                // ReadToEnd takes the whole string, so the loop runs at most once and appends a
                // single "<br>" after the footer. An empty builder produces no output at all.
                while (objReader.Peek() > -1)
                {
                    string szRecentLine = objReader.ReadToEnd();
                    objWriter.Write(szRecentLine + "<br>");
                }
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
            // Returns null only when an exception occurred. SaveCalendar's caller treats a null or
            // empty body as a failure.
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
            string szValue = null;
            bool blnConvert = false;
            bool blnIsHtml = false;
            object objValue = null;
          
            try
            {
                // Field names are matched in lower case. Any name not listed falls through to a
                // generic lookup by property name.
                string szfieldname = objFieldProps.PropertyName.ToLower();

                switch (szfieldname)
                {
                    case "rtfbody":

                        // blnConvert marks the cases that add their row after the switch with
                        // szValue as the value, even when szValue is null.
                        blnConvert = true;
                        szValue = objRleProcessor.ConvertRtfToHtml(objAppointmentItem.RTFBody);
                        blnIsHtml = !string.IsNullOrEmpty(szValue);
                        // If the RTF cannot be converted to HTML, plain text extracted from the
                        // same RTF is used instead.
                        if (string.IsNullOrEmpty(szValue))
                        {
                            szValue = objRleProcessor.ConvertRtfToPlainText(objAppointmentItem.RTFBody);
                        }

                        break;
                    case "rtfscript":
                        blnConvert = true;
                        szValue = objAppointmentItem.RTFBody;
                        break;
                    case "attachments":
                        szValue = objRleProcessor.GetAttachmentNames(((GenericMessageItem)objAppointmentItem).Attachments);
                        blnConvert = true;
                        break;
                    case "recurrencetype":
                        szValue = objRleProcessor.GetRecurrenceTypeName(objAppointmentItem.RecurrenceType);
                        blnConvert = true;
                        break;
                    case "recurrenceobject":
                        blnConvert = false;
                        // Recurrence details are written straight into the builder by the helper,
                        // using the full field list. No separate row is added here.
                        objRleProcessor.AppendRecurrenceProperties(objAppointmentItem.RecurrenceObject, ref sbContent, _objFieldProps);
                        break;
                    case "busystatus":
                        szValue = objRleProcessor.GetFreeBusyStatusName(objAppointmentItem.BusyStatus);
                        blnConvert = true;
                        break;
                    case "appoinmenttype":
                        szValue = objRleProcessor.GetAppointmentTypeName(objAppointmentItem.AppoinmentType);
                        blnConvert = true;
                        break;
                    case "ipmclass":
                        szValue = objRleProcessor.GetOutlookItemTypeName(((GenericMessageItem)objAppointmentItem).IPMClass);
                        blnConvert = true;
                        break;
                    case "importance":
                        szValue = objRleProcessor.GetImportanceName(objAppointmentItem.Importance);
                        blnConvert = true;
                        break;
                    default:
                        blnConvert = false;
                        objValue = objRleProcessor.GetFieldValue(objAppointmentItem, objFieldProps.PropertyName);
                        // A null value from the generic lookup adds no row at all.
                        if (objValue != null)
                        {
                            // When the configured display name is "Is Recurring" and the value is
                            // true, an extra RecurrenceString row is added right after it.
                            if (objFieldProps.DisplayName == "Is Recurring" && objValue.Equals(true))
                            {
                                objRleProcessor.AppendPropertyRow(objFieldProps.DisplayName, objValue, ref sbContent);
                                objRleProcessor.AppendPropertyRow("RecurrenceString", objAppointmentItem.RecurrenceString, ref sbContent);                            
                            }
                            else
                                objRleProcessor.AppendPropertyRow(objFieldProps.DisplayName, objValue, ref sbContent);
                        }
                        break;

                }

                if (blnConvert)
                {
                    objRleProcessor.AppendPropertyRow(objFieldProps.DisplayName
                        , szValue, ref sbContent, blnIsHtml);
                    
                }
            }
            catch (Exception ex)
            {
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
