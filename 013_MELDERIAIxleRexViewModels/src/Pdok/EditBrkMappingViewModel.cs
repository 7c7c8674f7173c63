/*
 * Edit view model for a BRK mapping override. Editing is inherited from EditMappingViewModel, and
 * the mapping id is taken from the BRK mapping.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Pdok
{
    public class EditBrkMappingViewModel : EditMappingViewModel, IEditBrkMappingViewModel
    {
        public EditBrkMappingViewModel(IDocumentManager documentManager, IBrkMapping brkMapping, PdokOverride pdokOverride)
            : base(documentManager, pdokOverride)
        {
            BrkMapping = brkMapping;
        }

        public IBrkMapping BrkMapping { get; }
        public override int MappingId => BrkMapping.Id;
        /// <summary>
        /// Always reports an empty theme.
        /// </summary>
        public override string Theme => string.Empty;
    }
}
