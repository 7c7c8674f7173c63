/*
 * Declares one asynchronous Insert with no arguments or result.
 */
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface ITaludService
    {
        Task Insert();
    }
}
