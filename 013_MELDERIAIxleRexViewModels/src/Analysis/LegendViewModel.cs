/*
 * Shows legend results in three lists, lines, hatches and symbols, and can place them as a table
 * in the active drawing or save them as an Excel file. Both actions run only when all three lists
 * are present, and both turn each list into table models through the base class. The count column
 * switch is stored in the shared TableSettings and passed on through NotifyFiltersChanged.
 */
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.ViewModels.Analysis;

public class LegendViewModel : AnalysisResultsViewModel, ILegendViewModel
{
	private readonly IDocumentManager _documentManager;
	private readonly IDialogManager _dialogManager;
	private readonly ILanguageResourceManager _languageResourceManager;

	/// <summary>
	/// Reads the stored value directly, so Legend_ShowCount must have a value before this is read.
	/// </summary>
	public bool ShowCount
	{
		get
		{
			return _tableSettings.Legend_ShowCount.Value;
		}
		set
		{
			_tableSettings.Legend_ShowCount = value;
			// Passes the new count flag and false for the two other flags.
			NotifyFiltersChanged(ShowCount, false, false);
		}
	}

	public IEnumerable<IAnalysisResultViewModel> Lines { get; }

	public IEnumerable<IAnalysisResultViewModel> Hatches { get; }

	public IEnumerable<IAnalysisResultViewModel> Symbols { get; }

	public IExpanderGroup ExpanderGroup { get; }

	protected override string AnalysisType => "Legenda";

	public LegendViewModel(
		IDocumentManager documentManager,
		IAnalysisService analysisService,
		IDialogManager dialogManager,
		ILanguageResourceManager languageResourceManager,
		IEnumerable<IAnalysisResultViewModel> lines,
		IEnumerable<IAnalysisResultViewModel> hatches,
		IEnumerable<IAnalysisResultViewModel> symbols,
		GeneralSettings generalSettings,
		TableSettings tableSettings) : base(analysisService, generalSettings, tableSettings)
	{
		_documentManager = documentManager;
		_dialogManager = dialogManager;
		_languageResourceManager = languageResourceManager;
		Lines = lines;
		Hatches = hatches;
		Symbols = symbols;

		// The Lines section starts expanded and the others start collapsed.
		ExpanderGroup = new ExpanderGroup(new IExpanderGroupItem[]
		{
			new ExpanderGroupItem(true, "Lines"),
			new ExpanderGroupItem(false, "Hatches"),
			new ExpanderGroupItem(false, "Symbols"),
		});
	}

	protected override async Task PlaceTable()
	{
		// If any of the three lists is null, no table is placed and nothing is reported.
		if (Hatches != null && Symbols != null && Lines != null)
		{
			try
			{
				// Set before the awaited insert and cleared in finally, so a failed insert does
				// not leave the flag set.
				IsInsertingTable = true;

				// The rotation comes from the editor's user coordinate system and depends on the
				// InsertToLocalUcs setting; it is passed on so the table can be rotated to match.
				double ucsRotation = _documentManager.ActiveDocument.Editor.GetUcsRotation(_generalSettings.InsertToLocalUcs);
				// The lists are passed in the order lines, hatches, symbols, and the scale from
				// the general settings is cast to an int.
				await _analysisService.InsertLegendTable(
					ConvertToTableModels(Lines),
					ConvertToTableModels(Hatches),
					ConvertToTableModels(Symbols),
					(int)_generalSettings.Scale,
					_tableSettings,
					ucsRotation);
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, "Unexpected error occurred while placing legend table: {0}.");
			}
			finally
			{
				IsInsertingTable = false;
			}
		}
	}

	protected override void ExportToExcel()
	{
		if (Lines != null && Hatches != null && Symbols != null)
		{
			string initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			// With no active document the name is null; string.Format then puts an empty string in
			// its place.
			string currentDocumentName = Path.GetFileNameWithoutExtension(_documentManager.ActiveDocument?.Name);
			// The default file name is a translated pattern with the drawing name inserted.
			string defaultFileName = string.Format(
				_languageResourceManager.GetTranslatedTextValue(
					"Analysis", 
					"Results", 
					new string[] { "Excel", "Legend", "DefaultSaveFile" }), 
				currentDocumentName);
			string saveFilename = _dialogManager.OpenSaveFileDialog(
				_languageResourceManager.GetTranslatedTextValue(
					"Analysis", 
					"Results", 
					new string[] { "Excel", "Legend", "Save" }),
				initialDirectory,
				"Excel File|*.xlsx|All files|*.*",
				defaultFileName);

			// Nothing is exported when the user cancels the save dialog.
			if (!string.IsNullOrEmpty(saveFilename))
			{
				_analysisService.ExportLegendToExcel(
					ConvertToTableModels(Lines),
					ConvertToTableModels(Hatches),
					ConvertToTableModels(Symbols),
					saveFilename, 
					_tableSettings);
			}
		}
	}
}
