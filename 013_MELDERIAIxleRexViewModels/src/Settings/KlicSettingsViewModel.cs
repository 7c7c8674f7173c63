/*
 * Exposes a KlicSettings instance to a settings view. Each color and line-weight property reads
 * and writes straight through to that shared object, so edits land in it at once. The color
 * commands open the document manager's color dialog, seeded with the current value. The reset
 * commands clear a color and its line weight together to null. Three boolean layer-name and
 * background-image flags map nullable settings to plain checkboxes, and a mappings view model is
 * carried along for the parent settings screen.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Settings;

public class KlicSettingsViewModel : ViewModelBase, IKlicSettingsViewModel
{
	/// <summary>
	/// Used only to open the color dialog in PickColor.
	/// </summary>
	private readonly IDocumentManager _documentManager;

	public KlicSettings KlicSettings { get; }
	public IKlicMappingsViewModel MappingsViewModel { get; }

	public ICommand CommandEditAnnotationColor { get; set; }
	public ICommand CommandEditDimensionColor { get; set; }
	public ICommand CommandEditEvZoneColor { get; set; }

	public ICommand CommandResetAnnotation { get; set; }
	public ICommand CommandResetDimension { get; set; }
	public ICommand CommandResetEvZone { get; set; }

	/// <summary>
	/// Holds every LineWeight value, sorted by its integer value; the OrderBy is deferred, so each
	/// enumeration sorts again.
	/// </summary>
	public IEnumerable<Core.Enumerations.LineWeight> LineWeightOptions { get; set; }

	#region KLIC options

	/// <summary>
	/// Writes go straight into KlicSettings and notify under this property's name; the five color
	/// and weight properties below follow the same pattern.
	/// </summary>
	public IEntityColor AnnotationColor
	{
		get => KlicSettings.AnnotationColor;
		set { KlicSettings.AnnotationColor = value; NotifyPropertiesChanged(nameof(AnnotationColor)); }
	}

	public Core.Enumerations.LineWeight? AnnotationLineWeight
	{
		get => KlicSettings.AnnotationLineWeight;
		set { KlicSettings.AnnotationLineWeight = value; NotifyPropertiesChanged(nameof(AnnotationLineWeight)); }
	}

	public IEntityColor DimensionColor
	{
		get => KlicSettings.DimensionColor;
		set { KlicSettings.DimensionColor = value; NotifyPropertiesChanged(nameof(DimensionColor)); }
	}

	public Core.Enumerations.LineWeight? DimensionLineWeight
	{
		get => KlicSettings.DimensionLineWeight;
		set { KlicSettings.DimensionLineWeight = value; NotifyPropertiesChanged(nameof(DimensionLineWeight)); }
	}

	public IEntityColor EvZoneColor
	{
		get => KlicSettings.EvZoneColor;
		set { KlicSettings.EvZoneColor = value; NotifyPropertiesChanged(nameof(EvZoneColor)); }
	}

	public Core.Enumerations.LineWeight? EvZoneLineWeight
	{
		get => KlicSettings.EvZoneLineWeight;
		set { KlicSettings.EvZoneLineWeight = value; NotifyPropertiesChanged(nameof(EvZoneLineWeight)); }
	}

	/// <summary>
	/// A null setting reads as false; unlike the color and weight properties, these three setters
	/// raise no change notification.
	/// </summary>
	public bool IncludeAdministratorInLayerName
	{
		get => KlicSettings.IncludeAdministratorInLayerName ?? false;
		set => KlicSettings.IncludeAdministratorInLayerName = value;
	}

	public bool IncludeNumberInLayerName
	{
		get => KlicSettings.IncludeNumberInLayerName ?? false;
		set => KlicSettings.IncludeNumberInLayerName = value;
	}
	public bool IncludeBackgroundImage
	{
		get => KlicSettings.IncludeBackgroundImage ?? false;
		set => KlicSettings.IncludeBackgroundImage = value;
	}
	#endregion

	public KlicSettingsViewModel(IDocumentManager documentManager, KlicSettings klicSettings, IKlicMappingsViewModel mappingsViewModel)
	{
		_documentManager = documentManager;
		KlicSettings = klicSettings;
		MappingsViewModel = mappingsViewModel;
		LineWeightOptions = Enum.GetValues(typeof(Core.Enumerations.LineWeight)).Cast<Core.Enumerations.LineWeight>().OrderBy(x => (int)x);

		// When the dialog returns null, the coalesce keeps the current color, but the setter still
		// runs and raises a notification.
		CommandEditAnnotationColor = new RelayCommand(_ => AnnotationColor = PickColor(AnnotationColor) ?? AnnotationColor, actionName: "Settings - KLIC - Bewerk annotatiekleur");
		CommandEditDimensionColor = new RelayCommand(_ => DimensionColor = PickColor(DimensionColor) ?? DimensionColor, actionName: "Settings - PDOK - Bewerk maatvoeringkleur");
		CommandEditEvZoneColor = new RelayCommand(_ => EvZoneColor = PickColor(EvZoneColor) ?? EvZoneColor, actionName: "Settings - PDOK - Bewerk EV-zonekleur");

		// Null clears both the color and the line weight of one group; each of the two assignments
		// raises its own notification.
		CommandResetAnnotation = new RelayCommand(_ => { AnnotationColor = null; AnnotationLineWeight = null; });
		CommandResetDimension = new RelayCommand(_ => { DimensionColor = null; DimensionLineWeight = null; });
		CommandResetEvZone = new RelayCommand(_ => { EvZoneColor = null; EvZoneLineWeight = null; });
	}

	private IEntityColor PickColor(IEntityColor startColor)
		=> _documentManager.ShowColorDialog(startColor);
}
