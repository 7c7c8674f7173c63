/*
 * Shows a WPF tooltip for the drawing entities under the AutoCAD cursor, built from the metadata
 * each entity stores in its extended data. A point-monitor handler reaches the first constructed
 * instance through a static field and collects the handles of the picked entities. For certain
 * reference blocks it swaps in the nested object instead, reading an external drawing when that
 * object lives in an xref. One handle or several then go to the display methods, which turn each
 * entity's XData strings into metadata entries through MetaDataHelper and bind them to tooltip
 * views. A single tooltip window is kept in a field and closed before any new one is built.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Internal.Windows;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADWrappers.Documents;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.UI.Tooltips;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Tooltips;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils
{
    public class CustomTooltips
    {
        /// <summary>
        /// Holds only the first instance ever constructed, because later constructions leave it in
        /// place; the static handler does nothing until an instance exists.
        /// </summary>
        private static CustomTooltips _instance;
        /// <summary>
        /// The one tooltip currently open, or null when none is shown; each display method closes
        /// it before replacing it.
        /// </summary>
        private ToolTip _tipWindow;
        private readonly IDocumentManager _documentManager;
        private readonly IServiceContainer _serviceContainer;

        public CustomTooltips(IDocumentManager documentManager, IServiceContainer serviceContainer)
        {
            if (_instance == null)
            {
                _instance = this;
            }

            _documentManager = documentManager;
            _serviceContainer = serviceContainer;
        }

        /// <summary>
        /// Handler with the point-monitor event signature; it forwards to the stored instance, so
        /// the subscriber needs no reference to it.
        /// </summary>
        internal static void ShowInfo(object sender, PointMonitorEventArgs e)
        {
            _instance?.ShowInfo(e);
        }

        private void ShowInfo(PointMonitorEventArgs e)
        {
            if (_documentManager.ActiveDocument is { } doc)
            {
                // When the cursor is over nothing, the else branch below closes any open tooltip.
                var pickedEntities = e.Context.GetPickedEntities();
                if (pickedEntities.Any())
                {
                    var objectIds = new List<ObjectId>();
                    foreach (var entitySubPath in pickedEntities)
                    {
                        objectIds.AddRange(entitySubPath.GetObjectIds());
                    }

                    if (objectIds.Any())
                    {
                        using var transaction = doc.StartOpenCloseTransaction(true);
                        var handles = new List<long>();
                        foreach (var objectId in objectIds)
                        {
                            try
                            {
                                // Defaults to the picked object's own handle. The reference-block
                                // branch may replace it with a nested object's handle or with
                                // null, and a null handle adds nothing for this id.
                                long? handle = objectId.Handle.Value;
                                var entity = transaction.GetNativeObjectByHandle<Entity>(objectId.Handle.Value, DBObjectOpenMode.ForRead);
                                if (entity is BlockReference br && entity.Layer.Contains("X-XX-AL-REFERENTIE-G"))
                                {
                                    // Asks the editor for the object nested in the reference block
                                    // at the cursor, passing the computed point converted to a
                                    // coordinate in the document's units.
                                    handle = doc.Editor.GetNestedObjectHandle(transaction, e.Context.ComputedPoint.ConvertToICoordinate(doc.Units, doc.Units), doc.Units);

                                    if (handle.HasValue)
                                    {
                                        var bl = transaction.GetNativeObjectByHandle<BlockTableRecord>(br.BlockTableRecord.Handle.Value, DBObjectOpenMode.ForRead);
                                        if (bl.IsFromExternalReference)
                                        {
                                            // The xref's objects are not in the host database, so
                                            // the referenced drawing is read into a side database
                                            // and the nested handle is looked up there. This shows
                                            // that one entity and returns, ignoring any remaining
                                            // picked ids.
                                            using var extDb = new Database(false, true);
                                            var resolvedPath = doc.Database.ResolveXrefPath(bl.PathName);
                                            extDb.ReadDwgFile(resolvedPath, System.IO.FileShare.Read, false, string.Empty);
                                            extDb.ResolveXrefs(true, false);

                                            using var extService = new DatabaseWrapper(extDb, _serviceContainer);
                                            using var extTransaction = extService.StartTransaction();
                                            ShowEntityInfo(extTransaction, handle.Value);
                                            return;
                                        }
                                    }
                                }

                                // Deduplicates, so an object reached through several sub-paths
                                // counts once.
                                if (handle.HasValue && !handles.Contains(handle.Value))
                                {
                                    handles.Add(handle.Value);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure on one id is logged and the loop moves on to the next
                                // id.
                                Logger.LogException(ex, "Cannot load information for objects: {0}");
                            }
                        }

                        // With no handles collected nothing changes, and any tooltip already shown
                        // stays open.
                        if (handles.Count == 1)
                        {
                            ShowEntityInfo(transaction, handles[0]);
                        }
                        else if (handles.Count > 1)
                        {
                            ShowMultipleEntitiesInfo(transaction, handles);
                        }
                    }
                }
                else
                {
                    CloseTooltip();
                }
            }
        }

        /// <summary>
        /// Builds one entry per picked entity that is not a hatch and carries parseable metadata;
        /// hatches are skipped outright.
        /// </summary>
        private void ShowMultipleEntitiesInfo(ITransaction transaction, IEnumerable<long> handles)
        {
            CloseTooltip();
            _tipWindow = new ToolTip
            {
                MaxWidth = 620,
                MinWidth = 100
            };

            var info = new List<IEntityTooltip>();
            foreach (var handle in handles)
            {
                try
                {
                    var entity = transaction.GetNativeObjectByHandle<Entity>(handle, DBObjectOpenMode.ForRead);
                    if (entity is Hatch)
                    {
                        continue;
                    }

                    var toolTip = CreateEntityTooltip(transaction, entity);
                    if (toolTip != null)
                    {
                        info.Add(toolTip);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure abandons the remaining handles, while whatever was shown for
                    // earlier handles stays on screen.
                    Logger.LogException(ex, "Tooltip for multiple entities could not be loaded: {0}.");
                    return;
                }

                // This check sits inside the loop and runs after every handle that is not a hatch,
                // so the window content is rebuilt and shown again as entries accumulate. While
                // only one entry exists it uses the single-entity view and background.
                if (info.Any())
                {
                    if (info.Count() == 1)
                    {
                        ShowSingleEntity(info.First());
                    }
                    else
                    {
                        EntitiesTooltip multipleEntitiesTooltip = new EntitiesTooltip(info);

                        MultipleTooltipsContent multipleTooltipsContent = new MultipleTooltipsContent { DataContext = multipleEntitiesTooltip };
                        _tipWindow.Content = multipleTooltipsContent;
                        _tipWindow.Show();
                    }
                }
            }
        }

        /// <summary>
        /// If the entity has no parseable metadata, the new window is created but never shown.
        /// </summary>
        private void ShowEntityInfo(ITransaction transaction, long handle)
        {
            CloseTooltip();
            _tipWindow = new ToolTip
            {
                MaxWidth = 600,
                MinWidth = 100
            };

            var entity = transaction.GetNativeObjectByHandle<Entity>(handle, DBObjectOpenMode.ForRead);
            var info = CreateEntityTooltip(transaction, entity);
            if (info != null)
            {
                ShowSingleEntity(info);
            }
        }

        /// <summary>
        /// Returns null for a null entity, for one without XData, or when none of its XData values
        /// parse. The first XData value is the application name, which has no "::" separator, so
        /// the parser drops it.
        /// </summary>
        private IEntityTooltip CreateEntityTooltip(ITransaction transaction, Entity entity)
        {
            if (entity is not null && entity.XData is not null)
            {
                IEntityColor displayedColor = this.GetDisplayedColor(transaction, entity);
                var typedValues = entity.XData.AsArray();

                var data = new List<IElementMetaDataEntry>();
                foreach (var typedValue in typedValues)
                {
                    var itemData = MetaDataHelper.ParseMetaDataEntryFromString(typedValue.Value.ToString());
                    if (itemData is not null)
                    {
                        data.Add(itemData);
                    }
                }

                if (data.Any())
                {
                    // The entity's handle string and DXF class name identify it in the tooltip
                    // next to the parsed entries.
                    return new EntityTooltip(displayedColor, entity.ObjectId.Handle.ToString(), entity.ObjectId.ObjectClass.DxfName, data);
                }
            }

            return null;
        }

        /// <summary>
        /// Only a ByLayer colour is resolved, to the colour of the entity's layer; every other
        /// colour method is converted as it stands.
        /// </summary>
        private IEntityColor GetDisplayedColor(ITransaction transaction, Entity entity)
        {
            var color = entity.Color;
            if (color.ColorMethod == ColorMethod.ByLayer)
            {
                var layer = transaction.GetNativeObjectByHandle<LayerTableRecord>(entity.LayerId.Handle.Value, DBObjectOpenMode.ForRead);
                color = layer.Color;
            }

            return color.ConvertToEntityColor();
        }

        /// <summary>
        /// Relies on the caller having already assigned a fresh _tipWindow.
        /// </summary>
        private void ShowSingleEntity(IEntityTooltip tooltip)
        {
            TooltipContent content = new TooltipContent { DataContext = tooltip };
            _tipWindow.Content = content;
            _tipWindow.Background = Brushes.LightCyan;
            _tipWindow.Show();
        }

        private void CloseTooltip()
        {
            if (_tipWindow != null)
            {
                _tipWindow.Close();

                // Cleared so that a second close does nothing and the display methods always start
                // from a new window.
                _tipWindow = null;
            }
        }
    }
}
