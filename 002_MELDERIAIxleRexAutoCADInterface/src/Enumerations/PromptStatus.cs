/*
 * Prompt outcomes with explicit values, so the number identifies each status; for example, OK is
 * 5100.
 */
namespace MELDERIA.IxleRex.AutoCADInterface.Enumerations
{
    public enum PromptStatus
    {
        Cancel = -5002,
        None = 5000,
        Error = -5001,
        Keyword = -5005,
        OK = 5100,
        Modeless = 5027,
        Other = 5028
    }
}
