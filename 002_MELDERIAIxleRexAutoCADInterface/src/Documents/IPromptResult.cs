/*
 * Prompt outcome pairing a PromptStatus with a typed Result value.
 */
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;

namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    public interface IPromptResult<T>
    {
        PromptStatus PromptStatus { get; }
        T Result { get; }
    }
}
