using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Models;

namespace MELDERIA.IxleRex.Core.Models
{
    /// <inheritdoc cref="IModelItem"/>
    public class ModelItem : IModelItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelItem"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="layerName">The layer Name.</param>
        /// <param name="dimension">The dimension.</param>
        /// <param name="insertName">The insert name.</param>
        /// <param name="length">The length.</param>
        /// <param name="area">The area.</param>
        public ModelItem(ModelItemType type, string layerName, int dimension, string insertName = null, double? length = null, double? area = null)
        {
            // Length and area stay null when not given, so a value of zero can be told apart from
            // a value that does not apply.
            Type = type;
            LayerName = layerName;
            InsertName = insertName;
            Dimension = dimension;
            Length = length;
            Area = area;
        }

        /// <inheritdoc />
        public string LayerName { get; }

        /// <inheritdoc />
        public string InsertName { get; }

        /// <inheritdoc />
        public ModelItemType Type { get; }

        /// <inheritdoc />
        public int Dimension { get; }

        /// <inheritdoc />
        public double? Length { get; }

        /// <inheritdoc />
        public double? Area { get; }

        /// <inheritdoc />
        public IHatchPattern HatchPattern { get; set; }

        /// <inheritdoc />
        public int ColorIndex { get; set; }

        /// <inheritdoc />
        public string LineType { get; set; }
    }
}
