/*
 * Handler told of a renamed export, getting both names in one ExportFileInfo.
 */
namespace TORTEZA.Writer
{
    public delegate void ExportFileNameChanged(ExportFileInfo objExportFileInfo);
}
