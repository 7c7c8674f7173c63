/*
 * Shows quantity results in three lists, point-based, line-based and area-based, and can place
 * them as a table in the active drawing or save them as an Excel file. Both actions run only when
 * all three lists are present, and both convert each list to table models through the base class.
 * The count, length and area switches are stored in the shared TableSettings, and each setter
 * passes all three current values to NotifyFiltersChanged so that they stay in step.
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

public class QuantitiesResultsViewModel : AnalysisResultsViewModel, IQuantitiesResultsViewModel
{
	private readonly IDocumentManager _documentManager;
	private readonly IDialogManager _dialogManager;
	private readonly ILanguageResourceManager _languageResourceManager;

	private bool _showLineBased;
	private bool _showAreaBased;
	private bool _showPointBased;

	public IEnumerable<IAnalysisResultViewModel> PointBased { get; }

	public IEnumerable<IAnalysisResultViewModel> LineBased { get; }

	public IEnumerable<IAnalysisResultViewModel> AreaBased { get; }

	/// <summary>
	/// Each of these getters reads the nullable setting with Value, so the setting must have a
	/// value before it is read.
	/// </summary>
	public bool ShowCount
	{
		get
		{
			return _tableSettings.Quantities_ShowCount.Value;
		}
		set
		{ 
			_tableSettings.Quantities_ShowCount = value;
			// Sends the current values of all three flags, not just the one that changed.
			NotifyFiltersChanged(ShowCount, ShowLength, ShowArea); 
		}
	}

	public bool ShowLength
	{
		get
		{
			return _tableSettings.Quantities_ShowLength.Value;
		}
		set
		{
			_tableSettings.Quantities_ShowLength = value;
			NotifyFiltersChanged(ShowCount, ShowLength, ShowArea);
		}
	}

	public bool ShowArea
	{
		get
		{
			return _tableSettings.Quantities_ShowArea.Value;
		}
		set
		{
			_tableSettings.Quantities_ShowArea = value;
			NotifyFiltersChanged(ShowCount, ShowLength, ShowArea);
		}
	}

	public IExpanderGroup ExpanderGroup { get; }

	protected override string AnalysisType => "Hoeveelheden";

	public QuantitiesResultsViewModel(
		IDocumentManager documentManager,
		IAnalysisService analysisService,
		IDialogManager dialogManager,
		ILanguageResourceManager languageResourceManager,
		IEnumerable<IAnalysisResultViewModel> pointBased,
		IEnumerable<IAnalysisResultViewModel> lineBased,
		IEnumerable<IAnalysisResultViewModel> areaBased,
		GeneralSettings generalSettings,
		TableSettings tableSettings) : base(analysisService, generalSettings, tableSettings)
	{
		_documentManager = documentManager;
		_dialogManager = dialogManager;
		_languageResourceManager = languageResourceManager;
		PointBased = pointBased;
		LineBased = lineBased;
		AreaBased = areaBased;

		// The line-based section starts expanded; point-based and area-based start collapsed.
		ExpanderGroup = new ExpanderGroup(new IExpanderGroupItem[]
		{
			new ExpanderGroupItem(true, "LineBased"),
			new ExpanderGroupItem(false, "PointBased"),
			new ExpanderGroupItem(false, "AreaBased"),
		});
	}

	protected override async Task PlaceTable()
	{
		// If any of the three lists is null, no table is placed and nothing is reported.
		if (LineBased != null && AreaBased != null && PointBased != null)
		{
			try
			{
				// Set before the awaited insert and cleared in finally, so a failed insert does
				// not leave the table in an inserting state.
				IsInsertingTable = true;

				// The rotation comes from the editor's user coordinate system, based on the
				// InsertToLocalUcs setting.
				double ucsRotation = _documentManager.ActiveDocument.Editor.GetUcsRotation(_generalSettings.InsertToLocalUcs);
				// The lists are passed as line, area, point, which differs from the order the
				// properties are declared in; the scale is cast to an int.
				await _analysisService.InsertQuantitiesTable(
					ConvertToTableModels(LineBased),
					ConvertToTableModels(AreaBased), 
					ConvertToTableModels(PointBased), 
					(int)_generalSettings.Scale,
					_tableSettings,
					ucsRotation);
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, "Unexpected error occurred while placing quantities table: {0}.");
			}
			finally
			{
				IsInsertingTable = false;
			}
		}
	}

	protected override void ExportToExcel()
	{
		if (LineBased != null && AreaBased != null && PointBased != null)
		{
			string initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			// With no active document the name is null, and string.Format then puts an empty
			// string in its place in the default file name.
			string currentDocumentName = Path.GetFileNameWithoutExtension(_documentManager.ActiveDocument?.Name);
			string defaultFileName = string.Format(
				_languageResourceManager.GetTranslatedTextValue(
					"Analysis",
					"Results",
					new string[] { "Excel", "Quantities", "DefaultSaveFile" }),
				currentDocumentName);
			string saveFilename = _dialogManager.OpenSaveFileDialog(
				_languageResourceManager.GetTranslatedTextValue(
					"Analysis",
					"Results",
					new string[] { "Excel", "Quantities", "Save" }),
				initialDirectory,
				"Excel File|*.xlsx|All files|*.*",
				defaultFileName);

			// A cancelled save dialog gives a null or empty name, and then nothing is exported.
			if (!string.IsNullOrEmpty(saveFilename))
			{
				// Uses the same line, area, point order as the table insert.
				_analysisService.ExportQuantitiesToExcel(
					ConvertToTableModels(LineBased),
					ConvertToTableModels(AreaBased), 
					ConvertToTableModels(PointBased),
					saveFilename, 
					_tableSettings);
			}
		}
	}
}
