/*
 * Outcome of an operation, holding a success flag, a failure message and a value, with Cast and
 * ContinueWith overloads that change the value type or chain a further step.
 */
using System;

namespace MELDERIA.Desktop.Common.Interfaces;

public interface IOperationResult<T>
{
    bool IsSuccess { get; }
    string FailureMessage { get; }
    T Result { get; }
    IOperationResult<S> Cast<S>();
    IOperationResult<T> ContinueWith(Func<T, IOperationResult<T>> func);
    IOperationResult<T> ContinueWith(Func<IOperationResult<T>> func);
    IOperationResult<S> ContinueWith<S>(Func<T, IOperationResult<S>> func);
    IOperationResult<S> ContinueWith<S>(Func<IOperationResult<S>> func);
}
