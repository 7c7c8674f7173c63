/*
 * Shared edit and save plumbing for settings objects. OpenEdit stores a Clone snapshot in _copy,
 * and each subclass's RevertChanges reads it back. RequestSave raises SaveRequested and also
 * discards that snapshot.
 */
using Newtonsoft.Json;
using MELDERIA.Desktop.Common.Extensions;

namespace MELDERIA.IxleRex.Core.Settings
{
    public abstract class SettingsBase
    {
        protected SettingsBase _copy;
        /// <summary>
        /// Initialize sets this flag; subclasses check it so they fill their defaults only once.
        /// </summary>
        protected bool _hasInitialized;

        public event IxleRexSettings.OnSaveRequest SaveRequested;

        public void RequestSave()
        {

            _copy = null;
            SaveRequested?.Invoke();
        }

        public virtual void BeforeSave()
        {
        }

        public void OpenEdit<T>()
            where T : SettingsBase, new()
        {
            _copy = (this as T).Clone();
        }

        public virtual void RevertChanges()
        {
            _copy = null;
        }

        public virtual void Initialize()
        {
            _hasInitialized = true;
        }
    }
}
