/*
 * Text wrapper; UpdateStyle applies a text style by handle together with a text height and an
 * annotative flag.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;

namespace MELDERIA.IxleRex.AutoCADInterface.Entities
{
    public interface IText : IEntity
    {
        string TextStyle { get; }

        void UpdateStyle(IDatabase database, ITransaction transaction, long styleHandle, double textHeightValue, bool annotative);
    }
}
