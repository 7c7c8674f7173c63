/*
 * Holds one node of the object browser tree: a fixed identity, type and permission flags, plus the
 * mutable folder state the view binds to. A node starts closed when it has children and is neither
 * open nor closed otherwise. ToggleOpen then keeps the two folder flags opposite, and each folder
 * setter raises change notifications for both names so their bindings refresh together.
 */
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.ViewModels;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Nlcs
{
    public class NlcsItemViewModel : ViewModelBase, INlcsItemViewModel
    {
        /// <summary>
        /// Builds a folder node with id -1, marked as having children, where adding a layer is the
        /// only allowed action.
        /// </summary>
        public NlcsItemViewModel(string mainGroupKey, string displayName) : this(-1, mainGroupKey, displayName, true, MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType.Folder, true, false, false, false)
        {
        }

#pragma warning disable IDE0046
        public NlcsItemViewModel(int id, string? mainGroupKey, string? displayName, bool hasChildren, MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType type, bool canAddLayer, bool canAddSymbol, bool canAddHatching, bool canDuplicate, string symbolInfo = "", string hatchingInfo = "", bool isCustom = false)
        {
            Id = id;
            // The ! only silences the nullable warning, so a null argument is still stored as
            // null.
            MainGroupKey = mainGroupKey!;
            DisplayName = displayName!;
            HasChildren = hasChildren;
            Type = type;
            SymbolInfo = symbolInfo;
            HatchingInfo = hatchingInfo;
            // Starts closed only when there are children; IsOpenFolder keeps its default false
            // until ToggleOpen is called.
            IsClosedFolder = HasChildren;
            CanAddLayer = canAddLayer;
            CanAddSymbol = canAddSymbol;
            CanAddHatching = canAddHatching;
            CanDuplicate = canDuplicate;
            IsCustom = isCustom;
        }
#pragma warning restore IDE0046

        #region Properties

        public string MainGroupKey { get; }
        public int Id { get; }
        public string DisplayName { get; }
        public bool HasChildren { get => _hasChildren; set { _hasChildren = value; NotifyPropertiesChanged(nameof(HasChildren)); } }
        public MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType Type { get; }
        public string SymbolInfo { get; }
        public string HatchingInfo { get; }
        public int? ParentId {get; set; }
        public string? ParentMainGroup { get; set; }
        public bool IsClosedFolder { get => _isClosedFolder; set { _isClosedFolder = value; NotifyPropertiesChanged(nameof(IsClosedFolder), nameof(IsOpenFolder)); } }
        public bool IsOpenFolder { get => _isOpenFolder; set { _isOpenFolder = value; NotifyPropertiesChanged(nameof(IsClosedFolder), nameof(IsOpenFolder)); } }

        public bool IsCustom { get; }
        public bool CanAddLayer { get; }
        public bool CanAddSymbol { get; }
        public bool CanAddHatching { get; }
        public bool CanDuplicate { get; }
        /// <summary>
        /// Removal requires a custom, duplicable node without children; for example, a custom layer
        /// that has gained a child can no longer be removed.
        /// </summary>
        public bool CanBeRemoved => !HasChildren && IsCustom && CanDuplicate;
        public bool ShowSeparator => CanDuplicate || CanBeRemoved;
        #endregion properties

        public void ToggleOpen(bool isOpen)
        {
            IsOpenFolder = isOpen;
            IsClosedFolder = !isOpen;
        }

        #region Inner
        private bool _isClosedFolder;
        private bool _isOpenFolder;
        private bool _hasChildren;

        #endregion inner
    }
}
