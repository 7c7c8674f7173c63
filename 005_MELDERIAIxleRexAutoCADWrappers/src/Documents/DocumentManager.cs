/*
 * Adapts the AutoCAD document collection to IDocumentManager: native documents are wrapped in
 * DocumentWrapper objects, and the class opens, adds and activates documents and offers editor
 * helpers for selecting and zooming. The constructor wraps the document already current, then
 * subscribes to DocumentBecameCurrent, which replaces the cached wrapper, moves the
 * implied-selection subscription to it, raises ActiveDocumentChanged and applies the tooltip mode
 * from the loaded settings. Implied-selection changes on the cached wrapper become
 * ElementSelectionChanged by resolving each handle to an entity inside a new transaction. Most
 * helpers go through ActiveDocument, which yields null while the cached document is not loaded.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Coordinate = MELDERIA.IxleRex.Data.DataModels.Coordinate;
using DialogResult = System.Windows.Forms.DialogResult;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Handle = Autodesk.AutoCAD.DatabaseServices.Handle;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents
{
    public class DocumentManager : IDocumentManager
    {
        private readonly DocumentCollection _documentCollection;
        private readonly IEntityFactory _entityFactory;
        private readonly IProcessHandler _processHandler;
        private readonly IServiceContainer _serviceContainer;
        /// <summary>
        /// Wrapper of the last document that became current. It is read through ActiveDocument,
        /// which hides it unless it is loaded, and it is replaced on each DocumentBecameCurrent
        /// that carries a non-null document.
        /// </summary>
        private IDocument _activeDocument;

        public DocumentManager(DocumentCollection documentCollection, IEntityFactory entityFactory, IProcessHandler processHandler,
            IServiceContainer serviceContainer)
        {
            _documentCollection = documentCollection;
            _entityFactory = entityFactory;
            _processHandler = processHandler;
            _serviceContainer = serviceContainer;
            // The document already current at construction is wrapped here; later changes are
            // tracked through this event.
            if (_documentCollection.MdiActiveDocument != null)
            {
                _activeDocument = new DocumentWrapper(_documentCollection.MdiActiveDocument, _entityFactory, _serviceContainer);
                _activeDocument.ImpliedSelectionChanged += OnImpliedSelectionChanged;
            }

            _documentCollection.DocumentBecameCurrent += DocumentBecameCurrent;
        }

        /// <summary>
        /// The sequence is built with Select and is resolved only when enumerated. The transaction
        /// it reads from is disposed once the handlers return.
        /// </summary>
        public event EventHandler<IEnumerable<IEntity>> ElementSelectionChanged;

        public IDocument ActiveDocument
        {
            get
            {
                // A wrapper whose document is not loaded counts as no active document. Callers get
                // null both when nothing was ever current and when the cached document is no
                // longer loaded.
                if (_activeDocument?.IsLoaded == true)
                {
                    return _activeDocument;
                }

                return null;
            }
        }

        public event Action ActiveDocumentChanged;

        public void Activate(IDocument document)
        {
            // A document that does not unwrap to a native AutoCAD Document is ignored without any
            // error.
            if (document.Unwrap() is Document unwrapedDocument)
            {
                _documentCollection.MdiActiveDocument = unwrapedDocument;
            }
        }

        public IDocument Add(string templateFileName)
        {
            var document = _documentCollection.Add(templateFileName);
            // The new document gets its own wrapper here. The cached active wrapper is replaced
            // only when DocumentBecameCurrent fires.
            return new DocumentWrapper(document, _entityFactory, _serviceContainer);
        }

        public IEntityColor ShowColorDialog(IEntityColor startColor = null)
        {
            var colorDialog = new ColorDialog();
            if (startColor != null)
            {
                colorDialog.Color = startColor.ConvertToAutoCADColor();
            }

            // Only the ACI and true-color tabs are offered in the dialog.
            colorDialog.SetDialogTabs(ColorDialog.ColorTabs.ACITab | ColorDialog.ColorTabs.TrueColorTab);
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                Autodesk.AutoCAD.Colors.Color color = colorDialog.Color;
                // ByLayer, ByBlock and ByAci colors are returned with the last flag false, and
                // ByColor (true color) with true. Any other color method, or a cancelled dialog,
                // falls through to null.
                switch (color.ColorMethod)
                {
                    case Autodesk.AutoCAD.Colors.ColorMethod.ByLayer:
                    case Autodesk.AutoCAD.Colors.ColorMethod.ByBlock:
                    case Autodesk.AutoCAD.Colors.ColorMethod.ByAci:
                        return new EntityColor(color.ColorIndex, color.Red, color.Green, color.Blue, false);

                    case Autodesk.AutoCAD.Colors.ColorMethod.ByColor:
                        return new EntityColor(color.ColorIndex, color.Red, color.Green, color.Blue, true);
                }
            }

            return null;
        }

        public void SelectAndZoomToEntity(long handle, bool addToCurrentSelection)
        {
            // Nothing happens without a loaded active document. The entity is looked up by handle,
            // selected and zoomed to, all in one committed transaction.
            if (ActiveDocument != null)
            {
                using ITransaction transaction = ActiveDocument.StartTransaction();
                IEntity entity = transaction.GetObjectByHandle<IEntity>(handle);
                ActiveDocument.Editor.SelectEntityAndZoom(transaction, entity, addToCurrentSelection);
                transaction.Commit();
            }
        }

        public void UnselectEntity(long handle)
        {
            if (ActiveDocument != null)
            {
                using ITransaction transaction = ActiveDocument.StartTransaction();
                ActiveDocument.Editor.UnselectEntityAndZoom(transaction, handle);
                transaction.Commit();
            }
        }

        public void ZoomTo(IPolyline polyline, bool setImpliedSelection)
        {
            // Null or vertex-less polylines are ignored. The view becomes the axis-aligned
            // bounding box of the vertices; for example, (2,5), (8,1) and (4,9) give min (2,1) and
            // max (8,9).
            if (polyline != null && polyline.Coordinates.Any())
            {
                Coordinate min = new Coordinate(polyline.Coordinates.Min(c => c.X), polyline.Coordinates.Min(c => c.Y));
                Coordinate max = new Coordinate(polyline.Coordinates.Max(c => c.X), polyline.Coordinates.Max(c => c.Y));

                // When there is no active document, nothing is done.
                IDocument document = ActiveDocument;
                if (document == null)
                {
                    return;
                }

                document.Editor.SetCurrentView(min, max);

                // This transaction only serves SetImpliedSelection and is disposed when the block
                // ends.
                if (setImpliedSelection)
                {
                    using ITransaction transaction = document.StartTransaction();
                    document.Editor.SetImpliedSelection(transaction, polyline);
                }
            }
        }

        /// <summary>
        /// Requires a loaded active document, since ActiveDocument is used here without a null
        /// check.
        /// </summary>
        public bool ValidateLineType(string lineType)
        {
            using ITransaction transaction = ActiveDocument.StartTransaction();
            return ActiveDocument.Database.ValidateLineType(transaction, lineType);
        }

        /// <summary>
        /// Uses the caller's transaction and the active document's model space. Each object id in
        /// that block table record is opened as an Entity and wrapped through EntityWrapperFactory,
        /// keeping model space order.
        /// </summary>
        public IEnumerable<IEntity> LoadModelSpace(ITransaction transaction)
        {
            List<IEntity> elements = new List<IEntity>();
            var modelSpace = transaction.GetNativeObjectByHandle<BlockTableRecord>(ActiveDocument.Database.GetModelSpaceHandle(transaction));
            foreach (ObjectId oid in modelSpace)
            {
                using var entity = transaction.GetNativeObjectByHandle<Entity>(oid.Handle.Value);
                elements.Add((IEntity)EntityWrapperFactory.CreateEntityWrapper(entity));
            }

            return elements;
        }

        /// <summary>
        /// Convert a handle value into its string representation.
        /// </summary>
        /// <param name="handle">The handle to convert.</param>
        /// <returns>The string representation of the supplied handle.</returns>
        public string ConvertHandleValueToString(long handle)
        {
            // For example, the handle value 255 gives "FF", because AutoCAD handles print as
            // hexadecimal.
            return new Handle(handle).ToString();
        }

        public IDocument OpenFile(string fileName, bool forReadOnly)
        {
            // The returned wrapper is separate from the cached active one until
            // DocumentBecameCurrent replaces it.
            var databaseDocument = _documentCollection.Open(fileName, forReadOnly);
            return new DocumentWrapper(databaseDocument, _entityFactory, _serviceContainer);
        }

        public IDatabase ReadDwg(string filePath)
        {
            // The database is built without default drawing content and without a document, so the
            // file is read in the background. It is opened for read with read sharing, code-page
            // conversion allowed and an empty password.
            Database database = new Database(false, true);
            database.ReadDwgFile(filePath, FileOpenMode.OpenForReadAndReadShare, true, string.Empty);
            return new DatabaseWrapper(database, _serviceContainer);
        }

        public void SaveDocumentAndCloseAutoCAD(bool restart = false)
        {
            // No saving is done in this method; closing, and restarting when requested, is left
            // entirely to the process handler.
            _processHandler.CloseApplication(restart);
        }

        public bool IsDocumentSaved()
        {
            // DWGTITLED is 0 while the drawing has never been saved under a name and nonzero once
            // it has. The value comes back boxed as a short, hence the cast.
            return (short)Application.GetSystemVariable("DWGTITLED") != 0;
        }

        private void NotifyElementSelectionChanged(IDocument document, IEnumerable<long> selectedHandles)
        {
            using ITransaction transaction = document.StartTransaction();
            IEnumerable<IEntity> selectedEntities = selectedHandles.Select(h => transaction.GetObjectByHandle<IEntity>(h));
            ElementSelectionChanged?.Invoke(this, selectedEntities);
        }

        private void OnImpliedSelectionChanged(object sender, IEnumerable<long> selectedHandles)
        {
            // The sender is the wrapper that raised the event; a sender that is not an IDocument
            // arrives here as null.
            NotifyElementSelectionChanged(sender as IDocument, selectedHandles);
        }

        /// <summary>
        /// Event triggered when the document became the active.
        /// </summary>
        /// <param name="sender">The object that owns the triggered event.</param>
        /// <param name="documentCollectionEventArgs">The document that triggered the event.</param>
        private void DocumentBecameCurrent(object sender, DocumentCollectionEventArgs documentCollectionEventArgs)
        {
            // Unsubscribing from the old wrapper first means selection events come only from the
            // newly current document.
            if (_activeDocument != null)
            {
                _activeDocument.ImpliedSelectionChanged -= OnImpliedSelectionChanged;
            }

            // When the event carries no document, the old wrapper stays cached but unsubscribed,
            // and ActiveDocumentChanged is not raised.
            if (documentCollectionEventArgs.Document != null)
            {
                _activeDocument = new DocumentWrapper(documentCollectionEventArgs.Document, _entityFactory, _serviceContainer);

                _activeDocument.ImpliedSelectionChanged += OnImpliedSelectionChanged;
                // Raised after the new wrapper is cached and subscribed, so handlers already see
                // it through ActiveDocument, provided it is loaded.
                ActiveDocumentChanged?.Invoke();

                // The tooltip mode from the loaded settings is applied again on every switch of
                // the current document.
                TooltipMode toolTipMode = IxleRexSettings.LoadedSettings.GeneralSettings.TooltipMode.Value;
                _activeDocument.Editor.ToggleTooltipMode(toolTipMode);
            }
        }
    }
}
