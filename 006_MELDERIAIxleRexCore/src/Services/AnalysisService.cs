/*
 * Builds analysis results for the active drawing and presents them as drawing tables or
 * spreadsheet files. Collection walks entities inside one transaction and skips entities whose
 * layer lock check fails or whose layer has a reserved prefix. It turns each remaining entity into
 * a model item and merges items that share layer, insert name and dimension into groups. The three
 * table insert methods share one sequence: make the legend layer current, derive a scale factor
 * from scale and units, build columns, apply a style committed in its own transaction, fill the
 * rows, rotate, insert and commit. The Excel exports reuse the translated group titles but size
 * columns by fixed widths instead of the scale factor.
 */
using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.AutoCADInterface.Tables;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.Core.Services
{
	/// <inheritdoc/>
	public class AnalysisService : IAnalysisService
	{
		private readonly IDocumentManager _documentManager;
		private readonly IEntityFactory _entityFactory;
		/// <summary>
		/// Used only to look up the legend layer that is made current before every table is
		/// inserted.
		/// </summary>
		private readonly INlcsService _nlcsService;
		private readonly ILanguageResourceManager _languageResourceManager;
		private readonly IDocumentFactory _documentFactory;
		/// <summary>
		/// The layer utilities and the message handler are used only during collection, where they
		/// are passed to the layer lock check.
		/// </summary>
		private readonly ILayerUtils _layerUtils;
		private readonly IMessageHandler _messageHandler;

		/// <summary>
		/// Stores the injected services without checks. Every public method reads the active
		/// document through the document manager at call time, so it always acts on whichever
		/// document is active then.
		/// </summary>
		public AnalysisService(IDocumentManager documentManager, IEntityFactory entityFactory, INlcsService nlcsService, ILanguageResourceManager languageResourceManager, IDocumentFactory documentFactory, ILayerUtils layerUtils, IMessageHandler messageHandler)
		{
			_documentManager = documentManager;
			_entityFactory = entityFactory;
			_nlcsService = nlcsService;
			_languageResourceManager = languageResourceManager;
			_documentFactory = documentFactory;
			_layerUtils = layerUtils;
			_messageHandler = messageHandler;
		}

		/// <inheritdoc/>
		public IEnumerable<IModelItemGroup> CollectModelItemGroups(IProgressHelper progressHelper)
		{
			IEnumerable<IEntity> entities;
			// Model space is loaded inside the same transaction that the grouping then reads and
			// commits. Returns null, not an empty list, when no document is active, so callers
			// must check for null.
			if (_documentManager.ActiveDocument != null)
			{
				using ITransaction transaction = _documentManager.ActiveDocument.StartTransaction(true);
				entities = _documentManager.LoadModelSpace(transaction);
				return CollectModelItemGroups(transaction, entities, progressHelper);
			}

			Logger.LogAction(LogLevel.LogWarning, "No document was active so the analysis could not be completed.");
			return null;
		}

		/// <inheritdoc/>
		public IEnumerable<IModelItemGroup> CollectModelItemGroups(IEnumerable<IEntity> entities, IProgressHelper progressHelper)
		{
			// Same as the overload above, but for entities the caller supplies, read through a
			// fresh transaction on the active document.
			if (_documentManager.ActiveDocument != null)
			{
				using ITransaction transaction = _documentManager.ActiveDocument.StartTransaction(true);
				return CollectModelItemGroups(transaction, entities, progressHelper);
			}

			Logger.LogAction(LogLevel.LogWarning, "No document was active so the analysis could not be completed.");
			return null;
		}

		/// <inheritdoc/>
		public async Task InsertQuantitiesTable(IEnumerable<ITableModelItemGroup> lineBasedGroups, IEnumerable<ITableModelItemGroup> areaBasedGroups, IEnumerable<ITableModelItemGroup> pointBasedGroups, int scale, TableSettings tableSettings, double rotation)
		{
			// Unlike collection, a missing document ends the call silently, with no log entry and
			// no table.
			if (_documentManager.ActiveDocument is null)
			{
				return;
			}

			IDatabase database = _documentManager.ActiveDocument.Database;

			using ITransaction transaction = _documentManager.ActiveDocument.StartTransaction(true);

			// Runs before the table is created, so the table is built while that layer is current.
			await ActivateLegendLayer(database, transaction);

			double scaleFactor = GetScaleFactor(database, scale, out string unitsDisplay);

			List<ITableColumn<ITableModelItemGroup>> columns = GenerateQuantityTableColumns(tableSettings, scaleFactor);
			// Row spacing is given in metres and scaled like every other size. At scale 500 in a
			// millimetre drawing the factor is 2500, so rows are 50000 drawing units apart.
			const double rowSpacingMetres = 20d;
			using (ITable<ITableModelItemGroup> table = _entityFactory.CreateTable(database, transaction, columns, scaleFactor, rowSpacingMetres * scaleFactor, false))
			{
				await CreateTableStyle(scale, tableSettings, database, scaleFactor, unitsDisplay, table);
				table.SetTitle(_languageResourceManager.GetTranslatedTextValue("Analysis", "Quantities").ToUpper(), TableCellAlignment.MiddleCenter);
				// Subgroups appear in call order (line based, area based, point based), each under
				// its translated heading.
				table.GenerateSubgroup(GetQuantitiesText("Groups", "LineBased"), lineBasedGroups, TableCellAlignment.MiddleCenter);
				table.GenerateSubgroup(GetQuantitiesText("Groups", "AreaBased"), areaBasedGroups, TableCellAlignment.MiddleCenter);
				table.GenerateSubgroup(GetQuantitiesText("Groups", "PointBased"), pointBasedGroups, TableCellAlignment.MiddleCenter);
				table.Rotation = rotation;
				_documentManager.ActiveDocument.InsertBlock(transaction, table);
			}

			// Commits only after the using block has disposed the table. An exception before this
			// point leaves the transaction uncommitted.
			transaction.Commit();
		}

		/// <inheritdoc/>
		public async Task InsertLegendTable(IEnumerable<ITableModelItemGroup> lineGroups, IEnumerable<ITableModelItemGroup> hatchGroups, IEnumerable<ITableModelItemGroup> symbolGroups, int scale, TableSettings tableSettings, double rotation)
		{
			if (_documentManager.ActiveDocument is null)
			{
				return;
			}

			IDatabase database = _documentManager.ActiveDocument.Database;

			using ITransaction transaction = _documentManager.ActiveDocument.StartTransaction(true);

			// Same sequence as the quantities table, with line, hatch and symbol subgroups and
			// only preview, description and optional count columns.
			await ActivateLegendLayer(database, transaction);

			double scaleFactor = GetScaleFactor(database, scale, out string unitsDisplay);

			List<ITableColumn<ITableModelItemGroup>> columns = GenerateLegendTableColumns(tableSettings, scaleFactor);
			const double rowSpacingMetres = 20d;
			using (ITable<ITableModelItemGroup> table = _entityFactory.CreateTable(database, transaction, columns, scaleFactor, rowSpacingMetres * scaleFactor, false))
			{
				await CreateTableStyle(scale, tableSettings, database, scaleFactor, unitsDisplay, table);
				table.SetTitle(_languageResourceManager.GetTranslatedTextValue("Analysis", "Legend").ToUpper(), TableCellAlignment.MiddleCenter);
				table.GenerateSubgroup(GetLegendText("Groups", "Lines"), lineGroups, TableCellAlignment.MiddleCenter);
				table.GenerateSubgroup(GetLegendText("Groups", "Hatches"), hatchGroups, TableCellAlignment.MiddleCenter);
				table.GenerateSubgroup(GetLegendText("Groups", "Symbols"), symbolGroups, TableCellAlignment.MiddleCenter);
				table.Rotation = rotation;
				_documentManager.ActiveDocument.InsertBlock(transaction, table);
			}
			transaction.Commit();
		}

		/// <inheritdoc/>
		public async Task InsertReportAsTable(ICheckReport checkReport, int scale, TableSettings tableSettings, double rotation)
		{
			if (_documentManager.ActiveDocument is null)
			{
				return;
			}

			IDatabase database = _documentManager.ActiveDocument.Database;

			using ITransaction transaction = _documentManager.ActiveDocument.StartTransaction(true);

			await ActivateLegendLayer(database, transaction);

			double scaleFactor = GetScaleFactor(database, scale, out string unitsDisplay);

			// Report columns ignore the column settings; the table settings are used only for the
			// style, and every column has the same fixed width.
			IEnumerable<ITableColumn<ICheckReport>> report = GenerateReportTableColumns(scaleFactor);
			const double rowSpacingMetres = 20d;
			using (ITable<ICheckReport> table = _entityFactory.CreateTable(database, transaction, report, scaleFactor, rowSpacingMetres * scaleFactor, true))
			{
				await CreateTableStyle(scale, tableSettings, database, scaleFactor, unitsDisplay, table);
				table.SetTitle(_languageResourceManager.GetTranslatedTextValue("Analysis", "Checker", "Report", "Title"), TableCellAlignment.MiddleCenter);
				// A single report yields a single data row.
				table.Generate(new[] { checkReport });
				table.Rotation = rotation;
				_documentManager.ActiveDocument.InsertBlock(transaction, table);
			}
			transaction.Commit();
		}

		/// <inheritdoc/>
		public double GetScaleFactor(IDatabase database, int scale, out string unitsDisplay)
		{
			// Scale is divided by 200, so scale 200 gives factor 1 in a metre drawing. Any unit
			// other than millimetres is treated as metres: scale 500 gives 2.5 and "M", while in
			// millimetres it gives 2500 and "MM". The units text becomes part of the table style
			// name.
			double scaleFactor = scale / 200d;
			unitsDisplay = "M";
			if (database.Units == Units.Millimeters)
			{
				scaleFactor *= 1000;
				unitsDisplay = "MM";
			}

			return scaleFactor;
		}

		/// <inheritdoc/>
		public void ExportQuantitiesToExcel(IEnumerable<ITableModelItemGroup> lineBasedGroups, IEnumerable<ITableModelItemGroup> areaBasedGroups, IEnumerable<ITableModelItemGroup> pointBasedGroups, string filePath, TableSettings tableSettings)
		{
			using IExcelDocument customeExcelDocument = _documentFactory.CreateExcelDocument(filePath, "Calibri", 11, 11, "WhiteSmoke", "None");

			// Line-based rows show count and length but never area, and point-based rows show only
			// count. The .Value reads require each flag to hold a value, whereas the drawing
			// tables treat a missing flag as false.
			IExcelTable<ITableModelItemGroup> lineTable = _documentFactory.CreateExcelTable(GenerateExcelTableColumns(tableSettings.Quantities_ShowCount.Value, tableSettings.Quantities_ShowLength.Value, false));
			IExcelTable<ITableModelItemGroup> areaTable = _documentFactory.CreateExcelTable(GenerateExcelTableColumns(tableSettings.Quantities_ShowCount.Value, tableSettings.Quantities_ShowLength.Value, tableSettings.Quantities_ShowArea.Value));
			IExcelTable<ITableModelItemGroup> pointTable = _documentFactory.CreateExcelTable(GenerateExcelTableColumns(tableSettings.Quantities_ShowCount.Value, false, false));

			customeExcelDocument.AddTable(lineTable, lineBasedGroups, GetQuantitiesText("Groups", "LineBased"));
			customeExcelDocument.AddTable(areaTable, areaBasedGroups, GetQuantitiesText("Groups", "AreaBased"));
			customeExcelDocument.AddTable(pointTable, pointBasedGroups, GetQuantitiesText("Groups", "PointBased"));

			// Saves once, after all three tables are added. The document is disposed at the end of
			// the method.
			customeExcelDocument.Save();
		}

		/// <inheritdoc/>
		public void ExportLegendToExcel(IEnumerable<ITableModelItemGroup> lineGroups, IEnumerable<ITableModelItemGroup> hatchGroups, IEnumerable<ITableModelItemGroup> symbolGroups, string filePath, TableSettings tableSettings)
		{
			using IExcelDocument customeExcelDocument = _documentFactory.CreateExcelDocument(filePath, "Calibri", 11, 11, "WhiteSmoke", "None");

			// One column set (description plus optional count) serves all three legend groups.
			IExcelTable<ITableModelItemGroup> legendTable = _documentFactory.CreateExcelTable(GenerateExcelTableColumns(tableSettings.Legend_ShowCount.Value, false, false));

			customeExcelDocument.AddTable(legendTable, lineGroups, GetLegendText("Groups", "Lines"));
			customeExcelDocument.AddTable(legendTable, hatchGroups, GetLegendText("Groups", "Hatches"));
			customeExcelDocument.AddTable(legendTable, symbolGroups, GetLegendText("Groups", "Symbols"));

			customeExcelDocument.Save();
		}

		private IEnumerable<ITableColumn<ICheckReport>> GenerateReportTableColumns(double scaleFactor)
		{
			// Each report column is 5 times this 5-unit base, so 25 × scaleFactor wide: at scale
			// 200 in metres that is 25 units.
			double columnScale = 5;
			double columnWidth = columnScale * scaleFactor;

			// Colour values for the result cell, picked per report by HasPassed; the other columns
			// pass null in that position.
			var green = new Data.DataModels.GeoData.EntityColor(82, 0, 0, 0, false);
			var red = new Data.DataModels.GeoData.EntityColor(10, 0, 0, 0, false);

			// Counts are shown as valid over total, so 8 valid layers out of 10 gives "8/10". The
			// date column reads the clock, not the report.
			List<ITableColumn<ICheckReport>> checkReportColumns = new List<ITableColumn<ICheckReport>>
			{
				_entityFactory.CreateTableColumn<ICheckReport>(GetReportHeaderText($"{nameof(ICheckReport.NlcsVersion)}"), r => r.NlcsVersion, columnWidth * 5, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleLeft),
				_entityFactory.CreateTableColumn<ICheckReport>(GetReportHeaderText("GwwVersion"), r => r.IxleRexVersion, columnWidth * 5, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleLeft),
				_entityFactory.CreateTableColumn<ICheckReport>(GetReportHeaderText("Date"), r => DateTime.Now.ToString("dd MMMM yyyy"), columnWidth * 5, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleLeft),
				_entityFactory.CreateTableColumn<ICheckReport>(_languageResourceManager.GetTranslatedTextValue("Analysis", "Checker", "ValidLayers"), r => $"{r.LayerItems.Count(x => x.IsValid)}/{r.LayerItems.Count()}", columnWidth * 5, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleLeft),
				_entityFactory.CreateTableColumn<ICheckReport>(_languageResourceManager.GetTranslatedTextValue("Analysis", "Checker", "ValidObjects"), r => $"{r.ObjectItems.Count(x => x.IsValid)}/{r.ObjectItems.Count()}", columnWidth * 5, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleLeft),
				_entityFactory.CreateTableColumn<ICheckReport>(_languageResourceManager.GetTranslatedTextValue("Analysis", "Checker", "ValidStyles"), r => $"{r.StyleItems.Count(x => x.IsValid)}/{r.StyleItems.Count()}", columnWidth * 5, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleLeft),
				_entityFactory.CreateTableColumn<ICheckReport>(GetReportHeaderText("Result"), r => HasPassed(r) ? "✔" : "❌", columnWidth * 5, null, r => HasPassed(r) ? green : red, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleLeft),
			};

			return checkReportColumns;
		}

		private IEnumerable<IExcelColumnDefinition<ITableModelItemGroup>> GenerateExcelTableColumns(bool includeCount, bool includeLength, bool includeArea)
		{
			// Description always comes first with width 50. Count (10), length (20) and area (20)
			// follow in that fixed order when enabled.
			List<IExcelColumnDefinition<ITableModelItemGroup>> columns = new List<IExcelColumnDefinition<ITableModelItemGroup>>
			{
				_documentFactory.CreateExcelColumnDefinition<ITableModelItemGroup, string>(GetQuantitiesText("Description"), 50, x => x.Description)
			};

			if (includeCount)
			{
				columns.Add(_documentFactory.CreateExcelColumnDefinition<ITableModelItemGroup, int>(GetQuantitiesText("Count"), 10, x => x.Count));
			}

			if (includeLength)
			{
				columns.Add(_documentFactory.CreateExcelColumnDefinition<ITableModelItemGroup, string>(GetQuantitiesText("Length"), 20, x => x.TotalLength));
			}

			if (includeArea)
			{
				columns.Add(_documentFactory.CreateExcelColumnDefinition<ITableModelItemGroup, string>(GetQuantitiesText("Area"), 20, x => x.TotalArea));
			}

			return columns;
		}

		/// <summary>
		/// Passes only when none of the three item lists has an invalid entry, so empty lists pass.
		/// A report with no style items and all layers and objects valid gets the passed mark.
		/// </summary>
		private bool HasPassed(ICheckReport checkReport)
		{
			return checkReport.LayerItems.Count(x => !x.IsValid) == 0
				&& checkReport.ObjectItems.Count(x => !x.IsValid) == 0
				&& checkReport.StyleItems.Count(x => !x.IsValid) == 0;
		}

		/// <summary>
		/// Each width is the 5-unit base times the scale factor times that column's scale setting.
		/// With factor 2.5 and a description scale of 8, the description column is 100 units wide.
		/// </summary>
		private List<ITableColumn<ITableModelItemGroup>> GenerateQuantityTableColumns(TableSettings tableSettings, double scaleFactor)
		{
			double columnWidth = 5 * scaleFactor;

			List<ITableColumn<ITableModelItemGroup>> columns = new List<ITableColumn<ITableModelItemGroup>>
			{
				_entityFactory.CreateTableColumn<ITableModelItemGroup>(string.Empty, i => i.ImageBlockHandle, columnWidth * tableSettings.ColumnScale_Preview, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleCenter),
				_entityFactory.CreateTableColumn<ITableModelItemGroup>(GetQuantitiesText("Description"), i => i.Description, columnWidth * tableSettings.ColumnScale_Description, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleLeft)
			};

			// A missing flag counts as false, so the column is left out.
			if (tableSettings.Quantities_ShowCount ?? false)
			{
				columns.Add(_entityFactory.CreateTableColumn<ITableModelItemGroup>(GetQuantitiesText("Count"), i => i.Count, columnWidth * tableSettings.ColumnScale_Count, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleRight));
			}

			if (tableSettings.Quantities_ShowLength ?? false)
			{
				columns.Add(_entityFactory.CreateTableColumn<ITableModelItemGroup>(GetQuantitiesText("Length"), i => i.TotalLength, columnWidth * tableSettings.ColumnScale_Length, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleRight));
			}

			if (tableSettings.Quantities_ShowArea ?? false)
			{
				columns.Add(_entityFactory.CreateTableColumn<ITableModelItemGroup>(GetQuantitiesText("Area"), i => i.TotalArea, columnWidth * tableSettings.ColumnScale_Area, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleRight));
			}

			return columns;
		}

		/// <summary>
		/// Mirrors the quantity columns but can add only a count column, controlled by the legend
		/// flag and using the shared count column scale.
		/// </summary>
		private List<ITableColumn<ITableModelItemGroup>> GenerateLegendTableColumns(TableSettings tableSettings, double scaleFactor)
		{
			double columnWidth = 5 * scaleFactor;

			List<ITableColumn<ITableModelItemGroup>> columns = new List<ITableColumn<ITableModelItemGroup>>
			{
				_entityFactory.CreateTableColumn<ITableModelItemGroup>(string.Empty, i => i.ImageBlockHandle, columnWidth * tableSettings.ColumnScale_Preview, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleCenter),
				_entityFactory.CreateTableColumn<ITableModelItemGroup>(GetLegendText("Description"), i => i.Description, columnWidth * tableSettings.ColumnScale_Description, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleLeft),
			};

			if (tableSettings.Legend_ShowCount ?? false)
			{
				columns.Add(_entityFactory.CreateTableColumn<ITableModelItemGroup>(GetLegendText("Count"), i => i.Count, columnWidth * tableSettings.ColumnScale_Count, null, null, TableCellAlignment.MiddleLeft, TableCellAlignment.MiddleRight));
			}

			return columns;
		}

		/// <summary>
		/// Groups accumulate in a list that is searched linearly for each item, so their order
		/// follows the first appearance of each combination of layer, insert name and dimension.
		/// The lock option is passed by ref into every check and shared across iterations. Once it
		/// becomes Cancel, the progress loop's stop condition is met.
		/// </summary>
		private IEnumerable<IModelItemGroup> CollectModelItemGroups(ITransaction transaction, IEnumerable<IEntity> entities, IProgressHelper progressHelper)
		{
			List<IModelItemGroup> result = new List<IModelItemGroup>();
			RepairLockOptions lockOption = RepairLockOptions.None;
			progressHelper.ForEach(entities, (entity) =>
			{
				// Unlocked layers
				if (_layerUtils.CheckLayerLock(transaction, _documentManager.ActiveDocument?.Database, _messageHandler, entity.Layer, ref lockOption))
				{
					// Entities on layers with this prefix are left out of the results.
					if (entity.Layer.StartsWith("X-XX-AL"))
					{
						return;
					}

					// Entities that produce no model item are skipped.
					IModelItem modelItem = entity.CreateModelItem(transaction);
					if (modelItem != null)
					{
						// A match needs all three keys to be equal. A new group starts from the
						// item, while a match only adds the item's length and area.
						IModelItemGroup matchingGroup = result.FirstOrDefault(x => (x.LayerName == modelItem.LayerName) && (x.InsertName == modelItem.InsertName) && (x.Dimension == modelItem.Dimension));
						if (matchingGroup is null)
						{
							result.Add(ModelItemGroup.CreateGroup(modelItem));
						}
						else
						{
							matchingGroup.UpdateGroup(modelItem.Length, modelItem.Area);
						}
					}
				}
			}, "RunningAnalysis", () => lockOption == RepairLockOptions.Cancel);
			// Commits the caller's transaction here, so the public overloads only dispose it
			// afterwards.
			transaction.Commit();
			return result;
		}

		private async Task ActivateLegendLayer(IDatabase database, ITransaction transaction)
		{
			// When the lookup returns null or reports not found, the current layer is kept and a
			// warning is logged.
			ISearchResult legendResult = await _nlcsService.FindLayerByName("X-XX-AL-LEGENDA-G");

			if (legendResult != null && legendResult.HasBeenFound)
			{
				ILayerProperties layer = legendResult.Layer;
				// Makes the found layer current with its defined colour, line type and line
				// weight.
				database.SetCurrentLayer(transaction, layer.LayerName, layer.Color, layer.LineType, layer.LineWeight);
			}
			else
			{
				Logger.LogAction(LogLevel.LogWarning, "Layer for tables could not be found. Using current layer instead.");
			}
		}

		/// <summary>
		/// Creates or fetches the style in its own transaction and commits it before the table uses
		/// it. The style name holds units and scale, for example "IXLEREX_Quantities_MM500", so each
		/// unit and scale combination gets its own style.
		/// </summary>
		private async Task CreateTableStyle<T>(int scale, TableSettings tableSettings, IDatabase database, double scaleFactor, string unitsDisplay, ITable<T> table)
		{
			using ITransaction styleTransaction = _documentManager.ActiveDocument.StartTransaction(true);
			// The style name uses the units text and the scale, so a metre drawing at scale 500
			// asks for "IXLEREX_Quantities_M500".
			ITableStyle style = await _entityFactory.CreateTableStyle(styleTransaction, database, $"IXLEREX_Quantities_{unitsDisplay}{scale}", scale, scaleFactor, tableSettings.TitleColor, tableSettings.HeaderColor, tableSettings.DataColor, tableSettings.TitleTextHeight.ToString(), tableSettings.HeaderTextHeight.ToString(), tableSettings.DataTextHeight.ToString());
			styleTransaction.Commit();
			table.SetStyle(database, style);
		}

		private string GetQuantitiesText(params string[] subTopics)
		{
			// Prefixes the topic, so GetQuantitiesText("Groups", "LineBased") passes Analysis and
			// Results followed by Quantities, Groups and LineBased.
			subTopics = new[] { "Quantities" }.Concat(subTopics).ToArray();
			return _languageResourceManager.GetTranslatedTextValue("Analysis", "Results", subTopics);
		}

		private string GetLegendText(params string[] subTopics)
		{
			// Same as GetQuantitiesText, with Legend as the prefixed topic.
			subTopics = new[] { "Legend" }.Concat(subTopics).ToArray();
			return _languageResourceManager.GetTranslatedTextValue("Analysis", "Results", subTopics);
		}

		private string GetReportHeaderText(string headerDescription)
		{
			// Report headers come from the Analysis, Checker, Report, Pdf, Header branch, keyed by
			// the given description.
			return _languageResourceManager.GetTranslatedTextValue("Analysis", "Checker", "Report", "Pdf", "Header", headerDescription);
		}
	}
}
