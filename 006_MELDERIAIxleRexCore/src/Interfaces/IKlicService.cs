/*
 * Asynchronous calls read KLIC data from a file path and fetch an int file-size limit. The insert
 * call draws within a border entity, reports through a progress helper and returns a KlicMessage.
 * GetLoadedKlicMessages and Remove work on those KlicMessage values synchronously.
 */
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IKlicService
    {
        Task<IKlicMeldingResponse> GetKlicData(string filePath);

        IEnumerable<KlicMessage> GetLoadedKlicMessages();

        Task<int> GetMaxFileSize();

        Task<KlicMessage> InsertKlicData(IDrawableEntity border, IDrawingModel drawing, string klicMessageName, string klicMessageType, string klicNumber, string klicFolder, IProgressHelper progressHelper);

        void Remove(KlicMessage klicMessage);
    }
}
