using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models.CustomLibrary;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Core.Utils;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.Users.Interfaces;

namespace MELDERIA.IxleRex.Core.Services
{
    /// <inheritdoc cref="IServiceFactory"/>
    public class ServiceFactory : IServiceFactory
    {
        /// <summary>
        /// Every service below is created on first request and then cached for the life of this
        /// factory, so each field holds at most one instance per factory.
        /// </summary>
        private readonly IDocumentManager _documentManager;
        private readonly IClientFactory _clientFactory;
        private readonly IEntityFactory _entityFactory;
        private readonly IUserServiceFactory _userServiceFactory;
        private readonly ISelectionHandler _selectionHandler;
        private readonly IRepairHandler _repairHandler;
        private readonly IDocumentFactory _documentFactory;
        private readonly IColorUtils _colorUtils;
        private readonly ILanguageResourceManager _languageResourceManager;
        private readonly ISupportFolderHelper _supportFolderHelper;
        private readonly ILayerUtils _layerUtils;
        private readonly GeneralSettings _generalSettings;
        private readonly PdokSettings _pdokSettings;
        /// <summary>
        /// The lazily created fields are not guarded by a lock, so two threads asking at the same
        /// moment can each build an instance and the last write wins.
        /// </summary>
        private IDrawHandler _drawHandler;
        private IAerialPhotoService _aerialPhotoService;
        private INotificationService _signalRService;
        private IPdokService _pdokService;
        private INlcsService _nlcsService;
        private ICustomLibraryService _customLibraryService;
        private IBuildings3DService _buildings3DService;
        private INapService _napService;
        private IMappingService _mappingService;
        private IAnalysisService _analysisService;
        private ICheckerService _checkerService;
        private IKlicService _klicService;
        private ITaludService _taludService;
        private IUserService _userService;
        private IVersionService _versionService;
        private IGeneralInformationService _generalInformationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceFactory"/> class.
        /// </summary>
        /// <param name="documentManager">The document manager.</param>
        /// <param name="clientFactory">The client factory.</param>
        /// <param name="entityFactory">The entity factory.</param>
        /// <param name="userServiceFactory">The user service factory.</param>
        /// <param name="selectionHandler">The selection handler.</param>
        /// <param name="repairHandler">The layer repair handler.</param>
        /// <param name="documentFactory">The document factory.</param>
        /// <param name="colorUtils">The color utils</param>
        /// <param name="languageResourceManager">The language resource Manager.</param>
        /// <param name="supportFolderHelper">The support folder helper.</param>
        /// <param name="layerUtils">The layer Utils.</param>
        /// <param name="serviceContainer">The service container.</param>
        /// <param name="generalSettings">The general settings.</param>
        /// <param name="pdokSettings">The pdok settings.</param>
        public ServiceFactory(IDocumentManager documentManager, IClientFactory clientFactory, IEntityFactory entityFactory, IUserServiceFactory userServiceFactory,
            ISelectionHandler selectionHandler, IRepairHandler repairHandler, IDocumentFactory documentFactory, IColorUtils colorUtils, ILanguageResourceManager languageResourceManager,
            ISupportFolderHelper supportFolderHelper, ILayerUtils layerUtils, IServiceContainer serviceContainer,
            GeneralSettings generalSettings, PdokSettings pdokSettings)
        {
            _documentManager = documentManager;
            _clientFactory = clientFactory;
            _entityFactory = entityFactory;
            _userServiceFactory = userServiceFactory;
            _selectionHandler = selectionHandler;
            _repairHandler = repairHandler;
            _documentFactory = documentFactory;
            _colorUtils = colorUtils;
            _languageResourceManager = languageResourceManager;
            _supportFolderHelper = supportFolderHelper;
            _layerUtils = layerUtils;
            _generalSettings = generalSettings;
            _pdokSettings = pdokSettings;
            // The container is handed a method group rather than an instance, so resolving
            // INlcsService goes through GetCreateNlcsService and shares the same cached instance
            // as every service built here.
            serviceContainer.Register<INlcsService, INlcsService>(GetCreateNlcsService);
        }

        /// <summary>
        /// Creates a new instance of <see cref="IAerialPhotoService"/> if none is already created.
        /// </summary>
        /// <param name="errorHandler">The error handler.</param>
        /// <param name="settings">The Pdok settings.</param>
        /// <returns>The created aerial photo service.</returns>
        public IAerialPhotoService GetCreateAerialPhotoService(IMessageHandler errorHandler, PdokSettings settings)
        {
            if (_aerialPhotoService == null)
            {
                // The client is created with the language from the constructor's general settings,
                // not with anything passed to this call.
                _aerialPhotoService = new AerialPhotoService(_documentManager, errorHandler, _clientFactory.GetCreateGeoDataClient(_generalSettings.Language), settings);
            }

            return _aerialPhotoService;
        }

        /// <summary>
        /// Creates a new instance of <see cref="INotificationService"/> if none is already created.
        /// </summary>
        /// <returns>The created notification service.</returns>
        public INotificationService GetCreateSignalRService()
        {
            if (_signalRService == null)
            {
                _signalRService = new NotificationService(_clientFactory.GetCreateGeoDataClient(_generalSettings.Language), _clientFactory.GetCreateSignalRClient());
            }

            return _signalRService;
        }

        /// <summary>
        /// Creates a new instance of <see cref="IPdokService"/> if none is already created.
        /// </summary>
        /// <param name="settings">The Pdok settings.</param>
        /// <returns>The created pdok service.</returns>
        public IPdokService GetCreatePdokService(PdokSettings settings)
        {
            if (_pdokService == null)
            {
                _pdokService = new PdokService(_clientFactory.GetCreateGeoDataClient(_generalSettings.Language), settings);
            }

            return _pdokService;
        }

        /// <summary>
        /// Gets or creates the KlicService if not already created.
        /// </summary>
        /// <param name="generalSettings">The general settings.</param>
        /// <param name="klicSettings">The KLIC settings.</param>
        /// <param name="pdokSettings">The pdok settings.</param>
        /// <returns>A <see cref="IKlicService"/></returns>
        public IKlicService GetCreateKlicService(GeneralSettings generalSettings, KlicSettings klicSettings, PdokSettings pdokSettings)
        {
            if (_klicService == null)
            {
                // Building this service also creates and caches the NLCS service, the mapping
                // service (and through it the PDOK service) and the draw handler, so their
                // first-call settings come from here if nothing asked for them earlier.
                _klicService = new KlicService(_documentManager, this.GetCreateNlcsService(), GetCreateMappingService(pdokSettings), _clientFactory.GetCreateGeoDataClient(_generalSettings.Language),
                    GetCreateDrawHandler(generalSettings), _selectionHandler, klicSettings);
            }

            return _klicService;
        }

        /// <summary>
        /// Gets or creates the <see cref="IDrawHandler"/> if not already created.
        /// </summary>
        /// <param name="generalSettings">The general settings.</param>
        /// <returns>A <see cref="IDrawHandler"/></returns>
        public IDrawHandler GetCreateDrawHandler(GeneralSettings generalSettings)
        {
            if (_drawHandler == null)
            {
                // The general settings come from the argument, while the PDOK settings always come
                // from the constructor, so the two may differ from each other on the first call.
                _drawHandler = new DrawHandler(_documentManager, _entityFactory, this.GetCreateNlcsService(), generalSettings, _pdokSettings);
            }

            return _drawHandler;
        }

        /// <summary>
        /// Gets or creates a new instance of the <see cref="INlcsService"/>.
        /// </summary>
        /// <returns>A <see cref="INlcsService"/></returns>
        public INlcsService GetCreateNlcsService()
        {
            if (_nlcsService == null)
            {
                // The NLCS client is requested once, on first creation, and is then reused by
                // every service that calls this method.
                _nlcsService = new NlcsService(_clientFactory.GetCreateNlcsClient(_generalSettings.Language));
            }

            return _nlcsService;
        }

        /// <summary>
        /// Gets or creates a new instance of the <see cref="ICustomLibraryService"/>.
        /// </summary>
        /// <param name="errorHandler">The error handler.</param>
        /// <param name="imageUtils">The image utils class.</param>
        /// <param name="librarySettings">The Library Settings.</param>
        /// <returns>A <see cref="ICustomLibraryService"/></returns>
        public ICustomLibraryService GetCreateCustomLibraryService(IMessageHandler errorHandler, IImageUtils imageUtils, LibrarySettings librarySettings)
        {
            if (_customLibraryService == null)
            {
                // The library is built per factory and passed to the service, so both share the
                // same error handler and settings from the first call.
                var library = new CustomLibrary(errorHandler, _supportFolderHelper, librarySettings);
                _customLibraryService = new CustomLibraryService(_documentManager, library, imageUtils, errorHandler, librarySettings);
            }

            return _customLibraryService;
        }

        /// <summary>
        /// Gets or creates the instance of the <see cref="IAnalysisService"/>
        /// </summary>
        /// <param name="messageHandler">The message handler.</param>
        /// <returns>A <see cref="IAnalysisService"/></returns>
        public IAnalysisService GetCreateAnalysisService(IMessageHandler messageHandler)
        {
            if (_analysisService == null)
            {
                _analysisService = new AnalysisService(_documentManager, _entityFactory, GetCreateNlcsService(), _languageResourceManager, _documentFactory, _layerUtils, messageHandler);
            }

            return _analysisService;
        }

        /// <summary>
        /// Gets or creates a new instance of the <see cref="ICheckerService"/>.
        /// </summary>
        /// <param name="errorHandler">The error handler.</param>
        /// <returns>A <see cref="ICheckerService"/></returns>
        public ICheckerService GetCreateCheckerService(IMessageHandler errorHandler)
        {
            if (_checkerService == null)
            {
                // Unlike most services here, this one gets a raw NLCS client instead of the shared
                // NLCS service.
                _checkerService = new CheckerService(_documentManager, _clientFactory.GetCreateNlcsClient(_generalSettings.Language), _repairHandler, _documentFactory, _colorUtils,
                    _languageResourceManager, errorHandler);
            }

            return _checkerService;
        }

        /// <summary>
        /// Gets or creates a new instance of the <see cref="IBuildings3DService"/>.
        /// </summary>
        /// <param name="settings">The Buildings3d Settings.</param>
        /// <returns>A <see cref="IBuildings3DService"/></returns>
        public IBuildings3DService GetCreateBuilding3DService(Buildings3DSettings settings)
        {
            if (_buildings3DService == null)
            {
                _buildings3DService = new Buildings3DService(_clientFactory.GetCreateGeoDataClient(_generalSettings.Language), GetCreateNlcsService(), _documentManager, _entityFactory, settings);
            }

            return _buildings3DService;
        }

        /// <summary>
        /// Gets or creates the instance of a <see cref="INapService"/>.
        /// </summary>
        /// <returns>The created service.</returns>
        public INapService GetCreateNapService()
        {
            if (_napService == null)
            {
                _napService = new NapService(_clientFactory.GetCreateGeoDataClient(_generalSettings.Language));
            }

            return _napService;
        }

        /// <summary>
        /// Gets or creates the instance of a <see cref="IMappingService"/>.
        /// </summary>
        /// <param name="settings">The pdok settings.</param>
        /// <returns>The created Mapping service.</returns>
        public IMappingService GetCreateMappingService(PdokSettings settings)
        {
            if (_mappingService == null)
            {
                // The PDOK service is shared with GetCreatePdokService, so whichever of the two
                // runs first fixes the PDOK settings for both.
                _mappingService = new MappingService(GetCreatePdokService(settings), _clientFactory.GetCreateNlcsClient(_generalSettings.Language));
            }

            return _mappingService;
        }

        /// <summary>
        /// Gets or creates the instance of a <see cref="ITaludService"/>
        /// </summary>
        /// <param name="errorHandler">The error handler.</param>
        /// <param name="nlcsSettings">The Nlcs settings.</param>
        /// <param name="taludSettings">The Talud settings.</param>
        /// <returns>The created <see cref="ITaludService"/>.</returns>
        public ITaludService GetCreateTaludService(IMessageHandler errorHandler, NlcsSettings nlcsSettings, TaludSettings taludSettings)
        {
            if (_taludService == null)
            {
                _taludService = new TaludService(_documentManager, _entityFactory, errorHandler, _languageResourceManager, GetCreateNlcsService(), _selectionHandler, nlcsSettings, taludSettings);
            }

            return _taludService;
        }

        /// <summary>
        /// Gets or creates the instance of a <see cref="IUserService"/>
        /// </summary>
        /// <returns>The created <see cref="IUserService"/>.</returns>
        public IUserService GetCreateUserService()
        {
            if (_userService == null)
            {
                // The user service factory is called with true only once; later calls return the
                // cached result.
                _userService = _userServiceFactory.CreateUserService(true);
            }

            return _userService;
        }

        /// <summary>
        /// Gets or creates the instance of a <see cref="IVersionService"/>
        /// </summary>
        /// <returns>The created <see cref="IVersionService"/>.</returns>
        public IVersionService GetCreateVersionService()
        {
            if (_versionService == null)
            {
                _versionService = new VersionService(_clientFactory.GetCreateGeoDataClient(_generalSettings.Language));
            }

            return _versionService;
        }

        /// <summary>
        /// Gets or creates the instance of a <see cref="IGeneralInformationService"/>
        /// </summary>
        /// <returns>The created <see cref="IGeneralInformationService"/>.</returns>
        public IGeneralInformationService GetCreateGeneralInformationService()
        {
            if (_generalInformationService == null)
            {
                _generalInformationService = new GeneralInformationService(_clientFactory.GetCreateNlcsClient(_generalSettings.Language));
            }

            return _generalInformationService;
        }
    }
}
