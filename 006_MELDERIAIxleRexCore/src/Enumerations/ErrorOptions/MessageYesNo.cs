/*
 * No is 0 and Yes is 1, so an unset value means No.
 */
using MELDERIA.Desktop.Common.Enumerations;

namespace MELDERIA.IxleRex.Core.Enumerations.ErrorOptions
{
    public enum MessageYesNo
    {
        No,
        Yes
    }
}
