/*
 * Bundles the outcome of a KLIC request: the border entity, a drawing model of grouped entities,
 * the layer mappings, and the KlicNumber, KlicberichtName and KlicType strings. Every value is set
 * once in the constructor and exposed read-only through interfaces.
 */
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.Klic
{
    public class KlicDataResponse : IKlicMeldingResponse
    {
        public KlicDataResponse(DrawableEntity border, DrawingModel drawing, IEnumerable<KlicLayerMapping> mappings, string klicNumber, string klicberichtName, string klicType)
        {
            Border = border;
            Drawing = drawing;
            Mappings = mappings;
            KlicNumber = klicNumber;
            KlicberichtName = klicberichtName;
            KlicType = klicType;
        }

        public IDrawableEntity Border { get; }

        public IDrawingModel Drawing { get; }

        public IEnumerable<IKlicLayerMapping> Mappings { get; }

        public string KlicNumber { get; }

        public string KlicberichtName { get; }

        public string KlicType { get; }
    }
}
