/*
 * Pairs an id, layer properties, a main group name and an insert. PreviewUrl takes the insert's
 * image URL first, then the layer's, and otherwise returns an empty string, so it never returns
 * null.
 */
using Newtonsoft.Json;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Data.DataModels.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Nlcs.Data.Models;

namespace MELDERIA.IxleRex.Core.Settings.Models
{
    public class NlcsItem : INlcsItem
    {
        /// <summary>
        /// Json.NET builds the concrete model types through this overload, which then passes them
        /// on to the interface-typed constructor.
        /// </summary>
        [JsonConstructor]
        public NlcsItem(int id, LayerProperties layer, string mainGroup, NlcsInsert insert)
            : this(id, (ILayerProperties)layer, mainGroup, (INlcsInsert)insert)
        {

        }

        public NlcsItem(int id, ILayerProperties layer, string mainGroup, INlcsInsert insert)
        {
            Id = id;
            Layer = layer;
            MainGroup = mainGroup;
            Insert = insert;
        }
        public int Id { get; set; }
        public ILayerProperties Layer { get; set; }
        public string MainGroup { get; set; }
        public INlcsInsert Insert { get; set; }
        public string PreviewUrl { get { return Insert?.PreviewImageUrl ?? Layer?.PreviewImageUrl ?? string.Empty; } }
    }
}
