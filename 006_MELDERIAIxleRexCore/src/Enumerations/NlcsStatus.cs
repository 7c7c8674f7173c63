/*
 * Five single-letter status codes; N is 0 and so the default.
 */
namespace MELDERIA.IxleRex.Core.Enumerations
{
    public enum NlcsStatus
    {
        N,
        B,
        V,
        T,
        R
    }
}
