/*
 * Lets the user review block attribute values and writes the accepted values back to the drawing.
 * One attributes view model is created per handler and reused, so its KeepUsingSameValues choice
 * carries from one UpdateAttributes call to the next.
 */
using System.Collections.Generic;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Utils
{
    public class BlockAttributeHandler : MELDERIA.IxleRex.AutoCADInterface.Utils.IBlockAttributeHandler
    {
        private readonly IDocument _document;
        private readonly IDialogManager _dialogManager;
        private readonly IBlockAttributesViewModel _blockAttributesViewModel;

        public BlockAttributeHandler(IDocument document, IDialogManager dialogManager, IViewModelFactory viewModelFactory)
        {
            _document = document;
            _dialogManager = dialogManager;
            _blockAttributesViewModel = viewModelFactory.CreateBlockAttributesViewModel();
        }
        public void UpdateAttributes(IEnumerable<IBlockAttribute> attributes)
        {
            // Without a view model from the factory nothing is shown or written.
            if (_blockAttributesViewModel == null) return;

            _blockAttributesViewModel.RefreshAttributeReferences(attributes);

            // When keep-same-values is set the dialog is skipped and the refreshed attributes are
            // applied at once; comparing with true treats a null dialog result like cancel.
            if (_blockAttributesViewModel.KeepUsingSameValues ||
                _dialogManager.OpenDialog_AttributesEditor(_blockAttributesViewModel) == true)
            {
                ApplyChanges();
            }
            else
            {
                // A cancelled or closed dialog ends keep-same-values mode, so the next call shows
                // the dialog again.
                _blockAttributesViewModel.KeepUsingSameValues = false;
            }
        }
        private void ApplyChanges()
        {
            // Every attribute reference is updated in one transaction, committed after the loop.
            using (var transaction = _document.StartTransaction(true))
            {
                foreach (var attribute in _blockAttributesViewModel.Attributes)
                {
                    attribute.UpdateReference(transaction);
                }

                transaction.Commit();
            }
        }
    }
}
