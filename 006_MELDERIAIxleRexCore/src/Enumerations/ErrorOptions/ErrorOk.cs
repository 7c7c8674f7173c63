/*
 * Ok is the only choice for an error message; its value is 0.
 */
using MELDERIA.Desktop.Common.Enumerations;

namespace MELDERIA.IxleRex.Core.Enumerations.ErrorOptions
{
    public enum ErrorOk
    {
        Ok
    }
}
