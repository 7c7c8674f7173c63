using MELDERIA.IxleRex.Interfaces.Enumerations;

namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    /// <summary>
    /// Text, dimension or mleader style in the drawing and whether or not it needs to be fixed and the possible Font.
    /// </summary>
    public interface ICheckedStyleItem : ICheckedItem
    {
        /// <summary>
        /// Font found in the style, checked by IsValidFont.
        /// </summary>
        string TextFont { get; set; }

        /// <summary>
        /// Tells which of the three style kinds this result is for.
        /// </summary>
        NlcsStyleType StyleType { get; set; }

        /// <summary>
        /// Whether the font is valid or not.
        /// </summary>
        bool IsValidFont { get; set; }

        /// <summary>
        /// Whether the Stylename is valid or not.
        /// </summary>
        bool IsValidStyleName { get; set; }
    }
}
