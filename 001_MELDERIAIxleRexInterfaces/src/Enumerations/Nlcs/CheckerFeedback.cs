/*
 * Codes for the problems an NLCS check can report, grouped by prefix into layer name, layer,
 * object, text style, dimension style and multileader style.
 */
namespace MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs
{
    public enum CheckerFeedback
    {
        /// <summary>
        /// Values are implicit, counted from 0 in declaration order, so inserting a member
        /// renumbers every member after it.
        /// </summary>
        LayerName_MainGroupALOnlyWithStatusXDisciplineXX,
        LayerName_InvalidStructure,
        LayerName_UnknownStatus,
        LayerName_UnknownDiscipline,
        LayerName_UnknownMainGroup,
        LayerName_UnknownElement,
        Layer_NotFoundInNlcsLibrary,
        Layer_InvalidColor,
        Layer_InvalidLineType,
        Layer_InvalidLineWeight,
        Object_InvalidLayerElement,
        Object_InvalidColor,
        Object_InvalidLineType,
        Object_InvalidLineWeight,
        Object_ArceringNotFound,
        Object_InvalidTextHeight,
        TextStyle_InvalidName,
        TextStyle_InvalidFontNameStart,
        TextStyle_InvalidFontExtension,
        DimensionStyle_InvalidName,
        MLeaderStyle_InvalidName
    }
}
