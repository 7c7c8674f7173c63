/*
 * Hands out service interfaces through one GetCreate member per service, passing in the settings
 * objects, message handlers or image utilities each needs. Settings are supplied per call, and the
 * KLIC service alone takes three settings objects. Whether instances are cached or created anew is
 * left to the implementation.
 */
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Users.Interfaces;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IServiceFactory
    {
        IPdokService GetCreatePdokService(PdokSettings settings);

        INlcsService GetCreateNlcsService();

        /// <summary>
        /// The notification service is obtained through this SignalR-named member.
        /// </summary>
        INotificationService GetCreateSignalRService();

        IDrawHandler GetCreateDrawHandler(GeneralSettings generalSettings);

        IAerialPhotoService GetCreateAerialPhotoService(IMessageHandler errorHandler, PdokSettings settings);

        IBuildings3DService GetCreateBuilding3DService(Buildings3DSettings settings);

        INapService GetCreateNapService();

        IMappingService GetCreateMappingService(PdokSettings settings);

        IKlicService GetCreateKlicService(GeneralSettings generalSettings, KlicSettings klicSettings, PdokSettings pdokSettings);

        IAnalysisService GetCreateAnalysisService(IMessageHandler messageHandler);

        ICheckerService GetCreateCheckerService(IMessageHandler errorHandler);

        ICustomLibraryService GetCreateCustomLibraryService(IMessageHandler errorHandler, IImageUtils imageUtils, LibrarySettings librarySettings);

        ITaludService GetCreateTaludService(IMessageHandler errorHandler, NlcsSettings nlcsSettings, TaludSettings taludSettings);

        IUserService GetCreateUserService();

        IVersionService GetCreateVersionService();

        IGeneralInformationService GetCreateGeneralInformationService();
    }
}
