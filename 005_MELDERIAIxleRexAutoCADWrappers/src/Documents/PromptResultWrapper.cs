using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents;

/// <summary>
///     Encapsulates a result from a prompt.
/// </summary>
/// <typeparam name="T">The type of result.</typeparam>
public class PromptResultWrapper<T> : IPromptResult<T>
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="PromptResultWrapper{T}" /> class.
    /// </summary>
    /// <param name="promptStatus">The <see cref="PromptStatus" />.</param>
    /// <param name="result">The value for the result.</param>
    public PromptResultWrapper(PromptStatus promptStatus, T result)
    {
        // The result is not checked against the status; callers decide from the status whether the
        // result is valid.
        PromptStatus = promptStatus;
        Result = result;
    }

    /// <summary>
    ///     Gets value representing the status of the prompting process.
    /// </summary>
    public PromptStatus PromptStatus { get; }

    /// <summary>
    ///     Gets the result.
    /// </summary>
    public T Result { get; }
}
