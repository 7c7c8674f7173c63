/*
 * None is -1, so the default value 0 is Cancel, not None.
 */
namespace MELDERIA.IxleRex.Core.Enumerations
{
    public enum RepairLockOptions
    {
        None = -1,
        Cancel = 0,
        Skip = 1,
        All = 2
    }
}
