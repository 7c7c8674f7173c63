/*
 * Four kinds of job change; Added is 0 and so the default.
 */
namespace MELDERIA.IxleRex.Core.Enumerations
{
    public enum JobChangedType
    {
        Added,
        Completed,
        Failed,
        Updated
    }
}
