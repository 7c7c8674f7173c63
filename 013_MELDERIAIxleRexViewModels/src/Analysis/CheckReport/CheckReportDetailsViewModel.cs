/*
 * Backs the check report dialog: it sorts the reported layer, object and style items, exposes them
 * as chapters, and keeps export and repair options in the shared CheckerSettings. Changing a
 * repair option recounts the items a repair would change, which drives EnableRepair. RunRepair
 * closes the dialog and then raises OnRequestRepair with the layer and object items and the three
 * repair flags. ExportToPdf asks for a target path, takes a screenshot of the active document and
 * builds the PDF on a worker thread, with IsRunningExport marking the running export.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.ViewModels.Delegates;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using MELDERIA.IxleRex.ViewModels.Utils;

namespace MELDERIA.IxleRex.ViewModels.Analysis.CheckReport;

public class CheckReportDetailsViewModel : ViewModelBase, ICheckReportDetailsViewModel
{
	private readonly IDocumentManager _documentManager;
	private readonly IDialogManager _dialogManager;
	private readonly IViewModelFactory _viewModelFactory;
	private readonly ICheckerService _checkerService;
	private readonly ICheckReport _checkReport;
	private readonly ILanguageResourceManager _languageResourceManager;
	private readonly CheckerSettings _checkerSettings;

	/// <summary>
	/// These are deferred LINQ queries, so they are sorted again each time they are enumerated;
	/// they are null when the report has no list of that kind.
	/// </summary>
	private IEnumerable<ICheckedLayerItem> _layerItems;
	private IEnumerable<ICheckedObjectItem> _objectItems;
	private IEnumerable<ICheckedStyleItem> _styleItems;

	private int _numberOfItemsToRepair;
	private bool _isRunningExport;

	public IExpanderGroup CategoryGroups { get; }

	public ICommand CommandOpenProperties { get; set; }

	public ICommand CommandRunRepair { get; set; }

	public ICommand CommandExportToPdf { get; set; }

	public event AnalysisDelegates.RequestRepair OnRequestRepair;

	/// <summary>
	/// Each read asks the factory for a new chapter, so a view that reads this twice gets two
	/// separate chapter objects.
	/// </summary>
	public ICheckReportChapter<ICheckReportLayerItemViewModel> CheckedLayerGroup
	{
		get
		{
			return _viewModelFactory.CreateCheckReportChapter<ICheckReportLayerItemViewModel>(_layerItems);
		}
	}

	public ICheckReportChapter<ICheckReportObjectItemViewModel> CheckedObjectGroup
	{
		get
		{
			return _viewModelFactory.CreateCheckReportChapter<ICheckReportObjectItemViewModel>(_objectItems);
		}
	}

	public ICheckReportChapter<ICheckReportStyleItemViewModel> CheckedStyleGroup
	{
		get
		{
			return _viewModelFactory.CreateCheckReportChapter<ICheckReportStyleItemViewModel>(_styleItems);
		}
	}

	/// <summary>
	/// A fixed page size of 50, the same number each time it is read.
	/// </summary>
	public int NumberOfDisplayedItems => 50;

	/// <summary>
	/// An unset setting reads as true, so a new settings object includes every part in the export
	/// until the user turns one off.
	/// </summary>
	public bool Export_IncludeLayers
	{
		get
		{
			return _checkerSettings.IncludeLayers.GetValueOrDefault(true);
		}
		set
		{
			_checkerSettings.IncludeLayers = value;
		}
	}

	public bool Export_IncludeObjects
	{
		get
		{
			return _checkerSettings.IncludeObjects.GetValueOrDefault(true);
		}
		set
		{
			_checkerSettings.IncludeObjects = value;
		}
	}

	public bool Export_IncludeStyles
	{
		get
		{
			return _checkerSettings.IncludeStyles.GetValueOrDefault(true);
		}
		set
		{
			_checkerSettings.IncludeStyles = value;
		}
	}

	public bool Export_IncludeCorrectItems
	{
		get
		{
			return _checkerSettings.Export_IncludeCorrectItems.GetValueOrDefault(true);
		}
		set
		{
			_checkerSettings.Export_IncludeCorrectItems = value;
		}
	}

	/// <summary>
	/// The setter stores the flag in the shared settings and recounts at once, so
	/// NumberOfItemsToRepair and EnableRepair match the current choice.
	/// </summary>
	public bool Repair_FixColor
	{
		get
		{
			return _checkerSettings.Repair_FixColors.GetValueOrDefault(true);
		}
		set
		{
			_checkerSettings.Repair_FixColors = value;
			CountNumberOfItemsToRepair();
		}
	}

	public bool Repair_FixLineType
	{
		get
		{
			return _checkerSettings.Repair_FixLineTypes.GetValueOrDefault(true);
		}
		set
		{
			_checkerSettings.Repair_FixLineTypes = value;
			CountNumberOfItemsToRepair();
		}
	}

	public bool Repair_FixLineWeight
	{
		get
		{
			return _checkerSettings.Repair_FixLineWeights.GetValueOrDefault(true);
		}
		set
		{
			_checkerSettings.Repair_FixLineWeights = value;
			CountNumberOfItemsToRepair();
		}
	}

	/// <summary>
	/// Notifies EnableRepair as well, because that value is derived from this count and has no
	/// setter of its own.
	/// </summary>
	public int NumberOfItemsToRepair
	{
		get
		{
			return _numberOfItemsToRepair;
		}
		set
		{
			_numberOfItemsToRepair = value;
			NotifyPropertiesChanged(nameof(NumberOfItemsToRepair), nameof(EnableRepair));
		}
	}

	public bool EnableRepair => NumberOfItemsToRepair > 0;

	public bool IsRunningExport
	{
		get
		{
			return _isRunningExport;
		}
		set
		{
			_isRunningExport = value;
			NotifyPropertiesChanged(nameof(IsRunningExport));
		}
	}

	public CheckReportDetailsViewModel(
		IDocumentManager documentManager,
		IDialogManager dialogManager,
		IViewModelFactory viewModelFactory,
		ICheckerService checkerService, 
		ICheckReport checkReport,
		ILanguageResourceManager languageResourceManager,
		CheckerSettings checkerSettings)
	{
		_documentManager = documentManager;
		_dialogManager = dialogManager;
		_viewModelFactory = viewModelFactory;
		_checkerService = checkerService;
		_checkReport = checkReport;
		_languageResourceManager = languageResourceManager;
		_checkerSettings = checkerSettings;
		// OrderBy on a bool puts false before true, so items that are not external come first,
		// then sort by name; objects with the same display name are ordered by Handle.
		_layerItems = _checkReport.LayerItems?.OrderBy(x => x.IsExternal).ThenBy(x => x.LayerName);
		_objectItems = _checkReport.ObjectItems?.OrderBy(x => x.IsExternal).ThenBy(x => x.DisplayName).ThenBy(x => x.Handle);
		_styleItems = _checkReport.StyleItems?.OrderBy(x => x.DisplayName);

		CommandOpenProperties = new RelayCommand((_) => OpenProperties());
		CommandRunRepair = new RelayCommand((_) => RunRepair(), null, "Analyse - Reparatie volgens NLCS");
		// Each command ignores its parameter; the text passed to the repair and export commands is
		// a label for that command.
		CommandExportToPdf = new RelayCommand((_) => ExportToPdf(), null, "Analyse - Export NLCS rapport naar PDF");
		// Runs after the item lists are built, because the count enumerates them.
		CountNumberOfItemsToRepair();

		// The Layers section starts expanded and the other two start collapsed.
		CategoryGroups = new ExpanderGroup(
			new IExpanderGroupItem[] 
			{
				new ExpanderGroupItem(true, "Layers"),
				new ExpanderGroupItem(false, "Objects"),
				new ExpanderGroupItem(false, "Styles"),
			});
	}

	private void OpenProperties()
	{
		_documentManager.ActiveDocument.SendCommand(AutoCADCommands.Properties);
	}

	private void RunRepair()
	{
		// The dialog is closed first, and then the handlers get the item sequences and the three
		// repair flags as they are at that moment.
		Close();
		OnRequestRepair?.Invoke(_layerItems, _objectItems, Repair_FixColor, Repair_FixLineType, Repair_FixLineWeight);
	}

	private void CountNumberOfItemsToRepair()
	{
		// External objects are left out of the count, while layer items are counted whether or not
		// they are external.
		NumberOfItemsToRepair = CountNumberOfRepairableItems(_layerItems) +
			CountNumberOfRepairableItems(_objectItems.Where(x => !x.IsExternal));
	}

	/// <summary>
	/// An item counts only if it can be fixed and at least one selected repair applies to it.
	/// Example: an item with only an invalid colour counts while Repair_FixColor is true, and it
	/// stops counting once that flag is cleared, even if its line type and line weight flags are
	/// still set.
	/// </summary>
	private int CountNumberOfRepairableItems(IEnumerable<ICheckedItem> items)
	{
		int numberOfItems = 0;

		foreach (ICheckedItem item in items)
		{
			if (item.CanBeFixed && 
				((Repair_FixColor && !item.IsValidColor) ||
				(Repair_FixLineType && !item.IsValidLineType) ||
				(Repair_FixLineWeight && !item.IsValidLineWeight)))
			{
				numberOfItems++;
			}
		}
		return numberOfItems;
	}

	private void ExportToPdf()
	{
		// Set before the save dialog opens; each path through the method clears it again, either
		// in the worker's finally block or in the else branch.
		IsRunningExport = true;

		// The proposed file name is the translated report title followed by the active drawing's
		// name without its extension.
		string fileName = $"{_languageResourceManager.GetTranslatedTextValue("Analysis", "Checker", "Report", "Title")} {Path.GetFileNameWithoutExtension(_documentManager.ActiveDocument.Name)}";
		string initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
		string filter = "Pdf File|*.pdf";
		string saveWindowTitle = _languageResourceManager.GetTranslatedTextValue("Analysis", "Checker", "Report", "Export", "SaveFile");

		string saveFilePath = _dialogManager.OpenSaveFileDialog(
			saveWindowTitle,
			initialDirectory,
			filter,
			Path.Combine(initialDirectory, fileName));

		// A cancelled dialog gives a null or empty path, and then nothing is exported.
		if (!string.IsNullOrEmpty(saveFilePath))
		{
			// The screenshot is taken on the calling thread before the worker starts, and its path
			// is handed to the PDF export.
			string screenshotFile = _documentManager.ActiveDocument.CaptureScreenshot("");

			// The export runs on a thread-pool thread, so the method returns before the file is
			// written, and errors there are only logged.
			Task.Run(() =>
			{
				try
				{
					// The include flags are read inside the worker, so they use the settings as
					// they are when the task runs.
					IPdfDocument createdFile = _checkerService.ExportToPDF(
							checkReport: _checkReport,
							saveFilePath: saveFilePath,
							includeLayers: Export_IncludeLayers,
							includeObjects: Export_IncludeObjects,
							includeStyles: Export_IncludeStyles,
							includeDefaults: (bool)_checkerSettings.IncludeDefaults,
							includeExternalReferences: (bool)_checkerSettings.IncludeExternalReferences,
							includeCorrectItems: Export_IncludeCorrectItems,
							screenshotPath: screenshotFile);

					// The created document is opened only when the service returns one.
					createdFile?.Open();
				}
				catch (Exception ex)
				{
					Logger.LogException(ex, "Unexpected error occurred while exporting or opening the check report: {0}.");
				}
				finally
				{
					// Cleared from the worker thread, also when the export or the opening failed.
					IsRunningExport = false;
				}
			});
		}
		else
		{
			// Clears the flag straight away when the user cancels the save dialog.
			IsRunningExport = false;
		}
	}
}
