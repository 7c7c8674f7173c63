/*
 * Exposes an AutoCAD layout through IDocumentLayout, reading the layout's own handle, its block
 * table record's handle and its name from the wrapped layout on each access.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents
{
    public class DocumentLayoutWrapper : IDocumentLayout
    {
        private readonly Layout _layout;

        public DocumentLayoutWrapper(Layout layout) => _layout = layout;

        public long Handle => _layout.ObjectId.Handle.Value;

        public long BlockTableRecordHandle => _layout.BlockTableRecordId.Handle.Value;

        public string Name => _layout.LayoutName;
    }
}
