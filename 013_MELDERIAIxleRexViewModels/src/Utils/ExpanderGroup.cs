/*
 * Makes a set of expander items act as an accordion: it listens to each item's ShowContent changes
 * and, when one item opens, closes every other item. Items can be reached by position or by name
 * and enumerated directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Utils
{
    public class ExpanderGroup : ViewModelBase, IExpanderGroup
    {
        public ExpanderGroup(params IExpanderGroupItem[] items)
        {
            Items = items;

            foreach (var item in items)
            {
                item.PropertyChanged += Item_PropertyChanged;
            }
        }

        public IExpanderGroupItem this[int index] => Items.ElementAt(index);
        /// <summary>
        /// Throws if no item has that name, since First finds no match; the positional indexer
        /// likewise throws for an index outside the items.
        /// </summary>
        public IExpanderGroupItem this[string name] => Items.First(x => x.Name == name);

        /// <summary>
        /// Handlers are attached only to the items passed to the constructor, so items assigned
        /// here later are not tracked.
        /// </summary>
        public IEnumerable<IExpanderGroupItem> Items { get; set; }

        public IEnumerator<IExpanderGroupItem> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IExpanderGroupItem.ShowContent))
            {
                var updatedItem = sender as IExpanderGroupItem;
                if (updatedItem != null && updatedItem.ShowContent)
                {
                    foreach (var item in Items)
                    {
                        if (item != updatedItem)
                        {
                            // Closing an item raises its own change event, but with ShowContent
                            // false this handler does nothing further, so the loop does not
                            // recurse.
                            item.ShowContent = false;
                        }
                    }
                }
            }
        }
    }
}
