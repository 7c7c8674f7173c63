/*
 * Cancel (0) and Complete (1) choices offered alongside an error.
 */
using MELDERIA.Desktop.Common.Enumerations;

namespace MELDERIA.IxleRex.Core.Enumerations.ErrorOptions
{
    public enum CancelComplete
    {
        Cancel,
        Complete
    }
}
