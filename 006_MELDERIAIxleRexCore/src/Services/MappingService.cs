/*
 * Forwards mapping and theme lookups to two remote clients, with each method awaiting a single
 * call. Feature themes for a topic come from IPdokService. BGT, BRK and KLIC mappings are fetched
 * from the NLCS client as concrete model types and returned as their interfaces.
 */
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Data.DataModels.Klic;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Services
{
    public class MappingService : IMappingService
    {
        private readonly IPdokService _pdokService;
        private readonly INlcsClient _nlcsClient;

        public MappingService(IPdokService pdokService, INlcsClient nlcsClient)
        {
            _pdokService = pdokService;
            _nlcsClient = nlcsClient;
        }

        public async Task<IEnumerable<IPdokTheme>> GetThemes(string topic)
        {
            return await _pdokService.GetFeatureTypes(topic);
        }

        public async Task<IEnumerable<IBgtMapping>> GetBgtMappings(string theme)
        {
            // The theme is placed into the query string exactly as given.
            return await _nlcsClient.Get<IEnumerable<BgtMapping>>($"mappings/bgt/featureType?featureType={theme}");
        }

        public async Task<IEnumerable<IBrkMapping>> GetBrkMappings()
        {
            return await _nlcsClient.Get<IEnumerable<BrkMapping>>("mappings/brk");
        }

        /// <summary>
        /// KlicService falls back to this call when its settings hold no layer mappings.
        /// </summary>
        public async Task<IEnumerable<IKlicLayerMapping>> GetKlicMappings()
        {
            return await _nlcsClient.Get<IEnumerable<KlicLayerMapping>>("mappings/klic");
        }
    }
}
