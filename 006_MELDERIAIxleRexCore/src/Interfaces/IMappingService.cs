/*
 * Asynchronous mapping lookups: BGT mappings per theme, BRK and KLIC layer mappings without
 * arguments, and PDOK themes per topic.
 */
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IMappingService
    {
        Task<IEnumerable<IBgtMapping>> GetBgtMappings(string theme);

        Task<IEnumerable<IBrkMapping>> GetBrkMappings();

        Task<IEnumerable<IKlicLayerMapping>> GetKlicMappings();

        Task<IEnumerable<IPdokTheme>> GetThemes(string topic);
    }
}
