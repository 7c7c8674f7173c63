/*
 * OpenLog (0) and Ok (1) choices for an error message.
 */
using MELDERIA.Desktop.Common.Enumerations;

namespace MELDERIA.IxleRex.Core.Enumerations.ErrorOptions
{
    public enum ErrorOkLog
    {
        OpenLog,
        Ok
    }
}
