/*
 * Maps a KLIC code and key to a drawing style made of color, line type and line weight, plus an
 * administrator name.
 */
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.Klic
{
    public class KlicLayerMapping : IKlicLayerMapping
    {
        /// <summary>
        /// administratorName defaults to an empty string, so AdministratorName is null only if null
        /// is passed explicitly or assigned later.
        /// </summary>
        public KlicLayerMapping(string code, EntityColor color, string key, string lineType, double lineWeight, string administratorName = "")
        {
            Code = code;
            Color = color;
            Key = key;
            LineType = lineType;
            LineWeight = lineWeight;
            AdministratorName = administratorName;
        }

        public string Code { get; set; }

        public IEntityColor Color { get; set; }

        public string Key { get; set; }

        public string LineType { get; set; }

        public double LineWeight { get; set; }

        public string AdministratorName { get; set; }
    }
}
