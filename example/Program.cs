/*
 * Builds an appointment from the command line, with the subject from the second argument and one
 * attachment for each further file. CalendarToMsgConverter.SaveCalendar writes it as a .msg file
 * in the first argument's folder, and any rename it reports is printed. The exit code is 0 when
 * saved, 1 when not saved and 2 when there are too few arguments.
 */
using CalendarExport;
using System;
using System.IO;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;

// Exports one appointment as a .msg file: Example.exe OUTDIR SUBJECT [FILE...]
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: Example.exe OUTDIR SUBJECT [FILE...]");
            return 2;
        }

        AppointmentItem objAppointment = new AppointmentItem();
        objAppointment.Subject = args[1];
        for (int i = 2; i < args.Length; i++)
        {
            Attachment objAttachment = new Attachment();
            objAttachment.FileName = Path.GetFileName(args[i]);
            // The whole file is read into memory here, so a path that does not exist throws and
            // ends the program before any export.
            objAttachment.AsArray = File.ReadAllBytes(args[i]);
            objAppointment.Attachments.Add(objAttachment);
        }

        CreateParams objParams = new CreateParams();
        objParams.objGenericMsgItem = objAppointment;
        objParams.DestinationFolderPath = Path.GetFullPath(args[0]);
        objParams.DestinationFileNameWithoutExtension = args[1];
        objParams.TempStorageFolderPath = Path.Combine(Path.GetTempPath(), "MailExport");
        objParams.ShortFolderPath = objParams.TempStorageFolderPath;

        CalendarToMsgConverter objConverter = new CalendarToMsgConverter();
        objConverter.FileNameChanged += objInfo =>
            Console.WriteLine("renamed: " + objInfo.OriginalFileName + " -> " + objInfo.ChangedFileName);

        string strPath;
        // The last argument is true; the tests expect a call with false to write nothing.
        bool blnSaved = objConverter.SaveCalendar(objParams, out strPath, true);
        Console.WriteLine("saved: " + blnSaved);
        Console.WriteLine("path: " + strPath);
        return blnSaved ? 0 : 1;
    }
}
