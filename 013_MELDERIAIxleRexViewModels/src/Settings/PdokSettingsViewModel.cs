/*
 * Exposes PdokSettings to a settings view. It offers three text-height overrides, for annotations,
 * street names and building numbers, each picked from every TextHeight value, plus the PDOK
 * mappings view model whose overrides the parent settings screen saves.
 */
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Pdok;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELDERIA.IxleRex.ViewModels.Settings;

public class PdokSettingsViewModel : ViewModelBase, IPdokSettingsViewModel
{
	public PdokSettings PdokSettings { get; }
	public IPdokMappingsViewModel PdokMappingsViewModel { get; }

	/// <summary>
	/// Filled once in the constructor with every TextHeight value, in ascending value order.
	/// </summary>
	public IEnumerable<TextHeight> TextHeightOptions { get; set; }

	/// <summary>
	/// With no PdokSettings the getter falls back to T18. The setter only writes when the
	/// value differs and raises no change notification.
	/// </summary>
	public TextHeight TextHeightOverrideAnnotations
	{
		get => PdokSettings?.TextHeightOverrideAnnotations ?? TextHeight.T18;
		set { if (PdokSettings?.TextHeightOverrideAnnotations != value) { PdokSettings.TextHeightOverrideAnnotations = value; } }
	}

	/// <summary>
	/// Uses the same fallback and compare-before-write pattern as the annotations override.
	/// </summary>
	public TextHeight TextHeightOverrideStreetnames
	{
		get => PdokSettings?.TextHeightOverrideStreetnames ?? TextHeight.T18;
		set { if (PdokSettings?.TextHeightOverrideStreetnames != value) { PdokSettings.TextHeightOverrideStreetnames = value; } }
	}

	public TextHeight TextHeightOverrideBuildingnumber
	{
		get => PdokSettings?.TextHeightOverrideBuildingnumber ?? TextHeight.T18;
		set { if (PdokSettings?.TextHeightOverrideBuildingnumber != value) { PdokSettings.TextHeightOverrideBuildingnumber = value; } }
	}

	public PdokSettingsViewModel(PdokSettings pdokSettings, IPdokMappingsViewModel pdokMappingsViewModel)
	{
		PdokSettings = pdokSettings;
		PdokMappingsViewModel = pdokMappingsViewModel;
		// The array cast relies on Enum.GetValues returning a TextHeight[] for this enum type.
		TextHeightOptions = ((TextHeight[])Enum.GetValues(typeof(TextHeight))).Cast<TextHeight>();
	}
}
