using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    /// <summary>
    /// Represents an @Doc object
    /// </summary>
    public interface IDocument : IDisposable
    {
        /// <summary>
        /// Carries the handles of the entities in the new implied selection.
        /// </summary>
        event EventHandler<IEnumerable<long>> ImpliedSelectionChanged;
        /// <summary>
        /// Raised when the document starts to close. Handlers should release anything they hold on
        /// it.
        /// </summary>
        event Action BeginDocumentClose;

        IDatabase Database { get; }
        IEditor Editor { get; }
        /// <summary>
        /// Settable, unlike IDatabase.Units.
        /// </summary>
        Units Units { get; set; }

        /// <summary>
        /// Gets folder of the dwg file
        /// </summary>
        string DwgFolder { get; }

        /// <summary>
        /// Gets document or file name
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Tells whether the document has finished loading and can be used.
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// Gets native @Doc object
        /// </summary>
        object Unwrap();

        /// <summary>
        /// Saves the drawing to the given path and then closes it.
        /// </summary>
        void CloseAndSave(string path);

        /// <summary>
        /// Sends one of the known commands. The options are passed as the command's prompt answers,
        /// in order.
        /// </summary>
        void SendCommand(AutoCADCommands command, params string[] options);
        /// <summary>
        /// Sends a command string. If echo is false, the command is not echoed on the command line.
        /// </summary>
        void SendCommand(string command, bool echo = true, params string[] options);

        /// <summary>
        /// Starts new transaction
        /// </summary>
        /// <param name="lockDocument"></param>
        ITransaction StartTransaction(bool lockDocument = true);

        /// <summary>
        /// Shows a notification balloon. haveYellowBackground selects the error form.
        /// </summary>
        void ShowBubbleMessage(string caption, string message, bool haveYellowBackground);

        /// <summary>
        /// Places the raster image with the given handle, scaled to the height and width and
        /// clipped by the boundary.
        /// </summary>
        void InsertImage(ITransaction transaction, long rasterImageHandle, IPolyline clipBoundary, ICoordinate insertionPoint, double height, double width);

        /// <summary>
        /// Starts the hatch command with the named pattern.
        /// </summary>
        void InsertHatching(string hatchName);

        /// <summary>
        /// Starts new Open-Close transaction
        /// </summary>
        /// <param name="lockDocument"></param>
        ITransaction StartOpenCloseTransaction(bool lockDocument = true);

        /// <summary>
        /// Returns false when no symbol was inserted. The handler fills in the block's attributes.
        /// </summary>
        bool InsertSymbol(IBlockAttributeHandler blockAttributeHandler, string symbolFolder, string symbolName, double scale);
        /// <summary>
        /// Loads or creates the matching text style and then starts text input.
        /// </summary>
        Task InsertText(string fontName, int scale, string textHeight, bool italic, bool annotative);
        Task InsertDimension(IDimensionStyle dimensionStyle);
        Task InsertMultileader(IMultileaderStyle multileaderStyle);
        /// <summary>
        /// Returns false when the reference could not be added.
        /// </summary>
        bool InsertBlock(ITransaction transaction, IBlockReference blockReference);

        /// <summary>
        /// Collects all block references from current dwg and external references
        /// based on given filter. Returns collection of such references.
        /// Anonymous excluded by default
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="layouts"></param>
        /// <param name="includeExternalReferences"></param>
        IEnumerable<IBlockReference> CollectBlockReferences(ITransaction transaction, IEnumerable<IDocumentLayout> layouts, bool includeExternalReferences);

        /// <summary>
        /// Returns every layout in the document.
        /// </summary>
        IEnumerable<IDocumentLayout> CollectLayouts(ITransaction transaction);

        /// <summary>
        /// Collects all layers and blocks on layers from currently loaded drawings
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="blockReferences"></param>
        /// <param name="includeDefaultLayers"></param>
        /// <param name="includeExternalReferences"></param>
        IEnumerable<ILayerItem> CollectLayerItems(ITransaction transaction, IEnumerable<IBlockReference> blockReferences, bool includeDefaultLayers, bool includeExternalReferences);

        /// <summary>
        /// Collects all entities as DtoNLCSObjects
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="layouts"></param>
        /// <param name="filterObjectHandles"></param>
        /// <param name="includeExternalReferences"></param>
        IEnumerable<IObjectItem> CollectObjectItems(ITransaction transaction, IEnumerable<IDocumentLayout> layouts, IEnumerable<IBlockReference> blockReferences, IEnumerable<long> filterObjectHandles, bool includeExternalReferences);

        /// <summary>
        /// Returns table with all unique style IDs combined with general information contained in block attributes
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="includeDefaultStyles"></param>
        IEnumerable<IStyleItem> CollectStyleItems(ITransaction transaction, bool includeDefaultStyles);

        /// <summary>
        /// Creates screenshot of the drawing to a .png file. Returns it's full name
        /// </summary>
        /// <param name="saveFilePath"></param>
        string CaptureScreenshot(string saveFilePath = "");

        /// <summary>
        /// Removes the content identified by this name and number.
        /// </summary>
        void Remove(ITransaction transaction, string name, string klicNumber);

        /// <summary>
        /// Sends all hatches to back in block. Must be called with block document as active,
        /// otherwise does nothing
        /// </summary>
        /// <param name="blockName"></param>
        void SendHatchesToBackInBlock(string blockName);

        /// <summary>
        /// Reloads the external references that point to this file.
        /// </summary>
        void RefreshExternalReferences(string filePath);

        /// <summary>
        /// Saves to the current path and closes.
        /// </summary>
        void CloseAndSave();

        /// <summary>
        /// Sets given DimensionStyleRecord as current. Creates new if record doesn't exist.
        /// </summary>
        /// <param name="dimensionStyle"></param>
        Task SetDimensionStyle(IDimensionStyle dimensionStyle);

        /// <summary>
        /// Sets given MultileaderStyleRecord as active. Creates new if record doesn't exist.
        /// </summary>
        /// <param name="multileaderStyle"></param>
        Task SetMultileaderStyle(IMultileaderStyle multileaderStyle);

        /// <summary>
        /// Gets handle from database for the given TextStyleRecord based on it's name.
        /// If a record doesn't exist one ill be created and it's id will be returned
        /// </summary>
        /// <param name="fontName"></param>
        /// <param name="scale"></param>
        /// <param name="textHeight"></param>
        /// <param name="italic"></param>
        /// <param name="annotative"></param>
        Task<long?> LoadTextStyle(string fontName, int scale, string textHeight, bool italic, bool annotative);

        /// <summary>
        /// Sets the given TextStyleRecord as the current style and returns it's handle
        /// </summary>
        /// <param name="textStyle"></param>
        Task<long?> SetTextStyle(ITextStyle textStyle);

        /// <summary>
        /// Returns the scale factor of the current annotation scale, used to size annotative
        /// content.
        /// </summary>
        double GetCurrentAnnotaiveScaleFactor(ITransaction transaction);
    }
}
