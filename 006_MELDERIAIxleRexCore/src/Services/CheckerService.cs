using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.Core.Constants;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Data.DataModels.Checker;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Services
{
    /// <summary>
    /// A service class for handling the checker.
    /// </summary>
    /// <remarks>
    /// Instantiates a new <see cref="CheckerService"/> instance.
    /// </remarks>
    /// <param name="documentManager">The document manager.</param>
    /// <param name="nlcsClient">The NLCS client (API).</param>
    /// <param name="repairHandler">The repair handler.</param>
    /// <param name="pdfFactory">The PDF factory.</param>
    /// <param name="colorUtils">The color utilities instance.</param>
    /// <param name="languageResourceManager">The language resource manager.</param>
    /// <param name="errorHandler">The message handler.</param>
    public class CheckerService(IDocumentManager documentManager,
                                INlcsClient nlcsClient,
                                IRepairHandler repairHandler,
                                IDocumentFactory pdfFactory,
                                IColorUtils colorUtils,
                                ILanguageResourceManager languageResourceManager,
                                IMessageHandler errorHandler) : ICheckerService
    {
        #region Interface Implementations - ICheckerService

        /// <summary>
        /// Runs the checker on the current active document.
        /// </summary>
        /// <param name="includeLayers">A value indicating whether the layer table should be included in the request.</param>
        /// <param name="includeObjects">A value indicating whether object items should be included in the request.</param>
        /// <param name="includeStyleItems">A value indicating whether style items should be included in the request.</param>
        /// <param name="includeDefaultItems">A value indicating whether default AutoCAD layers and layout styles should be checked.</param>
        /// <param name="includeExternalReferences">A value indicating whether entities in external references should be included in the check.</param>
        /// <param name="filterObjectHandles">Optional: A filter list of the handles objects for which the test should run. When null the test will run for all objects in the document. When filled with handles, the objects with the given handles will be tested and the layers of those objects. Not a single other object or layer will be included in the check. </param>
        /// <returns>The check report.</returns>
        public async Task<ICheckReport> RunChecker(bool includeLayers, bool includeObjects, bool includeStyleItems, bool includeDefaultItems, bool includeExternalReferences, IEnumerable<long> filterObjectHandles = null)
        {
            if (documentManager.ActiveDocument is IDocument document)
            {
                // Layouts and block references are collected in this transaction and passed on to
                // the later collectors, so they must be gathered before the object and layer
                // items.
                using var transaction = document.StartTransaction(true);
                var layouts = document.CollectLayouts(transaction);
                var blockReferences = document.CollectBlockReferences(transaction, layouts, includeExternalReferences);

                //Get the check items
                IEnumerable<IObjectItem> objectItems = includeObjects ? document.CollectObjectItems(transaction, layouts, blockReferences, filterObjectHandles, includeExternalReferences) : [];
                // Layers are collected from the block references alone, not from the object items,
                // which is why they are narrowed by FilterLayerItems afterwards.
                IEnumerable<ILayerItem> layerItems = includeLayers ? document.CollectLayerItems(transaction, blockReferences, includeDefaultItems, includeExternalReferences) : [];

                //If specific objects are provided, we only want to check the layers from those objects
                if (includeObjects && (filterObjectHandles is not null))
                    layerItems = FilterLayerItems(layerItems, objectItems);

                IEnumerable<IStyleItem> styleItems = includeStyleItems ? document.CollectStyleItems(transaction, includeDefaultItems) : [];

                var request = new CheckerRequest(layerItems, objectItems, styleItems);

                // The items are still lazy sequences here; they are enumerated by the JSON
                // serialisation while the transaction is still open, which ends when the method
                // returns.
                return await nlcsClient.PostAsJson<ICheckerRequest, CheckerReport>("checker", request);
            }

            // No active document gives null, not an empty report, so callers must check for null.
            return null;
        }

        /// <summary>
        /// Runs the repair.
        /// </summary>
        /// <param name="layers">The layers to repair.</param>
        /// <param name="objectItems">The object items to repair.</param>
        /// <param name="fixColor">A value indictating whether colors should be fixed.</param>
        /// <param name="fixLineType">A value indicating whether linetypes should be fixed.</param>
        /// <param name="fixLineWeight">A value indicating whether lineweights should be fixed.</param>
        /// <param name="progressHelper">The progress helper instance.</param>
        public void RunRepair(IEnumerable<ICheckedLayerItem> layers, IEnumerable<ICheckedObjectItem> objectItems, bool fixColor, bool fixLineType, bool fixLineWeight, IProgressHelper progressHelper)
        {
            // Without an active document nothing is repaired and no transaction is started.
            if (documentManager.ActiveDocument is not null)
            {
                // Deferred queries: Any() and ForEach below each enumerate the source again, so
                // the inputs must give the same items on every pass.
                var layersToFix = layers.Where(x => x.CanBeFixed);
                var objectsToFix = objectItems.Where(x => x.CanBeFixed);

                // No transaction is started when nothing can be fixed, so an empty or
                // all-unfixable input leaves the document untouched.
                if (layersToFix.Any() || objectsToFix.Any())
                {
                    using var transaction = documentManager.ActiveDocument.StartTransaction(true);

                    // Shared across all FixObject calls through ref, so a choice made for one
                    // object carries over to the following objects in the same run.
                    var lockOption = RepairLockOptions.None;

                    if (layersToFix.Any())
                        progressHelper.ForEach(layersToFix, l => FixLayer(transaction, l, fixColor, fixLineType, fixLineWeight), "Repair_Layers");

                    if (objectsToFix.Any())
                        progressHelper.ForEach(objectsToFix,
                                               o => FixObject(transaction, o, fixColor, fixLineType, fixLineWeight, ref lockOption),
                                               "Repair_Objects",
                                               () => lockOption == RepairLockOptions.Cancel);

                    // The transaction is committed unless the user cancelled at a locked layer.
                    if (lockOption != RepairLockOptions.Cancel)
                        transaction.Commit();
                }
            }
        }

        /// <inheritdoc />
        public IPdfDocument ExportToPDF(ICheckReport checkReport, string saveFilePath, bool includeLayers, bool includeObjects, bool includeStyles, bool includeDefaults, bool includeExternalReferences, bool includeCorrectItems, string screenshotPath)
        {
            if (documentManager.ActiveDocument is not null)
            {
                try
                {
                    string fileName = Path.GetFileNameWithoutExtension(documentManager.ActiveDocument.Name);
                    // The logo files are read from the assembly folder; if one is missing or
                    // unreadable, the export ends in one of the catch blocks below.
                    var gwwLogo = pdfFactory.CreatePdfImage(Path.Combine(ApplicationFolders.AssemblyFolder, @"IXLEREXLogo_Full.png"), 185, 100);
                    var footerLogo = pdfFactory.CreatePdfImage(Path.Combine(ApplicationFolders.AssemblyFolder, @"IXLEREXLogo_Transparent.png"), 15, 15);

                    string description = GetReportText("Title") + " " + fileName;
                    var pdfDocument = pdfFactory.CreatePdf(colorUtils, saveFilePath, description, true, true, gwwLogo, footerLogo);

                    AppendHeaderSectionToPDF(pdfDocument, checkReport, Path.GetFileName(documentManager.ActiveDocument.Name));
                    AppendCheckSectionToPDF(pdfDocument, includeLayers, includeObjects, includeStyles, includeDefaults, includeExternalReferences, includeCorrectItems);

                    // The screenshot is optional; it is added after the check section and before
                    // the page break for the detailed tables.
                    if (!string.IsNullOrEmpty(screenshotPath))
                        pdfDocument.AddImage(screenshotPath, 350);

                    pdfDocument.NewPage();

                    bool firstTopic = true;

                    if (includeLayers)
                    {
                        // The first section never forces a page break because a new page was
                        // already started above; later sections break only when the current page
                        // already holds content.
                        if (!firstTopic && !pdfDocument.IsNewPage)
                            pdfDocument.NewPage();

                        AppendLayerSectionToPDF(pdfDocument, checkReport, includeCorrectItems);

                        firstTopic = false;
                    }

                    if (includeObjects)
                    {
                        if (!firstTopic && !pdfDocument.IsNewPage)
                            pdfDocument.NewPage();

                        AppendLayoutsObjectsSectionToPDF(pdfDocument, checkReport, includeCorrectItems);

                        firstTopic = false;
                    }

                    if (includeStyles)
                    {
                        if (!firstTopic && !pdfDocument.IsNewPage)
                            pdfDocument.NewPage();

                        // The three style tables are written one after another on the same page
                        // run, with no page break between them.
                        AppendStylesSectionToPDF(pdfDocument, checkReport.StyleItems.Where(item => item.StyleType == NlcsStyleType.Text), NlcsStyleType.Text, GetPdfText("Topics", "TextStyles"), includeCorrectItems);
                        AppendStylesSectionToPDF(pdfDocument, checkReport.StyleItems.Where(item => item.StyleType == NlcsStyleType.Dimension), NlcsStyleType.Dimension, GetPdfText("Topics", "DimensionStyles"), includeCorrectItems);
                        AppendStylesSectionToPDF(pdfDocument, checkReport.StyleItems.Where(item => item.StyleType == NlcsStyleType.MLeader), NlcsStyleType.MLeader, GetPdfText("Topics", "MultiLeaderStyles"), includeCorrectItems);
                    }

                    // Only reached when no exception was thrown; on failure the error is logged, a
                    // message is shown and null is returned.
                    pdfDocument.SaveDocument();
                    return pdfDocument;
                }
                catch (IOException ex)
                {
                    // The doubled braces leave a literal {0} in the interpolated string, as the
                    // placeholder Logger fills with the exception text.
                    Logger.LogException(ex, $"The chosen file path for PDF export {saveFilePath} could not be accessed: {{0}}");
                    var messageOptions = MessageOption.GenerateOkLogOptions();
                    errorHandler.ShowMessage(messageOptions, "Checker_Export_IOError");
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, "An unexpected error occurred while exporting to PDF: {0}");
                    var messageOptions = MessageOption.GenerateOkLogOptions();
                    errorHandler.ShowMessage(messageOptions, "Checker_Export_UnknownError");
                }
            }
            return null;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Fixes the layer properties and resets them to the standard values from the NLCS.
        /// </summary>
        /// <param name="transaction">The active transaction.</param>
        /// <param name="layerItem">The object with the check information of the layer.</param>
        /// <param name="fixColor">A value indictating whether colors should be fixed.</param>
        /// <param name="fixLineType">A value indicating whether linetypes should be fixed.</param>
        /// <param name="fixLineWeight">A value indicating whether lineweights should be fixed.</param>
        private void FixLayer(ITransaction transaction, ICheckedLayerItem layerItem, bool fixColor, bool fixLineType, bool fixLineWeight)
        {
            repairHandler.RepairLayer(transaction, documentManager.ActiveDocument.Database, layerItem, fixColor, fixLineType, fixLineWeight);
        }

        /// <summary>
        /// Fixes the properties of given the object and resets them to the standard values from the NLCS.
        /// </summary>
        /// <param name="transaction">The active transaction.</param>
        /// <param name="objectItem">The object with the check information of the object.</param>
        /// <param name="fixColor">A value indictating whether colors should be fixed.</param>
        /// <param name="fixLineType">A value indicating whether linetypes should be fixed.</param>
        /// <param name="fixLineWeight">A value indicating whether lineweights should be fixed.</param>
        /// <param name="lockOption">Option to lock all items for repair.</param>
        private void FixObject(ITransaction transaction, ICheckedObjectItem objectItem, bool fixColor, bool fixLineType, bool fixLineWeight, ref RepairLockOptions lockOption)
        {
            repairHandler.RepairObject(transaction, documentManager.ActiveDocument.Database, errorHandler, objectItem, fixColor, fixLineType, fixLineWeight, ref lockOption);
        }

        /// <summary>
        /// Removes the given layers from the list when no objects with this layer are found in the document.
        /// </summary>
        /// <param name="layerItems">The layer items to filter.</param>
        /// <param name="objectItems">The objects to filter against.</param>
        /// <returns>The filtered layers.</returns>
        private IEnumerable<ILayerItem> FilterLayerItems(IEnumerable<ILayerItem> layerItems, IEnumerable<IObjectItem> objectItems) => layerItems.Where(layerItem => objectItems.Any(objectItem => (objectItem.IsExternalObject ? $"{objectItem.Source}|{objectItem.Layer}" : objectItem.Layer) == layerItem.Name));

        /// <summary>
        /// Appends the header section to the pdf.
        /// </summary>
        /// <param name="pdfCreator">The pdf creator.</param>
        /// <param name="checkReport">The check report.</param>
        /// <param name="fileName">The filename of the checked drawing.</param>
        private void AppendHeaderSectionToPDF(IPdfDocument pdfCreator, ICheckReport checkReport, string fileName)
        {
            pdfCreator.AddTitle(GetReportText("Title"));

            pdfCreator.AddText(GetPdfText("Header", "NlcsVersion"));
            pdfCreator.AddText(checkReport.NlcsVersion, 120, true);

            pdfCreator.AddText(GetPdfText("Header", "GwwVersion"));
            pdfCreator.AddText(checkReport.IxleRexVersion, 120, true);

            pdfCreator.AddText(GetPdfText("Header", "AutoCadVersion"));
            pdfCreator.AddText(AutoCADInfo.Version, 120, true);

            pdfCreator.AddText(GetPdfText("Header", "FileName"));
            pdfCreator.AddText(fileName, 120, true);

            pdfCreator.AddText(GetPdfText("Header", "Date"));
            // Uses the current culture, so month names follow the user's locale rather than the
            // report language.
            pdfCreator.AddText(DateTime.Now.ToString("dd MMMM yyyy"), 120, true);

            pdfCreator.NewLine();
        }

        /// <summary>
        /// Appends the check section for the pdf document.
        /// </summary>
        /// <param name="pdfDocument">The PDF document.</param>
        /// <param name="includeLayers">A value indicating whether layers were included in the check.</param>
        /// <param name="includeObjects">A value indicating whether objects were included in the check.</param>
        /// <param name="includeStyles">A value indicating whether text and dimension styles were included in the check.</param>
        /// <param name="includeDefaults">A value indicating whether default AutoCAD layers and layout styles were checked.</param>
        /// <param name="includeExternalReferences">A value indicating whether entities in external references were included in the check.</param>
        /// <param name="includeCorrectItems">A value indicating whether correct checked items are included in the report.</param>
        private void AppendCheckSectionToPDF(IPdfDocument pdfDocument, bool includeLayers, bool includeObjects, bool includeStyles, bool includeDefaults, bool includeExternalReferences, bool includeCorrectItems)
        {
            #region Checked objects
            pdfDocument.AddText(GetPdfText("Contents", "Checked"), newLine: true, bold: true);

            pdfDocument.AddText(GetPdfText("Topics", "Layers"));
            pdfDocument.AddText(languageResourceManager.ConvertBooleanToYesNo(includeLayers), 120, true);
            pdfDocument.AddText(GetPdfText("Topics", "Objects"));
            pdfDocument.AddText(languageResourceManager.ConvertBooleanToYesNo(includeObjects), 120, true);
            pdfDocument.AddText(GetPdfText("Topics", "Styles"));
            pdfDocument.AddText(languageResourceManager.ConvertBooleanToYesNo(includeStyles), 120, true);

            pdfDocument.NewLine();
            #endregion Checked Objects

            pdfDocument.AddText(GetPdfText("Contents", "Include"), newLine: true, bold: true);

            pdfDocument.AddText(GetPdfText("Contents", "Defaults"));
            pdfDocument.AddText(languageResourceManager.ConvertBooleanToYesNo(includeDefaults), 120, true);

            pdfDocument.AddText(GetPdfText("Contents", "External"));
            pdfDocument.AddText(languageResourceManager.ConvertBooleanToYesNo(includeExternalReferences), 120, true);

            pdfDocument.AddText(GetPdfText("Contents", "CorrectItems"));
            pdfDocument.AddText(languageResourceManager.ConvertBooleanToYesNo(includeCorrectItems), 120, true);

            pdfDocument.NewLine();
        }

        /// <summary>
        /// Appends the layer section to the pdf document.
        /// </summary>
        /// <param name="pdfDocument">The PDF document.</param>
        /// <param name="checkReport">The check report.</param>
        /// <param name="includeCorrectItems">A value indicating whether correct checked items are included in the report.</param>
        private void AppendLayerSectionToPDF(IPdfDocument pdfDocument, ICheckReport checkReport, bool includeCorrectItems)
        {
            // Groups by Source; each group gets a subtitle and its own table, and an empty Source
            // is shown as "Model space".
            foreach (var layoutLayers in checkReport.LayerItems.GroupBy(x => x.Source))
            {
                string layoutName = layoutLayers.Key;
                string translatedLayoutName = string.IsNullOrEmpty(layoutName) ? "Model space" : layoutName;
                string subtitleText = string.Format(GetPdfText("Subtitle", "Layers"), translatedLayoutName);
                pdfDocument.AddSubTitle(subtitleText);

                AppendLayerSectionToPDF(pdfDocument, checkReport, layoutName, includeCorrectItems);
            }
        }

        /// <summary>
        /// Appends the layer section to the pdf document for the given layout.
        /// </summary>
        /// <param name="pdfDocument">The PDF document.</param>
        /// <param name="checkReport">The check report.</param>
        /// <param name="layoutName">The name of the layout for which the layer section must be added.</param>
        /// <param name="includeCorrectItems">A value indicating whether correct checked items are included in the report.</param>
        private void AppendLayerSectionToPDF(IPdfDocument pdfDocument, ICheckReport checkReport, string layoutName, bool includeCorrectItems)
        {
            var columns = new List<IPdfTableColumnDefinition<ICheckedLayerItem>>()
            {
                pdfFactory.CreatePdfTableColumn<ICheckedLayerItem>(GetColumnTitle("LayerName"), 250, item => item.IsExternal ? item.LayerName.Split('|').Last() : item.LayerName, false),
                pdfFactory.CreatePdfTableColumn<ICheckedLayerItem>(GetColumnTitle("Valid"), 50, item => languageResourceManager.ConvertBooleanToYesNo(item.IsValid), item => item.IsValid, false),
                pdfFactory.CreatePdfTableColumn<ICheckedLayerItem>(GetColumnTitle("InDatabase"), 50, item => languageResourceManager.ConvertBooleanToYesNo(item.IsNlcsStandard), false),
                pdfFactory.CreatePdfTableColumn<ICheckedLayerItem>(GetColumnTitle("Color"), 50, item => item.Color, item => !item.IsNlcsStandard || item.IsValidColor, true),
                pdfFactory.CreatePdfTableColumn<ICheckedLayerItem>(GetColumnTitle("LineWeight"), 35, item => languageResourceManager.ConvertLineWeightToString(item.LineWeight), item => !item.IsNlcsStandard || item.IsValidLineWeight, true),
                pdfFactory.CreatePdfTableColumn<ICheckedLayerItem>(GetColumnTitle("LineType"), 80, item => item.LineType, item => !item.IsNlcsStandard || item.IsValidLineType, false),
                pdfFactory.CreatePdfTableColumn<ICheckedLayerItem>(GetColumnTitle("Remarks"), 250, item => languageResourceManager.ConvertCheckerFeedback(item.ErrorMessages), item => item.IsValid, false)
            };

            var layerItems = includeCorrectItems
                ? checkReport.LayerItems
                : checkReport.LayerItems.Where(x => !x.IsValid || !x.IsNlcsStandard);

            // The table is limited to the current layout, but the empty check below counts layer
            // items from every layout.
            pdfDocument.AddTable(columns, layerItems.Where(l => l.Source == layoutName).OrderBy(l => l.LayerName), 5);

            // Counts the filtered items over all layouts, so the all-valid line appears only when
            // no layout has any item to list.
            if (layerItems.Count() == 0)
            {
                string nothingWrongText = GetPdfText("AllValid");
                string topic = GetPdfText("Topics", "Layers");
                pdfDocument.AddLine(string.Format(nothingWrongText, topic.ToLower()));
                pdfDocument.NewLine();
            }
        }
        /// <summary>
        /// Appends the layer and object section to the pdf document.
        /// </summary>
        /// <param name="pdfDocument">The PDF document.</param>
        /// <param name="checkReport">The check report.</param>
        /// <param name="includeCorrectItems">A value indicating whether correct checked items are included in the report.</param>
        private void AppendLayoutsObjectsSectionToPDF(IPdfDocument pdfDocument, ICheckReport checkReport, bool includeCorrectItems)
        {
            foreach (var layoutObjects in checkReport.ObjectItems.GroupBy(x => x.Source))
            {
                // Object sources use the literal "Model" for model space, unlike layer items,
                // where an empty Source stands for model space.
                string layoutName = layoutObjects.Key == "Model" ? "Model space" : layoutObjects.Key;
                string subtitleText = string.Format(GetPdfText("Subtitle", "Objects"), layoutName);
                pdfDocument.AddSubTitle(subtitleText);

                AddLayoutObjectsTableToPDF(pdfDocument, layoutObjects, includeCorrectItems);
            }
        }

        /// <summary>
        /// Adds the layout objects table to the pdf document.
        /// </summary>
        /// <param name="pdfDocument">The PDF document.</param>
        /// <param name="objectItems">The object items.</param>
        /// <param name="includeCorrectItems">A value indicating whether correct checked items are included in the report.</param>
        private void AddLayoutObjectsTableToPDF(IPdfDocument pdfDocument, IEnumerable<ICheckedObjectItem> objectItems, bool includeCorrectItems)
        {
            var columns = new List<IPdfTableColumnDefinition<ICheckedObjectItem>>()
            {
                pdfFactory.CreatePdfTableColumn<ICheckedObjectItem>(GetColumnTitle("Handle"), 45, item => item.Handle),
                pdfFactory.CreatePdfTableColumn<ICheckedObjectItem>(GetColumnTitle("Type"), 200, item => item.DisplayName),
                pdfFactory.CreatePdfTableColumn<ICheckedObjectItem>(GetColumnTitle("Valid"), 50, item => languageResourceManager.ConvertBooleanToYesNo(item.IsValid), item => item.IsValid),
                pdfFactory.CreatePdfTableColumn<ICheckedObjectItem>(GetColumnTitle("Color"), 50, item => item.Color, true),
                pdfFactory.CreatePdfTableColumn<ICheckedObjectItem>(GetColumnTitle("LineWeight"), 50, item => languageResourceManager.ConvertLineWeightToString(item.LineWeight)),
                pdfFactory.CreatePdfTableColumn<ICheckedObjectItem>(GetColumnTitle("LineType"), 90, item => item.LineType, true),
                pdfFactory.CreatePdfTableColumn<ICheckedObjectItem>(GetColumnTitle("Remarks"), 280, item => languageResourceManager.ConvertCheckerFeedback(item.ErrorMessages), item => item.IsValid)
            };

            // Without correct items only invalid objects are listed; an empty result gets the
            // all-valid line instead of a table of rows.
            var items = includeCorrectItems ? objectItems : objectItems.Where(x => !x.IsValid);

            pdfDocument.AddTable(columns, items, 5);

            // Count() enumerates the deferred filter again after AddTable has enumerated it.
            if (items.Count() == 0)
            {
                string nothingWrongText = GetPdfText("AllValid");
                string topic = GetPdfText("Topics", "Objects");
                pdfDocument.AddLine(string.Format(nothingWrongText, topic.ToLower()));
                pdfDocument.NewLine();
            }
        }

        /// <summary>
        /// Appends the styles section to the pdf document.
        /// </summary>
        /// <param name="pdfDocument">The PDF document.</param>
        /// <param name="styleItems">The style items to add.</param>
        /// <param name="type">The style type.</param>
        /// <param name="sectionname">text style sectionname.</param>
        /// <param name="includeCorrectItems">A value indicating whether correct checked items are included in the report.</param>
        private void AppendStylesSectionToPDF(IPdfDocument pdfDocument, IEnumerable<ICheckedStyleItem> styleItems, NlcsStyleType type, string sectionname, bool includeCorrectItems)
        {
            pdfDocument.AddSubTitle(sectionname);

            var columns = new List<IPdfTableColumnDefinition<ICheckedStyleItem>>()
            {
                pdfFactory.CreatePdfTableColumn<ICheckedStyleItem>(GetColumnTitle("StyleName"), 150, item => item.DisplayName, item => item.IsValidStyleName),
                pdfFactory.CreatePdfTableColumn<ICheckedStyleItem>(GetColumnTitle("Font"), 100, item => item.TextFont, item => item.IsValidFont),
                pdfFactory.CreatePdfTableColumn<ICheckedStyleItem>(GetColumnTitle("Valid"), 50, item => languageResourceManager.ConvertBooleanToYesNo(item.IsValid), item => item.IsValid),
                pdfFactory.CreatePdfTableColumn<ICheckedStyleItem>(GetColumnTitle("Remarks"), 450, item => languageResourceManager.ConvertCheckerFeedback(item.ErrorMessages), item => item.IsValid)
            };

            var items = includeCorrectItems ? styleItems : styleItems.Where(i => !i.IsValid);
            // Applies the type filter again even though the caller has already filtered by type,
            // so passing unfiltered items is harmless.
            items = items.Where(i => i.StyleType == type);

            pdfDocument.AddTable(columns, items, 5);

            // Uses the section name in lower case as the topic of the all-valid text, for example
            // "text styles" for a section named "Text Styles".
            if (!items.Any())
            {
                string nothingWrongText = GetPdfText("AllValid");
                pdfDocument.AddLine(string.Format(nothingWrongText, sectionname.ToLower()));
                pdfDocument.NewLine();
            }
        }

        /// <summary>
        /// Gets the column title.
        /// </summary>
        /// <param name="columnDescription">The column title's language key.</param>
        /// <returns>The column title text.</returns>
        private string GetColumnTitle(string columnDescription)
        {
            return GetReportText("ColumnTitle", columnDescription);
        }

        /// <summary>
        /// Gets the translated text for the given report subTopics.
        /// </summary>
        /// <param name="subTopics">The subtopics of the PDF topic.</param>
        /// <returns>The text matching the subtopics.</returns>
        private string GetPdfText(params string[] subTopics)
        {
            // Puts "Pdf" in front of the keys, so GetPdfText("Topics", "Layers") looks up Report,
            // Pdf, Topics, Layers under Analysis and Checker.
            subTopics = [.. new string[] { "Pdf" }, .. subTopics];
            return GetReportText(subTopics);
        }

        /// <summary>
        /// Gets the translated text for the given report subTopics.
        /// </summary>
        /// <param name="subTopics">The subtopics of the report topic.</param>
        /// <returns>The text matching the subtopics.</returns>
        private string GetReportText(params string[] subTopics)
        {
            // Every report text lives under the "Report" key of Analysis and Checker;
            // GetReportText("Title") looks up Report, Title.
            subTopics = [.. new string[] { "Report" }, .. subTopics];
            return languageResourceManager.GetTranslatedTextValue("Analysis", "Checker", subTopics);
        }

        #endregion Private Methods
    }
}
