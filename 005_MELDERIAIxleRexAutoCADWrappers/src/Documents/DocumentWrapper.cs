/*
 * Wraps one AutoCAD document behind the IDocument interface, handing out transactions, reading and
 * changing drawing settings, and queuing command strings on the document's command line. Most work
 * either runs inside an ITransaction from StartTransaction or StartOpenCloseTransaction, which can
 * also take a document lock, or is sent through SendCommand, which queues text for AutoCAD to run
 * once control returns to it. Symbol insertion chains an outer transaction with nested placement
 * and rotation jigs. The Collect methods gather layouts, block references, layers, objects and
 * styles through CollectObjectsHelper. Native implied-selection changes are turned into lists of
 * handles, and bubble messages are marshalled onto one shared dispatcher thread.
 */
#region Autodesk AutoCAD Assemblies

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;

#endregion Autodesk AutoCAD Assemblies

using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.AutoCADWrappers.Jigs;
using MELDERIA.IxleRex.AutoCADWrappers.Utils;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using Units = MELDERIA.Desktop.Common.Enumerations.Units;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents
{
    /// <summary>
    /// Holds the native document for the wrapper's whole life and passes it to the native API when
    /// disposed.
    /// </summary>
    public class DocumentWrapper : IDocument, IDisposable
    {
        private readonly Autodesk.AutoCAD.ApplicationServices.Document _document;
        private readonly IEntityFactory _entityFactory;
        /// <summary>
        /// Set once by Dispose(bool), so a second Dispose call does nothing.
        /// </summary>
        private bool _disposedValue;

        /// <summary>
        /// Raised without arguments when the native document starts to close.
        /// </summary>
        public event Action BeginDocumentClose;

        /// <summary>
        /// Raised with the handles of the current implied selection each time the native selection
        /// changes; the list is empty when nothing is selected.
        /// </summary>
        public event EventHandler<IEnumerable<long>> ImpliedSelectionChanged;

        public DocumentWrapper(Autodesk.AutoCAD.ApplicationServices.Document document, IEntityFactory entityFactory, IServiceContainer serviceContainer)
        {
            _document = document;
            _entityFactory = entityFactory;

            // Database and Editor are built once here and shared by every transaction and jig this
            // wrapper starts.
            Database = new DatabaseWrapper(_document.Database, serviceContainer);
            Editor = new EditorWrapper(_document.Editor);

            _document.ImpliedSelectionChanged += NotifySelectionChanged;
            // The lambda drops the native sender and event arguments, so subscribers only learn
            // that closing has begun.
            _document.BeginDocumentClose += (s, e) => BeginDocumentClose?.Invoke();
        }

        public IEditor Editor { get; }
        public IDatabase Database { get; }

        public Units Units
        {
            // Reads the INSUNITS value on every call, so outside changes to the drawing's units
            // are seen right away.
            get { return _document.Database.Insunits.ConvertToUnits(); }
            set
            {
                // The database is written from outside a command, so the document is locked for
                // the write and unlocked when the using block ends.
                using (_document.LockDocument())
                {
                    _document.Database.Insunits = value.ConvertToUnitsValue();
                }
            }
        }

        public string Name => _document.Name;

        public string DwgFolder
        {
            get
            {
                // A drawing name without a directory part, for example "Drawing1.dwg", yields an
                // empty folder, and the temp path is returned instead.
                var folder = Path.GetDirectoryName(_document.Name);
                if (string.IsNullOrEmpty(folder)) { folder = Path.GetTempPath(); }
                return folder;
            }
        }

        public bool IsLoaded => !_document.IsDisposed;

        /// <summary>
        /// CMDNAMES holds the names of the active commands, joined by apostrophes when commands are
        /// nested.
        /// </summary>
        private static string CommandNames => (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDNAMES");

        public ITransaction StartTransaction(bool lockDocument = true)
        {
            // The lock is taken before the transaction starts and is handed to the wrapper
            // together with it; when lockDocument is false, null is passed and no lock is taken
            // here.
            var documentLock = lockDocument ? _document.LockDocument() : null;
            return new TransactionWrapper(Database, _document.Database.TransactionManager.StartTransaction(), documentLock);
        }

        public ITransaction StartOpenCloseTransaction(bool lockDocument = true)
        {
            var documentLock = lockDocument ? _document.LockDocument() : null;
            return new TransactionWrapper(Database, _document.Database.TransactionManager.StartOpenCloseTransaction(), documentLock);
        }

        public object Unwrap() => _document;

        public void CloseAndSave()
        {
            // A document with an empty name has no path to save to, so the call does nothing.
            if (!string.IsNullOrEmpty(_document.Name))
            {
                CloseAndSave(_document.Name);
            }
        }

        public void CloseAndSave(string path)
        {
            Autodesk.AutoCAD.ApplicationServices.DocumentExtension.CloseAndSave(_document, path);
        }

        public void SendCommand(AutoCADCommands command, params string[] options)
        {
            SendCommand(command.ToString(), true, options);
        }

        public void SendCommand(string command, bool echo = true, params string[] options)
        {
            // Only the command is uppercased; options are appended unchanged, so quoted names keep
            // their case.
            var commandString = command.ToUpper();

            if (options.Length == 0)
            {
                commandString += "\n";
            }
            else
            {
                // Options are joined with single spaces and the line ends with a newline that
                // submits it, e.g. ("-bedit", "\"Door\"") becomes "-BEDIT \"Door\"\n"; with no
                // options, "DIM" becomes "DIM\n".
                commandString = commandString + " " + string.Join(" ", options) + "\n";
            }

            // option flags: https://help.autodesk.com/view/OARX/2021/ENU/?guid=OARX-RefManual-__cpp_ref__06__06_acedcoreps_8h_source_html
            _document.SendStringToExecute(commandString, true, false, echo);
        }

        public void SendHatchesToBackInBlock(string blockName)
        {
            // Each call queues one line, so the four commands run in this order after control
            // returns to AutoCAD; the block name is quoted so that names containing spaces reach
            // the editor as one argument.
            SendCommand("-bedit", true, "\"" + blockName + "\"");
            SendCommand(AutoCADCommands.ColorCyan);
            SendCommand(AutoCADCommands.HatchToBack);
            SendCommand(AutoCADCommands.BClose);
        }

        public void RefreshExternalReferences(string filePath)
        {
            // The xref is addressed by file name without folder or extension, so
            // "C:\plans\Site.dwg" sends "-XREF R \"Site\"\n".
            SendCommand("-xref r", true, "\"" + Path.GetFileNameWithoutExtension(filePath) + "\"");
        }

        public void ShowBubbleMessage(string caption, string message, bool isError)
        {
            ShowBubbleMessage_ThreadSafe(caption, message, isError);
        }

        public void InsertImage(ITransaction transaction, long rasterImageHandle, IPolyline clipBoundary, ICoordinate insertionPoint, double height, double width)
        {
            try
            {
                // The image definition is opened for write so that AssociateRasterDef can link the
                // new image to it.
                using (var imageDef = transaction.GetNativeObjectByHandle<Autodesk.AutoCAD.DatabaseServices.RasterImageDef>(rasterImageHandle, DBObjectOpenMode.ForWrite, false))
                using (var image = new Autodesk.AutoCAD.DatabaseServices.RasterImage())
                {
                    image.ImageDefId = imageDef.ObjectId;
                    // The origin is the insertion point, and the U and V vectors carry width and
                    // height, each converted from local units into the drawing's units, so the
                    // vector lengths set the image size.
                    image.Orientation = new Autodesk.AutoCAD.Geometry.CoordinateSystem3d(
                        insertionPoint.ConvertToLocalUnits3d(Units, Units.LocalUnits),
                        new Autodesk.AutoCAD.Geometry.Vector3d(Desktop.Common.Utils.UnitHelper.ConvertUnits(Units.LocalUnits, Units, width), 0, 0),
                        new Autodesk.AutoCAD.Geometry.Vector3d(0, Desktop.Common.Utils.UnitHelper.ConvertUnits(Units.LocalUnits, Units, height), 0));
                    image.Rotation = 0;
                    image.ImageTransparency = true;
                    if (clipBoundary != null)
                    {
                        // Clip points are mapped through the inverse of the pixel-to-model
                        // transform, so the boundary is given in the image's pixel space rather
                        // than model space.
                        var clippingPoints = clipBoundary.ConvertToClippingPoints(image.PixelToModelTransform.Inverse(), Units);
                        image.SetClipBoundary(Autodesk.AutoCAD.DatabaseServices.ClipBoundaryType.Poly, clippingPoints);
                    }
                    transaction.AddNewlyCreatedDBObject(image, true);
                    // Runs only after the image has been added to the transaction.
                    image.AssociateRasterDef(imageDef);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller gets no sign that the image
                // was not inserted.
                Desktop.Common.Utils.Logger.LogException(ex, "An unexpected error occurred while inserting image into document: {0}.");
            }
        }

        public void InsertHatching(string hatchName)
        {
            // The hatch pattern name and a scale of 1 are stored and committed before the command
            // is queued, so the hatch command picks them up when it runs.
            using (var transaction = StartTransaction())
            {
                SystemVariables.HatchPatternName = hatchName;
                SystemVariables.HatchPatternScale = 1;
                transaction.Commit();
            }

            // Queued with the same activate and echo flags that SendCommand uses; the trailing
            // space submits the last option.
            _document.SendStringToExecute("-BHATCH O D L N ", true, false, true);
        }

        public void InsertEntity(ITransaction transaction, IEntity entity)
        {
            transaction.AddNewlyCreatedDBObject(entity, false);
        }

        public async Task InsertText(string fontName, int scale, string textHeight, bool italic, bool annotative)
        {
            // The text style is loaded and made ready under a document lock before TEXT is queued.
            await LoadTextStyle(fontName, scale, textHeight, italic, annotative);

            SendCommand(AutoCADCommands.TEXT);
        }

        public async Task<long?> LoadTextStyle(string fontName, int scale, string textHeight, bool italic, bool annotative)
        {
            using (_document.LockDocument())
            {
                // The lock is held until the database call has finished.
                return await Database.LoadTextStyle(fontName, scale, textHeight, italic, annotative);
            }
        }

        public async Task InsertDimension(IDimensionStyle dimensionStyle)
        {
            // Active commands are cancelled first so that DIM starts at the command prompt instead
            // of feeding into a running command.
            ClearCommands();
            await SetDimensionStyle(dimensionStyle);
            SendCommand(AutoCADCommands.DIM);
        }

        public async Task InsertMultileader(IMultileaderStyle multileaderStyle)
        {
            ClearCommands();
            await SetMultileaderStyle(multileaderStyle);
            SendCommand(AutoCADCommands.MLEADER);
        }

        public async Task<long?> SetTextStyle(ITextStyle textStyle)
        {
            // Forwards the style's font, scale, height, italic and annotative settings and returns
            // the handle that LoadTextStyle yields.
            return await LoadTextStyle(textStyle.FontName, textStyle.Scale, textStyle.TextHeight, textStyle.Italic, textStyle.Annotative);
        }

        public async Task SetDimensionStyle(IDimensionStyle dimensionStyle)
        {
            using (_document.LockDocument())
            {
                await Database.SetDimensionStyle(dimensionStyle);
            }
        }

        public async Task SetMultileaderStyle(IMultileaderStyle multileaderStyle)
        {
            using (_document.LockDocument())
            {
                await Database.SetMultileaderStyle(multileaderStyle);
            }
        }

        public bool InsertBlock(ITransaction transaction, IBlockReference blockReference)
        {
            // Returns the jig's result, which tells whether the user finished placing the
            // reference.
            return InsertBlockJig.Run(transaction, Editor, blockReference.Unwrap<Autodesk.AutoCAD.DatabaseServices.BlockReference>(transaction));
        }

        public bool InsertSymbol(IBlockAttributeHandler blockAttributeHandler, string symbolFolder, string symbolName, double scale)
        {
            // Symbols are looked up as a DWG file named after the symbol inside symbolFolder.
            var dwgName = symbolName + ".dwg";
            IEnumerable<IBlockAttribute> blockAttributes = null;
            IDictionary<long, long> attReferences = null;

            using (var transaction = StartTransaction())
            {
                // CreateSymbol may yield null, in which case the method returns false without
                // starting a jig.
                using (var blockReference = _entityFactory.CreateSymbol(this, transaction, symbolFolder, dwgName, scale)?.Unwrap<Autodesk.AutoCAD.DatabaseServices.BlockReference>(transaction))
                {
                    if (blockReference != null && !blockReference.IsDisposed)
                    {
                        blockAttributes = blockReference.LoadAttributes(transaction);
                        // Maps each attribute reference handle to its definition handle so that
                        // the jigs can keep attributes in step with the moving block; ToDictionary
                        // throws if two attributes share a reference handle.
                        attReferences = blockAttributes.ToDictionary(x => x.ReferenceHandle, x => x.DefinitionHandle);

                        using (var placementTransaction = StartTransaction())
                        {
                            // Placement runs in its own nested transaction; if the user cancels,
                            // that transaction is aborted and the method returns false before the
                            // outer transaction is committed.
                            if (!InsertBlockJig.Run(placementTransaction, Editor, blockReference, attReferences))
                            {
                                placementTransaction.Abort();
                                return false;
                            }

                            blockReference.Highlight();
                            placementTransaction.Commit();
                        }

                        using (var rotationTransaction = StartTransaction())
                        {
                            // Rotation is a second, separate step with its own transaction, so a
                            // cancel here undoes only the rotation step and the outer transaction
                            // is still not committed.
                            if (!RotateBlockJig.Run(Editor, blockReference, rotationTransaction, attReferences))
                            {
                                rotationTransaction.Abort();
                                return false;
                            }

                            blockReference.Highlight();
                            rotationTransaction.Commit();
                        }

                        if (blockAttributes != null && blockAttributes.Any())
                        {
                            // The handler is called only when the symbol has attributes, and it
                            // runs before the outer commit.
                            blockAttributeHandler.UpdateAttributes(blockAttributes);
                        }

                        transaction.Commit();
                        return true;
                    }

                    return false;
                }
            }
        }

        public IEnumerable<IDocumentLayout> CollectLayouts(ITransaction transaction)
        {
            // Layouts are read from the layout dictionary, addressed by its handle.
            return CollectObjectsHelper.CollectLayouts(transaction, _document.Database.LayoutDictionaryId.Handle.Value);
        }

        public IEnumerable<IBlockReference> CollectBlockReferences(ITransaction transaction, IEnumerable<IDocumentLayout> layouts, bool includeExternalReferences)
        {
            // The dictionary is shared across all layouts and passed by ref, so the helper adds
            // every layout's references to one collection; only its values are returned.
            var modelSpacesBlockReferences = new Dictionary<string, IBlockReference>();
            foreach (var layout in layouts)
            {
                var blockTableRecord = transaction.GetNativeObjectByHandle<Autodesk.AutoCAD.DatabaseServices.BlockTableRecord>(layout.BlockTableRecordHandle, DBObjectOpenMode.ForRead, false);
                CollectObjectsHelper.CollectBlockReferences(transaction, Database, blockTableRecord, includeExternalReferences, ref modelSpacesBlockReferences);
            }

            return modelSpacesBlockReferences.Values;
        }

        public IEnumerable<ILayerItem> CollectLayerItems(ITransaction transaction, IEnumerable<IBlockReference> blockReferences, bool includeDefaultLayers, bool includeExternalReferences)
        {
            // Layers of this drawing come first in the result, followed by layers from references.
            var layerItemsFromSelf = CollectObjectsHelper.CollectLayerItems(Database, includeDefaultLayers);
            var layerItemsFromReferences = new List<ILayerItem>();

            if (includeExternalReferences)
            {
                // Reference layers are collected only when includeExternalReferences is true;
                // otherwise the list stays empty and the result holds only this drawing's layers.
                layerItemsFromReferences = CollectObjectsHelper.CollectLayerItemsFromReferences(transaction, Database, blockReferences, includeDefaultLayers).ToList();
            }

            layerItemsFromSelf.AddRange(layerItemsFromReferences);

            return layerItemsFromSelf;
        }

        public IEnumerable<IObjectItem> CollectObjectItems(ITransaction transaction, IEnumerable<IDocumentLayout> layouts, IEnumerable<IBlockReference> blockReferences, IEnumerable<long> filterObjectHandles, bool includeExternalReferences)
        {
            var objectItemsFromSelf = new List<IObjectItem>();
            foreach (var layout in layouts)
            {
                var layoutName = layout.Name;
                var blockTableRecord = transaction.GetNativeObjectByHandle<Autodesk.AutoCAD.DatabaseServices.BlockTableRecord>(layout.BlockTableRecordHandle, DBObjectOpenMode.ForRead, false);
                // Each layout's block table record is scanned under the layout's own name, with
                // the same handle filter applied to every layout.
                objectItemsFromSelf.AddRange(CollectObjectsHelper.CollectObjectItems(transaction, blockTableRecord, layoutName, false, filterObjectHandles));
            }

            // Objects inside block references are added after all layout objects, with
            // includeExternalReferences and the handle filter passed through.
            objectItemsFromSelf.AddRange(CollectObjectsHelper.CollectObjectItemsFromReferences(transaction, Database, blockReferences, includeExternalReferences, filterObjectHandles));

            return objectItemsFromSelf;
        }

        public IEnumerable<IStyleItem> CollectStyleItems(ITransaction transaction, bool includeDefaultStyles)
        {
            // Text, dimension and multileader styles are read from their own tables or
            // dictionaries and joined in that order into one sequence.
            return CollectObjectsHelper.CollectTextStyles(transaction, _document.Database.TextStyleTableId.Handle.Value, includeDefaultStyles)
                .Concat(CollectObjectsHelper.CollectDimensionStyles(transaction, _document.Database.DimStyleTableId.Handle.Value, includeDefaultStyles))
                .Concat(CollectObjectsHelper.CollectMLeaderStyles(transaction, _document.Database.MLeaderStyleDictionaryId.Handle.Value, includeDefaultStyles));
        }

        public string CaptureScreenshot(string saveFilePath = "")
        {
            try
            {
                // The device-independent window size is truncated to whole pixels and used as the
                // size of the preview image.
                var windowSize = new Size((int)_document.Window.DeviceIndependentSize.Width, (int)_document.Window.DeviceIndependentSize.Height);
                using (var bitmap = Autodesk.AutoCAD.ApplicationServices.DocumentExtension.CapturePreviewImage(_document, (uint)windowSize.Width, (uint)windowSize.Height))
                {
                    if (string.IsNullOrEmpty(saveFilePath))
                    {
                        // Without a target path a new temp file name is created and the image is
                        // saved under it.
                        saveFilePath = Path.GetTempFileName();
                    }

                    bitmap.Save(saveFilePath);
                }
            }
            catch (Exception ex)
            {
                Desktop.Common.Utils.Logger.LogException(ex, "An unexpected error occurred while capturing screenshot: {0}.");
            }

            // Returns the path that was used, whether given or generated.
            return saveFilePath;
        }

        public void Remove(ITransaction transaction, string name, string klicNumber)
        {
            // Only the current space is searched, so references in other layouts are not erased.
            var block = transaction.GetNativeObjectByHandle<Autodesk.AutoCAD.DatabaseServices.BlockTableRecord>(Database.CurrentSpaceHandle, DBObjectOpenMode.ForRead, false);
            var referenceName = "Klicmelding_xref_" + klicNumber;

            var isErased = false;
            foreach (var id in block)
            {
                var reference = transaction.GetNativeObjectByHandle<Autodesk.AutoCAD.DatabaseServices.Entity>(id.Handle.Value, DBObjectOpenMode.ForRead, false) as Autodesk.AutoCAD.DatabaseServices.BlockReference;
                // Matches on the exact block name "Klicmelding_xref_" followed by klicNumber;
                // every matching reference is erased, not just the first.
                if (reference != null && reference.Name == referenceName)
                {
                    isErased = true;
                    // Each entity is opened for read, and only the matches are upgraded to write
                    // before they are erased.
                    reference.UpgradeOpen();
                    reference.Erase();
                }
            }

            // When nothing matched, only a warning is logged and the method returns normally.
            if (!isErased)
            {
                Desktop.Common.Utils.Logger.LogAction(Desktop.Common.Enumerations.LogLevel.LogWarning, "An attempt was made to recmove klic message with number " + klicNumber + " but this does not exist in the dwg.");
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Only the native document is disposed here; the Database and Editor wrappers
                    // are left alone.
                    DisposableHelper.DisposeAutoCADObjects(_document);
                }

                _disposedValue = true;
            }
        }

        private void NotifySelectionChanged(object sender, EventArgs e)
        {
            var impliedSelection = new List<long>();
            // SelectImplied returns a null value when nothing is preselected, so the event then
            // carries an empty list.
            var selectionResult = _document.Editor.SelectImplied();
            if (selectionResult.Value != null)
            {
                foreach (var item in selectionResult.Value.GetObjectIds())
                {
                    impliedSelection.Add(item.Handle.Value);
                }
            }

            ImpliedSelectionChanged?.Invoke(this, impliedSelection);
        }

        private void ClearCommands()
        {
            // An empty CMDNAMES means no command is running, and nothing is sent.
            var commandNames = CommandNames;
            if (commandNames.Length > 0)
            {
                var commandStack = commandNames.Split('\'');
                // Splitting on apostrophes gives one entry per active or nested command, and one
                // character with code 3 is sent for each entry; "LINE'ZOOM" gives two, followed by
                // a space.
                var commands = string.Join(string.Empty, commandStack.Select(_ => (char)3));
                _document.SendStringToExecute(commands + " ", true, false, true);
            }
        }

        private void EscapeCommand()
        {
            // https://help.autodesk.com/view/OARX/2023/ENU/?guid=OARX-RefManual-sendstringtoexecutemacro
            // https://help.autodesk.com/view/OARX/2022/ENU/?guid=OARX-RefManual-sendModelesStringtoexecutemacro
            _document.SendStringToExecute("\u0003\u0003", false, true, false);
        }

        /// <summary>
        /// Attempts to show a bubble message. This action is executed on the UI thread.
        /// </summary>
        /// <param name="caption">The title of the bubble</param>
        /// <param name="message">The message to display in the bubble</param>
        /// <param name="isError">True if the bubble should display an error icon (red), otherwise false</param>
        private void ShowBubbleMessage_ThreadSafe(string caption, string message, bool isError)
        {
            // Dispatcher.Invoke blocks the caller until the bubble code has run. It runs on the
            // thread that owns _syncDispatcher, which is the thread that first initialised this type.
            _syncDispatcher.Invoke(() =>
            {
                // Exceptions are caught inside the dispatched delegate, so a failure to show the
                // bubble is logged and does not reach the caller of Invoke.
                try
                {
                    // A new tray item is created and added to the status bar for each message, and
                    // the bubble is shown from it.
                    var trayItem = new TrayItem { ToolTipText = message };
                    Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.TrayItems.Add(trayItem);

                    var bubbleWindow = new TrayItemBubbleWindow()
                    {
                        Title = caption,
                        Text = message,
                        IconType = isError ? IconType.Critical : IconType.Information
                    };
                    trayItem.ShowBubbleWindow(bubbleWindow);
                    Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.Update();

                    // The bubble is closed after 5000 ms, marshalled back onto the dispatcher
                    // thread.
                    Task.Delay(5000).ContinueWith(t => _syncDispatcher.BeginInvoke(new Action(() => trayItem.CloseBubbleWindows())));
                }
                catch (Exception ex)
                {
                    Desktop.Common.Utils.Logger.LogException(ex, "Unexpected exception occurred while trying to show a bubble message {0}.");
                }
            });
        }

        /// <summary>
        /// The dispatcher of the thread that first initialised this type, taken once per process.
        /// </summary>
        private static readonly Dispatcher _syncDispatcher = Dispatcher.CurrentDispatcher;

        public double GetCurrentAnnotaiveScaleFactor(ITransaction transaction)
        {
            // Falls back to 10 when the drawing has no current annotation scale.
            var scaleFactor = 10d;
            var cAnnoScale = _document.Database.Cannoscale;
            if (cAnnoScale != null)
                scaleFactor = cAnnoScale.DrawingUnits * 1000;

            return scaleFactor;
        }
    }
}
