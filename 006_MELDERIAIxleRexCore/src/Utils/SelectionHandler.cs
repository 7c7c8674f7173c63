/*
 * Wraps editor prompts on the active document to get a point, a single entity of a required type,
 * a general selection, or all polylines tagged with an application's extended data. The point and
 * entity prompts repeat until they get an acceptable answer or the user cancels, returning null or
 * the type's default on cancel. The selection methods return an empty list when the prompt does
 * not succeed.
 */
using System.Collections.Generic;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Core.Utils
{
    public class SelectionHandler : ISelectionHandler
    {
        private readonly IDocumentManager _documentManager;

        public SelectionHandler(IDocumentManager documentManager)
        {
            _documentManager = documentManager;
        }

        public ICoordinate SelectPoint()
        {
            var editor = _documentManager.ActiveDocument.Editor;
            IPromptResult<ICoordinate> result;

            // Any status other than OK or Cancel prompts again, so only cancelling ends the loop
            // without a point.
            do
            {
                result = editor.PickPoint(Resource.GetTranslatedValueByKey("PromptMessages_SelectPoint"));

                if (result.PromptStatus == PromptStatus.OK)
                {
                    return result.Result;
                }
            } while (result.PromptStatus != PromptStatus.Cancel);

            return null;
        }

        /// <summary>
        /// The picked handle is opened in the requested mode inside its own transaction and
        /// accepted only if the entity is a T; otherwise the invalid message is written and the
        /// prompt repeats. A status that is neither OK nor Cancel also repeats it.
        /// </summary>
        public T SelectEntity<T>(string promptMessage, string promptMessageInvalid, DBObjectOpenMode objectOpenMode = DBObjectOpenMode.ForRead) where T : IEntity
        {
            IDocument document = _documentManager.ActiveDocument;
            IEditor editor = document.Editor;

            while (true)
            {
                IPromptResult<long> result = editor.GetEntity(promptMessage);

                if (result.PromptStatus == PromptStatus.OK)
                {
                    using (ITransaction tr = document.StartTransaction(true))
                    {
                        IEntity entity = tr.GetObjectByHandle<IEntity>(result.Result, objectOpenMode);

                        if (entity is T objectOnPreset)
                        {
                            // Writes a line break after the prompt before handing back the
                            // accepted entity.
                            editor.WriteMessage("\r\n");
                            return objectOnPreset;
                        }

                        editor.WriteMessage("\n" + promptMessageInvalid + "\n");
                    }
                }

                if (result.PromptStatus == PromptStatus.Cancel)
                {
                    break;
                }
            }

            return default;
        }

        public IEnumerable<IEntity> MakeSelection(string promptMessage)
        {
            var document = _documentManager.ActiveDocument;

            // The selection is read inside a new transaction; any status other than OK gives an
            // empty list.
            using (var transaction = document.StartTransaction(true))
            {
                var result = document.Editor.GetSelection(transaction, promptMessage);
                return result.PromptStatus == PromptStatus.OK
                    ? result.Result
                    : new List<IEntity>();
            }
        }

        /// <summary>
        /// Runs in the caller's transaction instead of starting one, and gives an empty list on any
        /// status other than OK.
        /// </summary>
        public IEnumerable<IPolyline> SelectAllPolylinesByXData(ITransaction transaction, string regAppName)
        {
            var result = _documentManager.ActiveDocument.Editor.SelectAllLinesByXData(transaction, regAppName);
            return result.PromptStatus == PromptStatus.OK
                ? result.Result
                : new List<IPolyline>();
        }
    }
}
