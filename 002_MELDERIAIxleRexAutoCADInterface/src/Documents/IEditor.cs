/*
 * Interactive editor operations on a drawing: prompting the user for points, entities and
 * selections, changing the implied selection and the view, and translating points to world
 * coordinates. Prompts return IPromptResult, so callers read PromptStatus before Result. Methods
 * that touch entities take an open ITransaction.
 */
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    public interface IEditor
    {
        double[,] UserCoordinateSystem { get; }

        bool Drag(object jigObject);

        IPromptResult<long> GetEntity(string promptMessage);
        void SetCurrentView(ICoordinate minPoint, ICoordinate maxPoint);
        IUcs GetCurrentUcs();
        ICoordinate TranslatePointToWcs(ICoordinate point);
        /// <summary>
        /// insertToLocalUcs is a nullable bool that defaults to false, so implementations see three
        /// possible states: true, false and null.
        /// </summary>
        double GetUcsRotation(bool? insertToLocalUcs = false);

        void SetImpliedSelection(ITransaction transaction, IEntity entity);

        IPromptResult<ICoordinate> PickPoint(string promptMessage);

        void WriteMessage(string promptMessage);

        IPromptResult<IEnumerable<IEntity>> GetSelection(ITransaction transaction, string promptMessage);
        IPromptResult<IEnumerable<IPolyline>> SelectAllLinesByXData(ITransaction transaction, string regAppName);
        void SetImpliedSelection(ITransaction transaction, IEnumerable<IEntity> entities);
        void SelectEntityAndZoom(ITransaction transaction, IEntity entity, bool addToCurrentSelection);

        void UnselectEntityAndZoom(ITransaction transaction, long entityHandle);

        void ToggleTooltipMode(TooltipMode mode);

        /// <summary>
        /// Takes the database units along with the point, and returns a nullable handle so that a
        /// miss can be reported.
        /// </summary>
        long? GetNestedObjectHandle(ITransaction transaction, ICoordinate coordinate, Desktop.Common.Enumerations.Units databaseUnits);
        IEnumerable<IEntity> SelectImplied(ITransaction transaction, DBObjectOpenMode openMode = DBObjectOpenMode.ForRead);
    }
}
