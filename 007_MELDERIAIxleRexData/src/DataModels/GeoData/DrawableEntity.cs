/*
 * Describes one item to draw: its coordinates and kind, its layer, optional overrides of color,
 * line weight and line type, a hyperlink and metadata, and symbol, text code, fill, label and
 * rotation details. It can also nest other entities, either as plain elements or as outer and
 * inner profiles, so one entity can carry the parts of a compound shape. The constructor takes
 * concrete types and exposes them through their interfaces, and each sequence is kept as the
 * enumerable passed in, without copying.
 */
using MELDERIA.IxleRex.Data.DataModels.Nlcs;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using System;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class DrawableEntity : IDrawableEntity
    {
        /// <summary>
        /// Every value is set here; coordinates, kind, overrides, hyperlink, metadata and the three
        /// child sequences are read-only afterwards, while layer, symbol, text code, fill, label,
        /// aggregate name and angle can still be reassigned.
        /// </summary>
        public DrawableEntity(IEnumerable<Coordinate> coordinates, DrawableEntityTypes entityType, LayerProperties layerProperties, EntityColor overrideColor, double? overrideLineWeight, string overrideLineType, DrawableHyperLink hyperLink, ElementMetaData metaData, string symbolName, string textCode, EntityColor fillColor, bool fillPattern, string labelText, string aggregateName, IEnumerable<DrawableEntity> elements, IEnumerable<DrawableEntity> outerProfile, IEnumerable<DrawableEntity> innerProfile, double angleRadians)
        {
            Coordinates = coordinates;
            EntityType = entityType;
            LayerProperties = layerProperties;
            OverrideColor = overrideColor;
            OverrideLineWeight = overrideLineWeight;
            OverrideLineType = overrideLineType;
            HyperLink = hyperLink;
            MetaData = metaData;
            SymbolName = symbolName;
            TextCode = textCode;
            FillColor = fillColor;
            FillPattern = fillPattern;
            LabelText = labelText;
            AggregateName = aggregateName;
            Elements = elements;
            OuterProfile = outerProfile;
            InnerProfile = innerProfile;
            AngleRadians = angleRadians;
        }

        public IEnumerable<ICoordinate> Coordinates { get; }

        public DrawableEntityTypes EntityType { get; }

        public ILayerProperties LayerProperties { get; set; }

        public IEntityColor OverrideColor { get; }

        /// <summary>
        /// Nullable, so a caller can leave the line weight unset, unlike the other numbers in this
        /// type.
        /// </summary>
        public double? OverrideLineWeight { get; }

        public string OverrideLineType { get; }

        public IHyperLink HyperLink { get; }

        public IElementMetaData MetaData { get; }

        public string SymbolName { get; set; }

        public string TextCode { get; set; }

        public IEntityColor FillColor { get; set; }

        public bool FillPattern { get; set; }

        public string LabelText { get; set; }

        public string AggregateName { get; set; }

        public IEnumerable<IDrawableEntity> Elements { get; }

        public IEnumerable<IDrawableEntity> OuterProfile { get; }

        public IEnumerable<IDrawableEntity> InnerProfile { get; }

        public double AngleRadians { get; set; }

        public void AddElement(IDrawableEntity entity)
        {
            throw new NotImplementedException();
        }

        public void AddToInnerProfile(IDrawableEntity entity)
        {
            throw new NotImplementedException();
        }

        public void AddToOuterProfile(IDrawableEntity entity)
        {
            throw new NotImplementedException();
        }
    }
}
