using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Interfaces.Models;
using System;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    /// <summary>
    ///  Represents native @DocumentManager object
    /// </summary>
    public interface IDocumentManager
    {
        /// <summary>
        /// Raised with the wrappers of the entities that are now selected.
        /// </summary>
        event EventHandler<IEnumerable<IEntity>> ElementSelectionChanged;
        event Action ActiveDocumentChanged;

        /// <summary>
        /// Can change at any moment. Listen to ActiveDocumentChanged rather than keeping a
        /// reference.
        /// </summary>
        IDocument ActiveDocument { get; }

        /// <summary>
        /// Returns the chosen colour, or presumably null when the dialog is cancelled.
        /// </summary>
        IEntityColor ShowColorDialog(IEntityColor startColor = null);

        /// <summary>
        /// Zooms to the polyline's extents. If setImpliedSelection is true, it also selects the
        /// polyline.
        /// </summary>
        void ZoomTo(IPolyline polyline, bool setImpliedSelection);

        /// <summary>
        /// Activates the document in the IxleRex window of the application.
        /// </summary>
        /// <param name="document"></param>
        void Activate(IDocument document);

        /// <summary>
        /// Adds new drawing to the collection of opened IxleRex drawings.
        /// </summary>
        /// <param name="templateFileName"></param>
        IDocument Add(string templateFileName);
        /// <summary>
        /// Checks the line type against the active document.
        /// </summary>
        bool ValidateLineType(string lineType);

        /// <summary>
        /// Returns all entities in model space.
        /// </summary>
        IEnumerable<IEntity> LoadModelSpace(ITransaction transaction);

        /// <summary>
        /// Gives the text form of a handle, as it is shown to the user.
        /// </summary>
        string ConvertHandleValueToString(long handle);
        void UnselectEntity(long handle);
        void SelectAndZoomToEntity(long handle, bool addToCurrentSelection);
        /// <summary>
        /// When forReadOnly is true, the file is opened without write access.
        /// </summary>
        IDocument OpenFile(string fileName, bool forReadOnly);
        /// <summary>
        /// Reads a drawing file without opening it as a document. The caller owns the returned
        /// database and disposes it.
        /// </summary>
        IDatabase ReadDwg(string filePath);
        /// <summary>
        /// If restart is true, the application is started again after it closes.
        /// </summary>
        void SaveDocumentAndCloseAutoCAD(bool restart = false);
        bool IsDocumentSaved();
    }
}
