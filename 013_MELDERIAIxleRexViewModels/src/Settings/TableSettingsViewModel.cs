/*
 * Lets a settings view pick the title, header and data colors of tables stored in TableSettings.
 * Each color property writes through and notifies. Each edit command opens the document manager's
 * color dialog with the current color and keeps that color when the dialog returns null.
 * TextHeights offers every TextHeight value for the view's height choices.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Settings;

public class TableSettingsViewModel : ViewModelBase, ITableSettingsViewModel
{
	/// <summary>
	/// Used only by SelectColor to show the color dialog.
	/// </summary>
	private readonly IDocumentManager _documentManager;

	public ICommand CommandEditTitleColor { get; set; }
	public ICommand CommandEditHeaderColor { get; set; }
	public ICommand CommandEditDataColor { get; set; }

    public IEntityColor TitleColor
    {
		get => TableSettings.TitleColor;
		set { TableSettings.TitleColor = value; NotifyPropertiesChanged(nameof(TitleColor)); }
    }

    public IEntityColor HeaderColor
    {
		get => TableSettings.HeaderColor;
		set { TableSettings.HeaderColor = value; NotifyPropertiesChanged(nameof(HeaderColor)); }
	}

	public IEntityColor DataColor
	{
		get => TableSettings.DataColor;
		set { TableSettings.DataColor = value; NotifyPropertiesChanged(nameof(DataColor)); }
	}

	public IEnumerable<TextHeight> TextHeights { get; }
	public TableSettings TableSettings { get; }

	public TableSettingsViewModel(IDocumentManager documentManager, TableSettings tableSettings)
	{
		_documentManager = documentManager;

		// Assigned before the commands are built; the commands read TableSettings only when they
		// run.
		TableSettings = tableSettings;
		// A null dialog result falls back to the current color, yet the setter still writes it
		// back and raises a notification.
		CommandEditTitleColor = new RelayCommand(_ => TitleColor = SelectColor(TitleColor) ?? TitleColor, actionName: $"Settings - Tabel - Bewerk titelkleur");
		CommandEditHeaderColor = new RelayCommand(_ => HeaderColor = SelectColor(HeaderColor) ?? HeaderColor, actionName: $"Settings - Tabel - Bewerk headerkleur");
		CommandEditDataColor = new RelayCommand(_ => DataColor = SelectColor(DataColor) ?? DataColor, actionName: $"Settings - Tabel - Bewerk datakleur");
		TextHeights = ((TextHeight[])Enum.GetValues(typeof(TextHeight))).Cast<TextHeight>();
	}

	private IEntityColor SelectColor(IEntityColor startColor)
		=> _documentManager.ShowColorDialog(startColor);
}
