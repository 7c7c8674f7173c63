/*
 * Fetches dependency version details asynchronously.
 */
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IVersionService
    {
        Task<IDependencyVersionInfo> GetVersionInfo();
    }
}
