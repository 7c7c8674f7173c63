/*
 * Lets the user choose an NLCS hatching, either from the stored lists or by picking a hatch in the
 * drawing, and inserts the chosen one into the active document. Pick prompts for a hatch and looks
 * up its layer by name, then the hatch by name. Only when both are found does it call Select and
 * record the item in history. Otherwise it writes a translated message to the editor.
 * UpdateSettings copies the last selection and the recent and favourite lists back into the shared
 * NlcsSettings object.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Core.Settings.Models;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.ViewModels.Nlcs.Selectors
{
	public class NlcsHatchingSelector : NlcsSelectorBase
	{
		public NlcsHatchingSelector(
			IDocumentManager documentManager,
			IDialogManager dialogManager,
			ILanguageResourceManager languageResourceManager,
			ISelectionHandler selectionHandler,
			IViewModelFactory viewModelFactory,
			INlcsService nlcsService,
			ICustomLibraryService customLibraryService,
			INlcsSettingsViewModel nlcsSettingsViewModel,
			NlcsSettings nlcsSettings)
			 : base(
				documentManager,
				dialogManager,
				languageResourceManager,
				selectionHandler,
				viewModelFactory,
				nlcsService,
				customLibraryService,
				nlcsSettingsViewModel,
				nlcsSettings,
				nlcsSettings.RecentlyUsed_Hatchings,
				nlcsSettings.Favourites_Hatchings,
				nlcsSettings.HatchingLastSelected,
				NlcsObjectBrowserType.Hatching
			)
		{
		}

		/// <summary>
		/// Reads and writes NlcsSettings.InsertHatchingOnSelection directly rather than a local
		/// field, so the value is shared with anything else holding the same settings object.
		/// </summary>
		public override bool ActivateOnSelection
		{
			get
			{
				return _nlcsSettings.InsertHatchingOnSelection;
			}
			set
			{
				_nlcsSettings.InsertHatchingOnSelection = value;
			}
		}

		protected override bool CanActivate
		{
			get
			{
				// Only the insert is tested here; Activate also requires a layer and returns
				// without inserting when the layer is null.
				return Selection?.Insert != null;
			}
		}

		protected override void Activate()
		{
			if (Selection != null && Selection.Layer != null && Selection.Insert != null)
			{
				// Passes false where the layer selector passes true; the hatch is then inserted by
				// the insert's FullName.
				ActivateSelectionLayer(false);

				_documentManager.ActiveDocument.InsertHatching(Selection.Insert.FullName);
			}
		}

		protected override async Task Pick()
		{
			// Brackets the pick: true here and false at the end, on every normal return including
			// an empty selection or a failed lookup.
			RaisePickToggled(nameof(NlcsHatchingSelector), true);

			IHatch hatch = _selectionHandler.SelectEntity<IHatch>(
				_languageResourceManager.GetTranslatedValueByKey("PromptMessages_SelectHatch"),
				_languageResourceManager.GetTranslatedValueByKey("PromptMessages_InvalidSelection_Hatch"),
				DBObjectOpenMode.ForRead
			);

			// A null result, when no hatch was chosen, skips straight to the closing toggle.
			if (hatch != null)
			{
				// The layer is searched first and the hatch name only when the layer exists, so an
				// unknown layer reports LayerNotFound even if the hatch name would match.
				var layerSearchResult = await _nlcsService.FindLayerByName(hatch.Layer);

				if (layerSearchResult != null && layerSearchResult.HasBeenFound)
				{
					var result = await _nlcsService.FindHatchByName(hatch.Name);

					if (result != null && result.HasBeenFound)
					{
						// The selection combines the layer from the layer search with the id, main
						// group and insert from the hatch search.
						Select(result.Id, layerSearchResult.Layer, result.MainGroup, result.Insert);

						UpdateHistory(Selection.ConvertToNlcsItem());
					}
					else
					{
						string message = string.Format(
							_languageResourceManager.GetTranslatedValueByKey("PromptMessages_HatchNotFound"),
							hatch.Name
						);

						// Surrounding newlines keep the message on its own line in the editor
						// output.
						_documentManager.ActiveDocument.Editor.WriteMessage($"\n{message}\n");
					}
				}
				else
				{
					string message = string.Format(
						_languageResourceManager.GetTranslatedValueByKey("PromptMessages_LayerNotFound"),
						hatch.Layer
					);

					_documentManager.ActiveDocument.Editor.WriteMessage($"\n{message}\n");
				}
			}

			RaisePickToggled(nameof(NlcsHatchingSelector), false);
		}

		protected override void UpdateSettings()
		{
			if (Selection != null)
			{
				_nlcsSettings.HatchingLastSelected = Selection.ConvertToNlcsItem();
			}

			// Only concrete NlcsItem entries are kept, and other INlcsItem implementations are
			// dropped; ToList snapshots the collection first, so the stored sequence filters that
			// copy.
			_nlcsSettings.RecentlyUsed_Hatchings = _recentlyUsed.ToList().Where(x => x is NlcsItem).Cast<NlcsItem>();
			_nlcsSettings.Favourites_Hatchings = _favourites.ToList().Where(x => x is NlcsItem).Cast<NlcsItem>();
		}

		protected override IOrderedEnumerable<INlcsItem> OrderList(IEnumerable<INlcsItem> filteredList)
		{
			// Orders by insert name, then layer name; a null Insert gives a null key, which sorts
			// first, so items with inserts "B" and "A" on one layer come out A then B.
			return filteredList.OrderBy(x => x.Insert?.Name).ThenBy(x => x.Layer.LayerName);
		}
	}
}
