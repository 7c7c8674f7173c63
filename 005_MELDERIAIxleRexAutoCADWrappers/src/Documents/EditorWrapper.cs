/*
 * Wraps an AutoCAD editor so the program can prompt, select, change the view and switch tooltips
 * through its own interfaces. The selection methods turn AutoCAD object ids into handle values and
 * resolve them to wrapped entities through the given transaction. SetImpliedSelection goes the
 * other way, unwrapping to native entities. SelectEntityAndZoom and UnselectEntityAndZoom rebuild
 * the set from the current implied selection and apply it. ZoomToSelection then merges model-space
 * extents into one box, which SetCurrentView pads by 20 percent. Prompt results come back as
 * PromptResultWrapper, with the AutoCAD status cast to the program's own status enum.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADWrappers.Entities;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.AutoCADWrappers.Utils;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Interfaces.Models;
using AutoCADDatabase = Autodesk.AutoCAD.DatabaseServices.Database;
using CadEditor = Autodesk.AutoCAD.EditorInput.Editor;
using CadException = Autodesk.AutoCAD.Runtime.Exception;
using CadPromptStatus = Autodesk.AutoCAD.EditorInput.PromptStatus;
using MultilineText = Autodesk.AutoCAD.DatabaseServices.MText;
using MELDERIAEntities = MELDERIA.IxleRex.AutoCADInterface.Entities;
using PointMonitorEventHandler = Autodesk.AutoCAD.EditorInput.PointMonitorEventHandler;
using PromptStatus = MELDERIA.IxleRex.AutoCADInterface.Enumerations.PromptStatus;
using TextStyleTableRecord = Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents;

/// <summary>
///     Represents an editor that can be used to select entities.
/// </summary>
public class EditorWrapper(CadEditor editor) : IEditor
{
    /// <summary>
    /// One delegate instance held for the wrapper's lifetime; ToggleTooltipMode detaches and
    /// attaches this same instance.
    /// </summary>
    private readonly PointMonitorEventHandler _customTooltipsHandler = CustomTooltips.ShowInfo;

    /// <summary>
    ///     Gets or sets the user coordinate system.
    /// </summary>
    public double[,] UserCoordinateSystem => editor.CurrentUserCoordinateSystem.ConvertToArray();

    /// <summary>
    ///     Drags the specified jig.
    /// </summary>
    /// <param name="jigObject">The jig object.</param>
    /// <returns>Indication if OK was clicked.</returns>
    public bool Drag(object jigObject)
    {
        // Any object that is not an AutoCAD Jig returns false without prompting, the same result
        // as a cancelled drag.
        if (jigObject is not Jig jig)
        {
            return false;
        }

        var promptResult = editor.Drag(jig);
        // Only OK counts as success; every other status yields false.
        return promptResult.Status == CadPromptStatus.OK;
    }

    /// <summary>
    ///     Sets the implied selection for a single <see cref="IEntity" />.
    /// </summary>
    /// <param name="transaction">The <see cref="ITransaction" />.</param>
    /// <param name="entity">The <see cref="IEntity" />.</param>
    public void SetImpliedSelection(ITransaction transaction, IEntity entity)
    {
        // Wraps the entity in a one-element collection so both overloads share the unwrapping and
        // error handling.
        SetImpliedSelection(transaction, [entity]);
    }

    /// <summary>
    ///     Sets the implied selection for multiple <see cref="IEntity" />s.
    /// </summary>
    /// <param name="transaction">The <see cref="ITransaction" />.</param>
    /// <param name="entities">A collection of <see cref="IEntity" />s.</param>
    public void SetImpliedSelection(ITransaction transaction, IEnumerable<IEntity> entities)
    {
        // The query is lazy, so Unwrap runs inside ToArray within the try block and its exceptions
        // are logged too. Entities that cannot be unwrapped to a native Entity are dropped.
        var objectIds = entities.Select(x => x.Unwrap<Entity>(transaction)).Where(x => x != null);

        try
        {
            editor.SetImpliedSelection(
                objectIds
                    .Select(x => x.ObjectId)
                    .ToArray());
        }
        catch (Exception e)
        {
            // Failures are logged and swallowed, so the caller is not told whether the selection
            // was applied.
            Logger.LogException(e, "Implied selection could not be set: {0}");
        }
    }

    /// <summary>
    ///     Gets an <see cref="Entity" />.
    /// </summary>
    /// <param name="promptMessage">The <see cref="string" /> that is shown as a warning when there is no selection.</param>
    /// <returns>A <see cref="PromptResultWrapper{T}" /> instance that contains a <see cref="long" />.</returns>
    public IPromptResult<long> GetEntity(string promptMessage)
    {
        // The leading carriage return and line feed start the prompt on a fresh command-line line.
        PromptEntityOptions promptEntityOptions = new($"\r\n{promptMessage}");

        // select entity
        var promptResult = editor.GetEntity(promptEntityOptions);

        // The AutoCAD status is cast by numeric value into the program's PromptStatus. The handle
        // is read whatever the status, so it is meaningful only when the status is OK.
        return new PromptResultWrapper<long>((PromptStatus)promptResult.Status, promptResult.ObjectId.Handle.Value);
    }

    public void SelectEntityAndZoom(ITransaction transaction, IEntity entity, bool addToCurrentSelection)
    {
        var entities = new List<IEntity>(new[] { entity });
        // A null Value means nothing is pickfirst-selected. SelectImplied is called again below to
        // read the ids.
        if (addToCurrentSelection && editor.SelectImplied().Value != null)
        {
            // Current ids become handle values and are resolved to wrappers through the
            // transaction; the passed entity stays first in the list.
            var currentSelection = editor
                .SelectImplied()
                .Value
                .GetObjectIds()
                .Select(x => transaction.GetObjectByHandle<IEntity>(x.Handle.Value));

            entities.AddRange(currentSelection);
        }

        // The selection is applied before the zoom, and ZoomToSelection unwraps the same list a
        // second time.
        SetImpliedSelection(transaction, entities);
        ZoomToSelection(transaction, entities);
    }

    public void UnselectEntityAndZoom(ITransaction transaction, long entityHandle)
    {
        // A null value means there is no implied selection, so nothing is removed and the view is
        // left unchanged.
        var selectionSet = editor.SelectImplied().Value;
        if (selectionSet is null)
        {
            return;
        }

        // Drops every id with the given handle. The query is lazy, so SetImpliedSelection, Any and
        // ZoomToSelection each re-run it and re-resolve the objects.
        var selection = selectionSet
            .GetObjectIds()
            .Where(x => x.Handle.Value != entityHandle)
            .Select(x => transaction.GetObjectByHandle<IEntity>(x.Handle.Value));

        SetImpliedSelection(transaction, selection);
        // If the removed entity was the only one selected, the selection is cleared and the view
        // is not changed.
        if (selection.Any())
        {
            ZoomToSelection(transaction, selection);
        }
    }

    public void SetCurrentView(ICoordinate minPoint, ICoordinate maxPoint)
    {
        // create the corresponding AutoCAD points
        Point2d left = new(minPoint.X, minPoint.Y);
        Point2d right = new(maxPoint.X, maxPoint.Y);

        // Centres on the box and adds a 20 percent margin. Example: min (0,0) and max (10,4) give
        // centre (5,2), width 12 and height 4.8.
        ViewTableRecord existingView = new()
        {
            CenterPoint = left + (right - left) / 2,
            Height = (right.Y - left.Y) * 1.2,
            Width = (right.X - left.X) * 1.2
        };

        editor.SetCurrentView(existingView);
    }

    public IUcs GetCurrentUcs()
    {
        // Combines the current view with the current UCS matrix.
        return new ViewWrapper(editor.GetCurrentView(), editor.CurrentUserCoordinateSystem);
    }

    public double GetUcsRotation(bool? insertToLocalUcs = false)
    {
        var ucs = GetCurrentUcs();
        // Null is treated like false and gives rotation 0; the view is read even when its rotation
        // is then discarded.
        if (insertToLocalUcs is null or false)
        {
            return 0;
        }

        return ucs.UcsRotation;
    }

    public ICoordinate TranslatePointToWcs(ICoordinate point)
    {
        // Multiplies the point by the current UCS matrix to carry it from UCS into world
        // coordinates.
        var mat = editor.Document.Editor.CurrentUserCoordinateSystem;
        Point3d pointToTransform = new(point.X, point.Y, point.Z);
        var transformedPoint = pointToTransform.TransformBy(mat);

        // Z is computed but dropped; the result keeps only X and Y.
        return new Coordinate(transformedPoint.X, transformedPoint.Y);
    }

    public IPromptResult<ICoordinate> PickPoint(string promptMessage)
    {
        PromptPointOptions promptEntityOptions = new($"\r\n{promptMessage}");
        var promptResult = editor.GetPoint(promptEntityOptions);
        // Only OK carries a point, with X and Y only; every other status carries null together
        // with the cast status.
        return promptResult.Status switch
        {
            CadPromptStatus.OK => new PromptResultWrapper<ICoordinate>((PromptStatus)promptResult.Status,
                new Coordinate(promptResult.Value.X, promptResult.Value.Y)),
            _ => new PromptResultWrapper<ICoordinate>((PromptStatus)promptResult.Status, null)
        };
    }

    /// <summary>
    ///     Gets an <see cref="IEntity" />.
    /// </summary>
    /// <returns>A <see cref="PromptResultWrapper{T}" /> instance that contains an <see cref="IEntity" />.</returns>
    public IPromptResult<IEnumerable<IEntity>> GetSelection(ITransaction transaction, string promptMessage)
    {
        // MessageForAdding is the text shown while the selection prompt asks for objects to add.
        PromptSelectionOptions selectionOptions = new()
        {
            MessageForAdding = $"\r\n{promptMessage}"
        };

        // select the entities
        var selectionResult = editor.GetSelection(selectionOptions);
        // A cancel or error returns null rather than an empty list, so callers must check the
        // status.
        if (selectionResult.Status != CadPromptStatus.OK)
        {
            return new PromptResultWrapper<IEnumerable<IEntity>>((PromptStatus)selectionResult.Status, null);
        }

        List<IEntity> entities = [];
        foreach (SelectedObject selectedObject in selectionResult.Value)
        {
            var entity = transaction.GetObjectByHandle<IEntity>(selectedObject.ObjectId.Handle.Value);
            entities.Add(entity);
        }

        return new PromptResultWrapper<IEnumerable<IEntity>>(PromptStatus.OK, entities);
    }

    public IPromptResult<IEnumerable<IPolyline>> SelectAllLinesByXData(ITransaction transaction, string regAppName)
    {
        try
        {
            // Matches entities that carry extended data for regAppName and are one of the four
            // polyline types. Example: an LWPOLYLINE with that xdata matches; a LINE with the same
            // xdata does not.
            TypedValue[] tvs =
            [
                new((int)DxfCode.Operator, "<and"),
                new((int)DxfCode.ExtendedDataRegAppName, regAppName),
                new((int)DxfCode.Operator, "<or"),
                new((int)DxfCode.Start, "POLYLINE"),
                new((int)DxfCode.Start, "LWPOLYLINE"),
                new((int)DxfCode.Start, "POLYLINE2D"),
                new((int)DxfCode.Start, "POLYLINE3D"),
                new((int)DxfCode.Operator, "or>"),
                new((int)DxfCode.Operator, "and>")
            ];

            //*****The selection*****//
            SelectionFilter filter = new(tvs);
            // SelectAll searches the whole drawing with the filter and does not prompt the user.
            var promptResult = editor.SelectAll(filter);
            if (promptResult.Status != CadPromptStatus.OK)
            {
                return new PromptResultWrapper<IEnumerable<IPolyline>>((PromptStatus)promptResult.Status, null);
            }

            List<IPolyline> entities = [];
            foreach (SelectedObject selectedObject in promptResult.Value)
            {
                // Each match is resolved by handle as an IPolyline wrapper.
                var entity = transaction.GetObjectByHandle<IPolyline>(selectedObject.ObjectId.Handle.Value);
                entities.Add(entity);
            }

            return new PromptResultWrapper<IEnumerable<IPolyline>>(PromptStatus.OK, entities);
        }
        catch (Exception e)
        {
            // Any exception, including one thrown while resolving handles, is logged and reported
            // as Error with a null result.
            Logger.LogException(e, "Unexpected error occurred by applying filter: {0}");
            return new PromptResultWrapper<IEnumerable<IPolyline>>(PromptStatus.Error, null);
        }
    }

    /// <summary>
    ///     Gets all entities that currently are selected in the drawing.
    /// </summary>
    /// <returns>A collection of <see cref="IEntity" />s.</returns>
    public IEnumerable<IEntity> SelectImplied(ITransaction transaction, DBObjectOpenMode openMode)
    {
        // Returns an empty list when nothing is selected or the read fails at once. If an
        // exception occurs part-way, the entities added before it are still returned.
        List<IEntity> entities = [];
        try
        {
            var result = editor.SelectImplied();
            if (result.Value != null)
            {
                foreach (var objectId in result.Value.GetObjectIds())
                {
                    // The caller's openMode decides how each entity is opened.
                    entities.Add(transaction.GetObjectByHandle<IEntity>(objectId.Handle.Value, openMode));
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e,
                "An unexpected exception occurred while reading implied selection: {0}.");
        }

        return entities;
    }

    /// <summary>
    ///     Gets the relevant sewer handle from a nested object.
    /// </summary>
    /// <param name="transaction"></param>
    /// <param name="coordinate">The <see cref="ICoordinate" />.</param>
    /// <param name="databaseUnits"></param>
    /// <returns></returns>
    public long? GetNestedObjectHandle(ITransaction transaction, ICoordinate coordinate, Units databaseUnits)
    {
        // Create object for interactive nested object selection
        var promptNestedEntityOptions = new PromptNestedEntityOptions(string.Empty)
        {
            NonInteractivePickPoint = coordinate.ConvertToLocalUnits3d(databaseUnits, databaseUnits), UseNonInteractivePickPoint = true
        };

        // Get pipe/block handle from nested object
        var promptNestedEntityResult = editor.GetNestedEntity(promptNestedEntityOptions);
        // A non-OK status means nothing was picked at the point, so null is returned.
        if (promptNestedEntityResult.Status != CadPromptStatus.OK)
        {
            return null;
        }

        // Walks the containers that enclose the picked entity in the order returned. The first one
        // whose layer name contains "-S" wins.
        foreach (var objectId in promptNestedEntityResult.GetContainers())
        {
            // Containers that cannot be opened as an Entity come back null and are skipped.
            var entity = transaction.GetNativeObjectByHandle<Entity>(objectId.Handle.Value, DBObjectOpenMode.ForRead, false);
            if (entity != null && entity.Layer.Contains("-S"))
            {
                return objectId.Handle.Value;
            }
        }

        // When no container matches, or there are none, the handle of the picked entity itself is
        // returned.
        return promptNestedEntityResult.ObjectId.Handle.Value;
    }

    public void WriteMessage(string promptMessage)
    {
        // Prefixed with a line break so each message starts on its own command-line line.
        editor.WriteMessage($"\r\n{promptMessage}");
    }

    public void ToggleTooltipMode(TooltipMode mode)
    {
        // The handler is always removed first, so repeated calls never attach it twice, and any
        // mode other than Custom leaves it off.
        editor.PointMonitor -= _customTooltipsHandler;

        // Off and Custom both turn off the built-in rollover tips, and only Custom attaches the
        // handler. Any other value only detaches the handler and leaves RolloverTips unchanged.
        switch (mode)
        {
            case TooltipMode.Off:
                SystemVariables.RolloverTips = 0;
                break;
            case TooltipMode.Default:
                SystemVariables.RolloverTips = 1;
                break;
            case TooltipMode.Custom:
                SystemVariables.RolloverTips = 0;
                editor.PointMonitor += _customTooltipsHandler;
                break;
            default:
                break;
        }
    }

    private void ZoomToSelection(ITransaction transaction, IEnumerable<IEntity> selection)
    {
        // Set once any entity has contributed extents; without it the view is not touched.
        var zoomSet = false;
        // X and Y both at zero mark a corner as unset: the first extents replace it, and later
        // ones are merged with Min or Max.
        ICoordinate minPoint = new Coordinate(0, 0, 0);
        ICoordinate maxPoint = new Coordinate(0, 0, 0);

        var entitiesToZoom = selection
            .Select(x => x.Unwrap<Entity>(transaction))
            .Where(x => x != null);

        foreach (var entity in entitiesToZoom)
        {
            // Proxy entities are skipped.
            if (entity.IsAProxy)
            {
                continue;
            }

            // Only entities owned directly by model space count, so entities in other blocks or
            // layouts never affect the zoom.
            if (entity.BlockName != "*Model_Space")
            {
                continue;
            }

            try
            {
                // Reading GeometricExtents can throw for some entities. The catch logs that entity
                // and the loop goes on with the rest.
                var extents = entity.GeometricExtents;
                if (minPoint.X == 0 && minPoint.Y == 0)
                {
                    minPoint = new Coordinate(extents.MinPoint.X, extents.MinPoint.Y, 0);
                }
                else
                {
                    // Example: extents (1,2)-(5,6) and then (0.5,3)-(4,9) merge to min (0.5,2) and
                    // max (5,9).
                    minPoint = new Coordinate(Math.Min(minPoint.X, extents.MinPoint.X), Math.Min(minPoint.Y, extents.MinPoint.Y), 0);
                }

                if (maxPoint.X == 0 && maxPoint.Y == 0)
                {
                    maxPoint = new Coordinate(extents.MaxPoint.X, extents.MaxPoint.Y, 0);
                }
                else
                {
                    maxPoint = new Coordinate(Math.Max(maxPoint.X, extents.MaxPoint.X), Math.Max(maxPoint.Y, extents.MaxPoint.Y), 0);
                }

                zoomSet = true;
            }
            catch (Exception e)
            {
                Logger.LogException(e, $"Entity fo type {entity.GetType()} cannot be added to zoom selection: {{0}}.");
            }
        }

        if (zoomSet)
        {
            SetCurrentView(minPoint, maxPoint);
        }
    }
}
