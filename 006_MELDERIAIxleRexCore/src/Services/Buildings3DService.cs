/*
 * Requests 3D building data from a geodata service and turns returned buildings into drawing
 * blocks. Send3DBuildingsRequest posts a bag3d job for a boundary and reports only whether a job
 * id came back. CreateBuildings opens one transaction on the active document and draws each
 * surface of each building part on a roof or wall layer. It then joins each building's surfaces
 * into one block based at their minimum corner, and commits unless the progress helper was
 * cancelled. Layer names live in the shared settings object, and a building colour change
 * re-applies roof and wall colours to their layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Data.DataModels.Bag3D;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.BAG3D;
namespace MELDERIA.IxleRex.Core.Services
{
    public class Buildings3DService : IBuildings3DService
    {
        private readonly IGeoDataClient _geoDataClient;
        private readonly INlcsService _nlcsService;
        private readonly IDocumentManager _documentManager;
        private readonly IEntityFactory _entityFactory;
        /// <summary>
        /// Shared settings: the layer-name properties below read and write through this object, so
        /// names chosen here persist in it.
        /// </summary>
        private readonly Buildings3DSettings _settings;

        public Buildings3DService(
            IGeoDataClient geoDataClient,
            INlcsService nlcsService,
            IDocumentManager documentManager,
            IEntityFactory entityFactory,
            Buildings3DSettings settings)
        {
            _geoDataClient = geoDataClient;
            _nlcsService = nlcsService;
            _documentManager = documentManager;
            _entityFactory = entityFactory;
            _settings = settings;

            // Subscribe to settings changes
            _settings.BuildingColorsChanged += () =>
            {
                // Each colour-change event opens its own transaction on the active document to
                // recolour the roof and wall layers.
                RefreshLayers();
            };
        }

        /// <summary>
        /// These properties write through to the settings, so a layer name taken from building data
        /// is kept for later calls and for RefreshLayers.
        /// </summary>
        private string BuildingLayerName { get => _settings.BuildingLayerName; set => _settings.BuildingLayerName = value; }
        private string RoofLayerName { get => _settings.RoofLayerName; set => _settings.RoofLayerName = value; }
        private string WallLayerName { get => _settings.WallLayerName; set => _settings.WallLayerName = value; }

        public async Task<bool> Send3DBuildingsRequest(
            IEnumerable<ICoordinate> boundaryCoordinates,
            string boundaryHandle,
            long boundaryHandleValue)
        {
            // Setup
            var bag3DRequest = new Bag3DRequest(boundaryCoordinates);

            // Make the job request and wait for response
            string jobId = await _geoDataClient.PostJobRequest(bag3DRequest, "bag3d", boundaryHandle, boundaryHandleValue);

            // The method does not wait for or read the job's results; true means only that a
            // non-empty job id was returned.
            if (string.IsNullOrEmpty(jobId))
                return false;

            return true;
        }

        public void CreateBuildings(IEnumerable<Building3D> buildings, IProgressHelper progressHelper)
        {
            using (ITransaction transaction = _documentManager.ActiveDocument.StartTransaction())
            {
                CreateBuildings(transaction, buildings, progressHelper);

                // On cancel Commit is skipped, so the transaction is only disposed.
                if (!progressHelper.IsCancelled)
                {
                    progressHelper.RunAction(transaction.Commit, "Commit");
                }
            }
        }

        private void CreateBuildings(ITransaction transaction, IEnumerable<Building3D> buildings, IProgressHelper progressHelper)
        {
            // Any exception stops the remaining buildings and is passed on, so the caller does not
            // commit the buildings made before it.
            try
            {

            IDocument document = _documentManager.ActiveDocument;

            // The lambda runs once per building and produces one block per building.
            progressHelper.ForEach(buildings, (Building3D building) =>
            {
                // Starts at the origin and is replaced by the first surface's minimum, so the
                // block base is the building's own minimum; it stays at the origin only when no
                // surface produced an entity.
                ICoordinate minCoordinate = new Coordinate(0,0,0);
                List<IEntity> entities = new List<IEntity>();

                // Loop over all building parts
                foreach (IBuilding3D buildingPart in building.Children)
                {

                    // Loop over the boundary surface groups of the building part
                    foreach (IBoundarySurfaceGroup boundarySurfaceGroup in buildingPart.BoundarySurfaceGroups)
                    {

                        // Loop over the separate surfaces of the groups
                        foreach (IBoundarySurface surface in boundarySurfaceGroup.Surfaces)
                        {
                            // A surface without a layer name is drawn on whatever layer is still
                            // current, which is the one set by the previous surface or building.
                            if (!string.IsNullOrEmpty(surface.LayerName))
                            {
                                // Only a semantics entry "type" equal to RoofSurface (exact,
                                // case-sensitive) selects the roof layer; any other type, or no
                                // type entry, goes to the wall layer.
                                if (surface.Semantics.TryGetValue("type", out object semanticssurfacetype) && semanticssurfacetype.ToString().Equals("RoofSurface"))
                                {
                                    // The surface's layer name is used only while the settings
                                    // hold none, and is then written back, so later roof surfaces
                                    // reuse the first name even if theirs differ.
                                    RoofLayerName = RoofLayerName ?? surface.LayerName;
                                    _documentManager.ActiveDocument.Database.SetCurrentLayer(transaction, RoofLayerName, _settings.RoofColor);
                                }
                                else
                                {
                                    WallLayerName = WallLayerName ?? surface.LayerName;
                                    _documentManager.ActiveDocument.Database.SetCurrentLayer(transaction, WallLayerName, _settings.WallColor);
                                }
                            }

                            IEntity entity = _entityFactory.CreateBuildingSurface(transaction, document, surface.BoundaryPoints);
                            if (entity != null)
                            {
                                // The minimum is taken per axis over surfaces whose entity was
                                // created. Example: a first surface with points (5,2,0) and
                                // (7,3,4) gives (5,2,0); a next surface whose minimum is (4,6,1)
                                // gives (4,2,0). Min throws on an empty point list, so such a
                                // surface needs at least one point.
                                minCoordinate = entities.Count == 0
                                    ? new Coordinate(surface.BoundaryPoints.Min(p => p.X), surface.BoundaryPoints.Min(p => p.Y), surface.BoundaryPoints.Min(p => p.Z))
                                    : new Coordinate(Math.Min(minCoordinate.X, surface.BoundaryPoints.Min(p => p.X)), Math.Min(minCoordinate.Y, surface.BoundaryPoints.Min(p => p.Y)), Math.Min(minCoordinate.Z, surface.BoundaryPoints.Min(p => p.Z)));
                                entities.Add(entity);
                            }
                        }
                    }
                }

                // As with roof and wall, the building's own layer name is used only when the
                // settings have no building layer name yet.
                BuildingLayerName = BuildingLayerName ?? building.LayerName;

                // The building layer is made current after all surfaces, so the surfaces keep
                // their roof or wall layers and only the block lands here.
                _documentManager.ActiveDocument.Database.SetCurrentLayer(transaction, BuildingLayerName, new EntityColor(256, 0, 0, 0, false));

                // The block's base point is minCoordinate, and the building's metadata is handed
                // to the block.
                _entityFactory.JoinIntoBlock(transaction, _documentManager.ActiveDocument.Database, entities, null, minCoordinate, building.MetaData);

            }, "CreateBuildings");

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Refreshes all building layers with their current colors
        /// </summary>
        private void RefreshLayers()
        {
            // Refresh layers with current colors
            if (_documentManager.ActiveDocument?.Database != null)
            {
                // Only roof and wall layers are refreshed; the building layer keeps its colour,
                // and empty names are skipped.
                using (ITransaction transaction = _documentManager.ActiveDocument.StartTransaction())
                {
                    // Create/update layers with current colors
                    if (!string.IsNullOrEmpty(RoofLayerName))
                    {
                        _documentManager.ActiveDocument.Database.CreateUpdateLayer(transaction, RoofLayerName, _settings.RoofColor);
                    }

                    if (!string.IsNullOrEmpty(WallLayerName))
                    {
                        _documentManager.ActiveDocument.Database.CreateUpdateLayer(transaction, WallLayerName, _settings.WallColor);
                    }

                    transaction.Commit();
                }
            }
        }
    }
}
