/*
 * Chains steps that may fail. Each step runs only after the previous one succeeded, and the first
 * failure's message key is carried on to the end.
 */
using MELDERIA.Desktop.Common.Interfaces;

namespace MELDERIA.Desktop.Common.Models;

/// <summary>
/// A failure carries a message key; the ContinueWith overloads run the next step only after a
/// success and pass a failure on unchanged.
/// </summary>
public class OperationResult<T> : IOperationResult<T>
{
    /// <summary>
    /// The constructor is private, so results are made only through the two factories.
    /// </summary>
    private OperationResult(bool isSuccess, string failureMessage, T result)
    {
        IsSuccess = isSuccess;
        FailureMessage = failureMessage;
        Result = result;
    }

    public bool IsSuccess { get; }
    public string FailureMessage { get; }
    public T Result { get; }

    /// <summary>
    /// A failure holds the default value of T as its result.
    /// </summary>
    public static OperationResult<T> FailureResult(string messageKey) => new(false, messageKey, default);

    public static OperationResult<T> SuccessResult(T result) => new(true, null, result);

    /// <summary>
    /// The cast goes through object, so both boxing and reference conversions work. An impossible
    /// conversion of a success throws InvalidCastException; a failure only keeps its key.
    /// </summary>
    public IOperationResult<S> Cast<S>() =>
        IsSuccess ? OperationResult<S>.SuccessResult((S)(object)Result) : OperationResult<S>.FailureResult(FailureMessage);

    /// <summary>
    /// On failure this same instance is returned and the function is not called.
    /// </summary>
    public IOperationResult<T> ContinueWith(Func<T, IOperationResult<T>> func) => IsSuccess ? func(Result) : this;

    public IOperationResult<T> ContinueWith(Func<IOperationResult<T>> func) => IsSuccess ? func() : this;

    public IOperationResult<S> ContinueWith<S>(Func<T, IOperationResult<S>> func) =>
        IsSuccess ? func(Result) : OperationResult<S>.FailureResult(FailureMessage);

    public IOperationResult<S> ContinueWith<S>(Func<IOperationResult<S>> func) =>
        IsSuccess ? func() : OperationResult<S>.FailureResult(FailureMessage);
}
