/*
 * Holds general preferences (interface language, plot scale, text height, tooltip mode and a few
 * toggles) and works out the plot scale to use for a drawing. Setting Language applies it at once
 * to Resource.CurrentLanguage and the current thread's UI culture, then raises LanguageChanged.
 * Scale, TextHeight and UseAnnotativeScaling call RequestSave and then raise their update events.
 * Initialize fills unset values and picks a language from the installed UI culture. RevertChanges
 * restores a few values from the inherited _copy before deferring to the base.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Enumerations;
using Newtonsoft.Json;

namespace MELDERIA.IxleRex.Core.Settings
{
    public class GeneralSettings : SettingsBase
    {
        #region Fields

        private Language _language;

        private string _lastSelectedPanel;

        private PlotScale _scale;
        private TextHeight _textHeight;

        private TooltipMode? _tooltipMode;

        private bool? _useAnnotativeScaling;

        #endregion

        #region Delegates

        public delegate void OnLanguageChanged();

        #endregion

        #region Events

        public event OnLanguageChanged LanguageChanged;

        public event Action TextHeightUpdated;

        public event Action ScaleUpdated;

        #endregion

        #region Properties

        public bool SuppressUpdateNotifications { get; set; }

        public Language Language
        {
            get => _language;
            set
            {
                // A null value is ignored and the current language stays. The object cast makes
                // this a plain reference test that bypasses any == overload on Language. Unlike
                // the setters below, this one does not call RequestSave.
                if ((object)value != null)
                {
                    _language = value;
                    Resource.CurrentLanguage = _language;
                    // Only the calling thread's UI culture changes. new CultureInfo throws if
                    // CultureInfoName is not a culture name .NET recognizes.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(_language.CultureInfoName);
                    LanguageChanged?.Invoke();
                }
            }
        }

        public PlotScale Scale
        {
            get => _scale;
            set
            {
                _scale = value;
                RequestSave();
                ScaleUpdated?.Invoke();
            }
        }

        public TextHeight TextHeight
        {
            get => _textHeight;
            set
            {
                _textHeight = value;
                RequestSave();
                TextHeightUpdated?.Invoke();
            }
        }

        public bool? UseAnnotativeScaling
        {
            get => _useAnnotativeScaling;
            set
            {
                _useAnnotativeScaling = value;
                RequestSave();
                // UseAnnotativeScaling decides whether GetThePlotScale returns Scale, so changing
                // it raises ScaleUpdated too.
                ScaleUpdated?.Invoke();
            }
        }

        public string LastSelectedPanel
        {
            get => _lastSelectedPanel;
            set
            {
                _lastSelectedPanel = value;
                RequestSave();
            }
        }

        /// <summary>
        /// This property and the next two are auto-properties: assigning them does not call
        /// RequestSave, so their new values are written only when something else triggers a save.
        /// </summary>
        public string LastSelectedSettingsTab { get; set; }

        public bool? BindExternalReferences { get; set; }

        public bool? InsertToLocalUcs { get; set; }

        public TooltipMode? TooltipMode
        {
            get => _tooltipMode;
            set
            {
                _tooltipMode = value;
                RequestSave();
            }
        }

        /// <summary>
        /// JsonIgnore keeps these option lists out of the settings file. A new list of new Language
        /// instances is built on every read.
        /// </summary>
        [JsonIgnore] public IEnumerable<Language> LanguageOptions => new List<Language>
        {
            Language.EnglishUS(),
            Language.NederlandsNL()
        };

        /// <summary>
        /// Lists every defined PlotScale value.
        /// </summary>
        [JsonIgnore] public IEnumerable<PlotScale> ScaleOptions => System.Enum.GetValues(typeof(PlotScale)).Cast<PlotScale>();

        [JsonIgnore] public IEnumerable<TextHeight> TextHeightOptions => System.Enum.GetValues(typeof(TextHeight)).Cast<TextHeight>();

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns the default GeneralSettings
        /// </summary>
        public static GeneralSettings CreateDefault()
        {
            // The initializer runs the Scale and TextHeight setters, so RequestSave is called and
            // both update events are raised, though a brand-new instance has no handlers attached
            // to them yet.
            var settings = new GeneralSettings
            {
                SuppressUpdateNotifications = false,
                Scale = PlotScale.S200,
                TextHeight = Enumerations.TextHeight.T18
            };

            settings.Initialize();

            return settings;
        }

        #endregion

        #region SettingsBase Implementation

        public override void Initialize()
        {
            if (!_hasInitialized)
            {
                // Only null or empty values are replaced, so a stored panel or tab name survives
                // loading.
                if (string.IsNullOrEmpty(LastSelectedPanel)) LastSelectedPanel = "Panel_Nlcs";
                if (string.IsNullOrEmpty(LastSelectedSettingsTab)) LastSelectedSettingsTab = "GeneralSettings";
                if ((object)Language == null) InitializeLanguage();

                BindExternalReferences = BindExternalReferences ?? true;
                InsertToLocalUcs = InsertToLocalUcs ?? true;

                // The enum is fully qualified because, inside this class, the name TooltipMode
                // refers to the property.
                TooltipMode = TooltipMode ?? AutoCADInterface.Enumerations.TooltipMode.Default;

                UseAnnotativeScaling = UseAnnotativeScaling ?? false;

                base.Initialize();
            }
        }

        /// <summary>
        /// Restores only SuppressUpdateNotifications, Language, BindExternalReferences and
        /// InsertToLocalUcs, and only when _copy is a GeneralSettings. base.RevertChanges then runs
        /// in every case.
        /// </summary>
        public override void RevertChanges()
        {
            if (_copy is GeneralSettings cSettings)
            {
                this.SuppressUpdateNotifications = cSettings.SuppressUpdateNotifications;

                // Language is reassigned only when the culture names differ, so a revert without a
                // language change neither resets the thread culture nor raises LanguageChanged.
                if (this.Language.CultureInfoName != cSettings.Language.CultureInfoName) this.Language = cSettings.Language;

                this.BindExternalReferences = cSettings.BindExternalReferences;
                this.InsertToLocalUcs = cSettings.InsertToLocalUcs;
            }

            base.RevertChanges();
        }

        #endregion

        private void InitializeLanguage()
        {
            var uiLanguage = CultureInfo.InstalledUICulture.Name;
            // en-GB is rewritten to en-US before matching, so a British system gets the option
            // that carries en-US. Any name that no option carries falls back to NederlandsNL.
            if (uiLanguage == "en-GB") uiLanguage = "en-US";
            var language = LanguageOptions.Where(l => l.CultureInfoName == uiLanguage).FirstOrDefault();

            if ((object)language != null)
                Language = language;
            else
                Language = Language.NederlandsNL();
        }

        public PlotScale GetThePlotScale(IDocument document, ITransaction transaction)
        {
            // The test is against false, so a null UseAnnotativeScaling takes the annotative path
            // just as true does.
            if (UseAnnotativeScaling == false) return Scale;

            // Get the current scale and check it versus the dropdown
            var currentScaleFactor = document.GetCurrentAnnotaiveScaleFactor(transaction);

            var scales = System.Enum.GetValues(typeof(PlotScale)).Cast<PlotScale>();
            // Both sides are truncated to int, so a factor of 200.9 compares as 200 and matches a
            // PlotScale whose value is 200, if one exists.
            if (scales.Any(s => (int)s == (int)currentScaleFactor)) return scales.First(s => (int)s == (int)currentScaleFactor);

            // When there is no exact match, the scale closest to the untruncated factor wins. With
            // values 100 and 200 and a factor of 180, the distances are 80 and 20, so 200 is
            // chosen. OrderBy is stable, so a tie goes to whichever scale GetValues lists first.
            return scales.OrderBy(s => Math.Abs((int)s - currentScaleFactor)).FirstOrDefault();
        }
    }
}
