/*
 * Edit view model for a BGT mapping override. Editing is inherited from EditMappingViewModel. This
 * class supplies the mapping id from the BGT mapping and uses its ObjectName as the theme.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Pdok
{
    public class EditBgtMappingViewModel : EditMappingViewModel, IEditBgtMappingViewModel
    {
        public EditBgtMappingViewModel(IDocumentManager documentManager, IBgtMapping bgtMapping, PdokOverride pdokOverride)
            : base(documentManager, pdokOverride)
        {
            BgtMapping = bgtMapping;
        }

        public IBgtMapping BgtMapping { get; }
        public override int MappingId => BgtMapping.Id;
        public override string Theme => BgtMapping.ObjectName;
    }
}
