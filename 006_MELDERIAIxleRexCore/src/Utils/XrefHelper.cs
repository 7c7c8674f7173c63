/*
 * Attaches an external drawing, places it as a block reference, optionally clips it to a polyline
 * found by handle, and commits only if attaching returned an id. Binding, if requested, runs in a
 * second transaction after the first has committed. It also deletes the source file once the
 * drawing has been bound.
 */
using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using System.IO;

namespace MELDERIA.IxleRex.Core.Utils
{
	public static class XrefHelper
	{
		public static void AttachAndInsert(IDocument document, IEntityFactory entityFactory, string filePath, long? clippingBoundary, bool bindXref)
		{
			long? objectId = null;
			using (ITransaction transaction = document.StartTransaction(true))
			{
				IPolyline clippingPolyline = null;
				if (clippingBoundary.HasValue)
				{
					clippingPolyline = transaction.GetObjectByHandle<IPolyline>(clippingBoundary.Value, DBObjectOpenMode.ForRead);
				}
				// The clipping polyline is opened before attaching, and the attached drawing's id
				// gates the rest.
				objectId = document.Database.AttachXref(filePath, "");
				if (objectId.HasValue)
				{
					using (IBlockReference xref = entityFactory.CreateBlock(document, transaction, objectId.Value))
					{
						if (clippingPolyline != null) xref.Clip(transaction, clippingPolyline);
					}
					transaction.Commit();
				}
			}

			if (bindXref && objectId.HasValue)
			{
				using (ITransaction transaction = document.StartTransaction(true))
				{
					document.Database.BindXref(objectId.Value);

					if (File.Exists(filePath))
					{
						File.Delete(filePath);
					}
					transaction.Commit();
				}
			}
		}
	}
}
