/*
 * Converts between the program's coordinate, unit, matrix and colour models and AutoCAD's Point2d,
 * Point3d, UnitsValue, Matrix3d and Color types. Each coordinate axis is passed through
 * UnitHelper.ConvertUnits from a source unit to a target unit. ConvertToClippingPoints builds the
 * closed 2D outline that block clipping needs. The colour helpers choose between index and RGB
 * forms depending on the colour method.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;
using EntityColor = MELDERIA.IxleRex.Data.DataModels.GeoData.EntityColor;

namespace MELDERIA.IxleRex.AutoCADWrappers.Extensions;

public static class Conversions
{
    /// <summary>
    /// The input's Z value is dropped, and the input units default to metres.
    /// </summary>
    public static Point2d ConvertToLocalUnits2d(this ICoordinate input, Units documentUnits,
        Units inputUnits = Units.Meters)
    {
        return new Point2d(
            UnitHelper.ConvertUnits(inputUnits, documentUnits, input.X),
            UnitHelper.ConvertUnits(inputUnits, documentUnits, input.Y));
    }

    /// <summary>
    /// Used by block positioning, where the caller gives only the database units, so the
    /// coordinates are read as metres.
    /// </summary>
    public static Point3d ConvertToLocalUnits3d(this ICoordinate input, Units documentUnits,
        Units inputUnits = Units.Meters)
    {
        return new Point3d
        (
            UnitHelper.ConvertUnits(inputUnits, documentUnits, input.X),
            UnitHelper.ConvertUnits(inputUnits, documentUnits, input.Y),
            UnitHelper.ConvertUnits(inputUnits, documentUnits, input.Z)
        );
    }

    /// <summary>
    /// With the Undefined output default the conversion target is left to UnitHelper, so values may
    /// come back unconverted.
    /// </summary>
    public static ICoordinate ConvertToICoordinate(this Point2d input, Units documentUnits,
        Units outputUnits = Units.Undefined)
    {
        return new Coordinate(
            UnitHelper.ConvertUnits(documentUnits, outputUnits, input.X),
            UnitHelper.ConvertUnits(documentUnits, outputUnits, input.Y));
    }

    public static ICoordinate ConvertToICoordinate(this Point3d input, Units documentUnits = Units.Undefined,
        Units outputUnits = Units.Undefined)
    {
        return new Coordinate(
            UnitHelper.ConvertUnits(documentUnits, outputUnits, input.X),
            UnitHelper.ConvertUnits(documentUnits, outputUnits, input.Y),
            UnitHelper.ConvertUnits(documentUnits, outputUnits, input.Z));
    }

    /// <summary>
    /// Any drawing unit not listed maps to Undefined rather than throwing.
    /// </summary>
    public static Units ConvertToUnits(this UnitsValue unitsValue)
    {
        // The eight listed units map to the enum member with the same name. Any other drawing
        // unit, such as UnitsValue.Decimeters, falls to Undefined.
        switch (unitsValue)
        {
            case UnitsValue.Meters:
                return Units.Meters;
            case UnitsValue.Centimeters:
                return Units.Centimeters;
            case UnitsValue.Millimeters:
                return Units.Millimeters;
            case UnitsValue.Feet:
                return Units.Feet;
            case UnitsValue.Inches:
                return Units.Inches;
            case UnitsValue.Yards:
                return Units.Yards;
            case UnitsValue.Kilometers:
                return Units.Kilometers;
            case UnitsValue.Miles:
                return Units.Miles;
            default:
                return Units.Undefined;
        }
    }

    /// <summary>
    /// The reverse of ConvertToUnits, so a round trip returns the same value for the eight listed
    /// units and Undefined for the others.
    /// </summary>
    public static UnitsValue ConvertToUnitsValue(this Units units)
    {
        switch (units)
        {
            case Units.Meters:
                return UnitsValue.Meters;
            case Units.Centimeters:
                return UnitsValue.Centimeters;
            case Units.Millimeters:
                return UnitsValue.Millimeters;
            case Units.Feet:
                return UnitsValue.Feet;
            case Units.Inches:
                return UnitsValue.Inches;
            case Units.Yards:
                return UnitsValue.Yards;
            case Units.Kilometers:
                return UnitsValue.Kilometers;
            case Units.Miles:
                return UnitsValue.Miles;
            default:
                return UnitsValue.Undefined;
        }
    }

    public static Point2dCollection ConvertToClippingPoints(this IPolyline clipBoundary, Matrix3d transform,
        Units documentUnits)
    {
        Point2dCollection clippingLine2D = [];
        clippingLine2D.AddRange(clipBoundary.Coordinates
            .Select(x =>
            {
                // The source and target units are both the document units, so the coordinates are
                // taken as already being in drawing units.
                Point3d unscaled = x.ConvertToLocalUnits3d(documentUnits, documentUnits);
                unscaled = unscaled.TransformBy(transform);
                // Projects onto the default XY plane at the origin, which keeps X and Y after the
                // transform.
                return unscaled.Convert2d(new Plane());
            }).ToArray());
        
        // Closes the outline when the last point lies more than 0.01 from the first. For example,
        // a square (0,0),(10,0),(10,10),(0,10) has an end gap of 10, so (0,0) is appended and five
        // points are returned. The boundary needs at least one coordinate for this indexing.
        var distance = GeometryHelper.GetDistance2D(clippingLine2D[0].X, clippingLine2D[0].Y,
            clippingLine2D[^1].X, clippingLine2D[^1].Y);
        if (distance > 0.01)
            clippingLine2D.Add(clippingLine2D[0]);
        return clippingLine2D;
    }

    public static double[,] ConvertToArray(this Matrix3d matrix3D)
    {
        // Element [row, col] of the result equals matrix3D[row, col].
        return new[,]
        {
            { matrix3D[0, 0], matrix3D[0, 1], matrix3D[0, 2], matrix3D[0, 3] },
            { matrix3D[1, 0], matrix3D[1, 1], matrix3D[1, 2], matrix3D[1, 3] },
            { matrix3D[2, 0], matrix3D[2, 1], matrix3D[2, 2], matrix3D[2, 3] },
            { matrix3D[3, 0], matrix3D[3, 1], matrix3D[3, 2], matrix3D[3, 3] }
        };
    }

    public static Matrix3d ConvertToMatrix3d(this double[,] values)
    {
        // Length counts every element, so any 16-element array passes, including one shaped 2 by
        // 8.
        if (values.Length != 16)
            throw new ArgumentException($"Length of array ({values.Length}) is invalid for a matrix3d, should be 16");

        // Cast enumerates the array row by row, which is the same order that ConvertToArray
        // writes.
        return new Matrix3d(values.Cast<double>().ToArray());
    }
    
    public static Color ConvertToAutoCADColor(this IEntityColor color)
    {
        if (color.IsRGB)
            return Color.FromRgb((byte)color.R, (byte)color.G, (byte)color.B);
        // Every non-RGB colour is rebuilt as an ACI index colour from IndexAci.
        return Color.FromColorIndex(ColorMethod.ByAci, color.IndexAci);
    }
    
    public static IEntityColor ConvertToEntityColor(this Color color)
    {
        // Index is supported
        if (color.ColorMethod == ColorMethod.ByAci)
            return EntityColor.ByIndex(color.ColorIndex);
        // Every colour method other than ByAci, including ByLayer and ByBlock, is carried as RGB
        // built from its red, green and blue components.
        return new EntityColor(0, color.Red, color.Green, color.Blue, true);
    }

    /// <summary>
    /// An entity's colour as the checker compares it: a true colour keeps its RGB, while ByLayer
    /// (256), ByBlock (0) and index colours keep their index. The entity colour holds no
    /// transparency.
    /// </summary>
    public static IEntityColor ConvertToEntityColor(int colorIndex, Color trueColor, Transparency transparency)
    {
        if (trueColor.ColorMethod == ColorMethod.ByColor)
            return EntityColor.FromRGB(trueColor.Red, trueColor.Green, trueColor.Blue);
        return EntityColor.ByIndex((short)colorIndex);
    }
}
