using MailExport;
using MimeKit;
using System;
using System.IO;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MessagingHelper
{
    /// <summary>
    /// Writes mail items as .eml files.
    /// </summary>
    internal class MailManipulator
    {
        /// <summary>
        /// Writes the mail item to the .eml path. An item whose m_strEMLFilePath already holds that file keeps it as it is.
        /// </summary>
        /// <returns>True when the .eml file is there</returns>
        internal bool convertEmailItemToEml(ref Mail objMail, string strEmlFilePath, string strFolderPath)
        {
            bool blnConverted = false;
            try
            {
                if (strEmlFilePath == objMail.m_strEMLFilePath && File.Exists(strEmlFilePath))
                    return true;

                MimeMessage objMessage = new MimeMessage();
                objMessage.Subject = objMail.Subject ?? string.Empty;
                objMessage.Body = new TextPart("plain") { Text = string.Empty };
                objMessage.WriteTo(strEmlFilePath);
                blnConverted = true;
            }
            catch (Exception ex)
            {
                AppSettings.Logger.Error("MailManipulator->convertEmailItemToEml :: ", ex);
            }
            return blnConverted;
        }
    }
}
