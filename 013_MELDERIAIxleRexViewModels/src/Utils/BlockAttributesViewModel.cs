/*
 * Remembers attribute values by name from one inserted block to the next.
 * `RefreshAttributeReferences` pre-fills a new block's attributes from that memory, and
 * `SaveAndClose` writes the current values back into it. Values are remembered only when
 * `SaveAndClose` runs, and only for attributes that have a name.
 */
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace MELDERIA.IxleRex.ViewModels.Utils
{
    /// <summary>
    /// Attribute values of the block just inserted. Each new block starts with the values entered for
    /// the previous one (matched by attribute name), so KeepUsingSameValues can apply them without the
    /// dialog.
    /// </summary>
    public class BlockAttributesViewModel : ViewModelBase, IBlockAttributesViewModel
    {
        /// <summary>
        /// Keyed by attribute name with the default, case-sensitive string comparer; the last saved
        /// value for a name wins.
        /// </summary>
        private readonly Dictionary<string, string> _lastValues = new();
        private IEnumerable<IBlockAttribute> _attributes = Enumerable.Empty<IBlockAttribute>();
        private bool _keepUsingSameValues;

        public IEnumerable<IBlockAttribute> Attributes
        {
            get => _attributes;
            private set
            {
                _attributes = value;
                NotifyPropertyChanged(nameof(Attributes));
            }
        }

        public bool KeepUsingSameValues
        {
            get => _keepUsingSameValues;
            set
            {
                _keepUsingSameValues = value;
                NotifyPropertyChanged(nameof(KeepUsingSameValues));
            }
        }

        public void RefreshAttributeReferences(IEnumerable<IBlockAttribute> blockAttributes)
        {
            // The list is materialised once so the values assigned below stay on the same objects
            // that `Attributes` exposes. A null input gives an empty list.
            var attributes = blockAttributes?.ToList() ?? new List<IBlockAttribute>();
            foreach (var attribute in attributes)
            {
                // Unnamed attributes, and names never saved before, keep the value they arrived
                // with.
                if (attribute.Name != null && _lastValues.TryGetValue(attribute.Name, out var value))
                {
                    attribute.Value = value;
                }
            }

            Attributes = attributes;
        }

        public override void SaveAndClose()
        {
            foreach (var attribute in Attributes.Where(x => x.Name != null))
            {
                // The indexer overwrites earlier entries. If two attributes in one block share a
                // name, the later one in the list wins.
                _lastValues[attribute.Name] = attribute.Value;
            }

            base.SaveAndClose();
        }
    }
}
