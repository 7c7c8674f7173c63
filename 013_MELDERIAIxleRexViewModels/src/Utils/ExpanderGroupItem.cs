/*
 * One collapsible section whose open state is passed to an optional callback each time it is set.
 */
using System;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Utils
{
    public class ExpanderGroupItem : ViewModelBase, IExpanderGroupItem
    {
        private readonly Action<bool> _updateSettings;

        public ExpanderGroupItem(bool showContentInitial = false, string name = "", Action<bool> updateSettings = null)
        {
            // The no-op default lets the setter call the callback unconditionally; the
            // constructor's assignment below already invokes it once with the initial state.
            _updateSettings = updateSettings ?? (_ => { });

            Name = name;
            ShowContent = showContentInitial;
        }

        public string Name { get; }

        private bool _showContent;
        public bool ShowContent
        {
            get => _showContent;
            set
            {
                // No equality check: every assignment, even of an unchanged value, calls the
                // callback and raises notification.
                _showContent = value;
                _updateSettings(value);
                NotifyPropertiesChanged(nameof(ShowContent));
            }
        }
    }
}
