/*
 * Works out which actions a browser entry offers and freezes them in an immutable options object:
 * adding a sublayer, a symbol or a hatching, and duplicating. The browser type decides which flags
 * can become true. Every other flag stays false, and a browser type outside the three handled
 * leaves all flags false. The record overload asks INlcsService for the add permission. The custom
 * library overload asks the service only for layers and otherwise reads the object's own
 * EnableForSymbols and EnableForHatchings flags. Duplication depends only on the record type
 * matching the browser: Object for layers, Symbol for symbols and Hatching for hatchings.
 */
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Nlcs
{
    public class NlcsItemOptions : INlcsItemOptions
    {
        /// <summary>
        /// Private, so instances come only from GenerateOptions, and their values never change
        /// afterwards.
        /// </summary>
        private NlcsItemOptions(bool canAddLayer, bool canAddSymbol, bool canAddHatching, bool canDuplicate)
        {
            CanAddLayer = canAddLayer;
            CanAddSymbol = canAddSymbol;
            CanAddHatching = canAddHatching;
            CanDuplicate = canDuplicate;
        }

        #region Properties

        public bool CanAddLayer { get; }
        public bool CanAddSymbol { get; }
        public bool CanAddHatching { get; }
        public bool CanDuplicate { get; }
        #endregion properties

        public static async Task<INlcsItemOptions> GenerateOptions(INlcsService nlcsService, INlcsRecord record, NlcsObjectBrowserType browserType)
        {
            bool canAddLayer = false, canAddSymbol = false, canAddHatching = false, canDuplicate = false;
            if (browserType == NlcsObjectBrowserType.Layer)
            {
                // A record whose main group is exactly "***" gets no layer actions at all, and the
                // service is not called for it.
                if (record.MainGroup != "***")
                {
                    canAddLayer = await nlcsService.CanAddSublayer(record.MainGroup, record.Id);
                    canDuplicate = record.Type == MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType.Object;
                }
            }
            else if (browserType == NlcsObjectBrowserType.Symbol)
            {
                // Only Object records are asked about adding a symbol; for any other type
                // canAddSymbol stays false, while duplication below is still checked.
                if (record.Type == MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType.Object)
                    canAddSymbol = await nlcsService.CanAddSymbol(record.MainGroup?.Replace("***", "ZZ"), record.Id);
                canDuplicate = record.Type == MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType.Symbol;
            }
            else if (browserType == NlcsObjectBrowserType.Hatching)
            {
                if (record.Type == MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType.Object)
                    canAddHatching = await nlcsService.CanAddHatching(record.MainGroup?.Replace("***", "ZZ"), record.Id);
                canDuplicate = record.Type == MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType.Hatching;
            }

            return new NlcsItemOptions(canAddLayer, canAddSymbol, canAddHatching, canDuplicate);
        }
        public static async Task<INlcsItemOptions> GenerateOptions(INlcsService nlcsService, ICustomLibraryObject customLibraryObject, NlcsObjectBrowserType browserType)
        {
            bool canAddLayer = false, canAddSymbol = false, canAddHatching = false, canDuplicate = false;
            if (browserType == NlcsObjectBrowserType.Layer)
            {
                // Unlike the record overload, there is no main group filter here, and the service
                // receives the whole custom object.
                canAddLayer = await nlcsService.CanAddSublayer(customLibraryObject);
                canDuplicate = customLibraryObject.Type == MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType.Object;
            }
            else if (browserType == NlcsObjectBrowserType.Symbol)
            {
                canAddSymbol = customLibraryObject.EnableForSymbols;
                canDuplicate = customLibraryObject.Type == MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType.Symbol;
            }
            else if (browserType == NlcsObjectBrowserType.Hatching)
            {
                canAddHatching = customLibraryObject.EnableForHatchings;
                canDuplicate = customLibraryObject.Type == MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType.Hatching;
            }

            return new NlcsItemOptions(canAddLayer, canAddSymbol, canAddHatching, canDuplicate);
        }
    }
}
