/*
 * Static, settable template file name shared across the whole process.
 */
namespace MELDERIA.IxleRex.Core.Constants;

public static class ApplicationFiles
{
    public static string TemplateFileName { get; set; }
}
