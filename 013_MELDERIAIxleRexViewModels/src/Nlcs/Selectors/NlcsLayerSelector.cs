/*
 * Lets the user choose an NLCS layer from the stored lists or by picking any entity in the
 * drawing, and makes the chosen layer active. Pick reads the picked entity's layer name and
 * searches for it. A found layer is selected with no insert and added to history; a missing one
 * produces a translated editor message. UpdateSettings writes the last selection and the recent
 * and favourite lists back into NlcsSettings.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Core.Settings.Models;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Linq;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.ViewModels.Nlcs.Selectors
{
	public class NlcsLayerSelector : NlcsSelectorBase
	{
		public NlcsLayerSelector(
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
				nlcsSettings.RecentlyUsed_Layers,
				nlcsSettings.Favourites_Layers,
				nlcsSettings.LayerLastSelected,
				NlcsObjectBrowserType.Layer
			)
		{
			// Set after base construction, so each layer selector starts with activation on
			// selection switched on; no override here ties it to a setting.
			ActivateOnSelection = true;
		}

		protected override bool CanActivate
		{
			get
			{
				// Only a layer is needed, since Pick always passes a null insert.
				return Selection?.Layer != null;
			}
		}

		protected override void Activate()
		{
			// Passes true where the hatching selector passes false.
			ActivateSelectionLayer(true);
		}

		protected override async Task Pick()
		{
			RaisePickToggled(nameof(NlcsLayerSelector), true);

			// Any entity type is accepted because only its layer name is used.
			IEntity entity = _selectionHandler.SelectEntity<IEntity>(
				_languageResourceManager.GetTranslatedValueByKey("PromptMessages_SelectObject"),
				_languageResourceManager.GetTranslatedValueByKey("PromptMessages_InvalidSelection"),
				DBObjectOpenMode.ForRead
			);

			if (entity != null)
			{
				var layerSearchResult = await _nlcsService.FindLayerByName(entity.Layer);

				if (layerSearchResult != null && layerSearchResult.HasBeenFound)
				{
					// The id, layer and main group all come from the layer search.
					Select(layerSearchResult.Id, layerSearchResult.Layer, layerSearchResult.MainGroup, null);

					UpdateHistory(Selection.ConvertToNlcsItem());
				}
				else
				{
					string message = string.Format(
						_languageResourceManager.GetTranslatedValueByKey("PromptMessages_LayerNotFound"),
						entity.Layer
					);

					_documentManager.ActiveDocument.Editor.WriteMessage($"\n{message}\n");
				}
			}

			RaisePickToggled(nameof(NlcsLayerSelector), false);
		}

		protected override void UpdateSettings()
		{
			if (Selection != null)
			{
				_nlcsSettings.LayerLastSelected = Selection.ConvertToNlcsItem();
			}

			// Without ToList these stored sequences are deferred queries over the live
			// collections, filtered again each time they are enumerated.
			_nlcsSettings.RecentlyUsed_Layers = _recentlyUsed.Where(x => x is NlcsItem).Cast<NlcsItem>();
			_nlcsSettings.Favourites_Layers = _favourites.Where(x => x is NlcsItem).Cast<NlcsItem>();
		}
	}
}
