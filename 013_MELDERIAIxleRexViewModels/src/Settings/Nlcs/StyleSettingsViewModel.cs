/*
 * Base view model for an NLCS style settings dialog. The constructor opens an edit session on the
 * shared NlcsSettings and fills the arrow and font lists. The dialog ends either by reverting the
 * edits on Close or by requesting a save on SaveAndClose. Subclasses set the title, which option
 * groups appear, and how font name and italic map onto the settings.
 */
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using System.Collections.Generic;
using System.Linq;
using System;
using MELDERIA.IxleRex.Core.Interfaces;
using System.Drawing.Text;

namespace MELDERIA.IxleRex.ViewModels.Settings.Nlcs
{
    public abstract class StyleSettingsViewModel : ViewModelBase, IStyleSettingsViewModel
    {
        #region Properties

        public NlcsSettings NlcsSettings { get; }

        public abstract string Title { get; }

        public abstract bool IncludeDimensionArrowOptions { get; }

        public abstract bool IncludeLeaderLineOption { get; }

        public abstract bool IncludeDecimalOptions { get; }

        public abstract bool IncludeMultileaderArrowOptions { get; }

        public virtual bool IncludeFontOptions => true;

        public abstract string FontName { get; set; }

        public IEnumerable<string> FontNames { get; set; }

        /// <summary>
        /// Stays null unless IncludeDimensionArrowOptions is true when the constructor runs;
        /// MultileaderArrowOptions follows the same rule with its own flag.
        /// </summary>
        public IEnumerable<NlcsDimensionArrow> DimensionArrowOptions { get; set; }

        public IEnumerable<NlcsMultileaderArrow> MultileaderArrowOptions { get; set; }

        /// <summary>
        /// Builds a new array on each read, offering zero to three decimal places.
        /// </summary>
        public int[] DecimalOptions => new int[] { 0, 1, 2, 3 };

        public abstract bool ItalicOption { get; set; }
        #endregion

        public StyleSettingsViewModel(NlcsSettings nlcsSettings)
        {
            NlcsSettings = nlcsSettings;
            NlcsSettings.OpenEdit<NlcsSettings>();

            if (IncludeDimensionArrowOptions)
                DimensionArrowOptions = Enum.GetValues(typeof(NlcsDimensionArrow)).Cast<NlcsDimensionArrow>();

            if (IncludeMultileaderArrowOptions)
                MultileaderArrowOptions = Enum.GetValues(typeof(NlcsMultileaderArrow)).Cast<NlcsMultileaderArrow>();

            // TrueType names are listed only for families installed on this machine, and the SHX
            // entry is always added last; with only NLCS-RVV installed the list is NLCS-RVV.ttf,
            // NLCS-ISO.shx.
            var names = new List<string> { };

            using (var fonts = new InstalledFontCollection())
            {
                var foundNlcs = fonts.Families.Where(f => f.Name == "NLCS-ISO").FirstOrDefault();
                if (foundNlcs != null)
                {
                    names.Add("NLCS-ISO.ttf");
                }
                var foundRvv = fonts.Families.Where(f => f.Name == "NLCS-RVV").FirstOrDefault();
                if (foundRvv != null)
                {
                    names.Add("NLCS-RVV.ttf");
                }
            }
            names.Add("NLCS-ISO.shx");
            FontNames = names;
            
        }

        public override void Close()
        {
            // Discards the edits begun by OpenEdit in the constructor before the base close runs.
            NlcsSettings.RevertChanges();
            base.Close();
        }

        public override void SaveAndClose()
        {
            NlcsSettings.RequestSave();
            base.SaveAndClose();
        }
    }
}
