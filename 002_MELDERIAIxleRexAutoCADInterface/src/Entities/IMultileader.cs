/*
 * Multileader wrapper built like IDimension: a style name plus UpdateStyle with a style name and
 * an annotative flag.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;

namespace MELDERIA.IxleRex.AutoCADInterface.Entities
{
    public interface IMultileader : IEntity
    {
        string MultileaderStyle { get; }

        void UpdateStyle(ITransaction transaction, string multileaderStyle, bool annotative);
    }
}
