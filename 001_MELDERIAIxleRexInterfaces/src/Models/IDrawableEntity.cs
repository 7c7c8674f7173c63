/*
 * Describes one thing to draw, its kind given by EntityType, with coordinates, layer, optional
 * color, weight and type overrides, link, metadata and type-specific fields such as symbol, label,
 * fill and angle.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.Models
{
    public interface IDrawableEntity
    {
        IEnumerable<ICoordinate> Coordinates { get; }

        DrawableEntityTypes EntityType { get; }

        ILayerProperties LayerProperties { get; set; }

        IEntityColor OverrideColor { get; }

        double? OverrideLineWeight { get; }

        string OverrideLineType { get; }

        IHyperLink HyperLink { get; }

        IElementMetaData MetaData { get; }

        string SymbolName { get; set; }

        string TextCode { get; set; }

        IEntityColor FillColor { get; set; }

        bool FillPattern { get; set; }

        string LabelText { get; set; }

        string AggregateName { get; set; }

        /// <summary>
        /// Child entities live in three read-only collections, elements plus outer and inner
        /// profiles.
        /// </summary>
        IEnumerable<IDrawableEntity> Elements { get; }

        IEnumerable<IDrawableEntity> OuterProfile { get; }

        IEnumerable<IDrawableEntity> InnerProfile { get; }

        double AngleRadians { get; set; }

        /// <summary>
        /// Because those collections have no setters, these Add methods are the only way this
        /// interface offers to attach children.
        /// </summary>
        void AddElement(IDrawableEntity entity);

        void AddToInnerProfile(IDrawableEntity entity);
        void AddToOuterProfile(IDrawableEntity entity);
    }
}
