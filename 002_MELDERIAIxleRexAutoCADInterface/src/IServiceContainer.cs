/*
 * Minimal service registry: register a factory for each interface type, either synchronous or
 * async, then resolve the service with GetService.
 */
using System;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.AutoCADInterface
{
    public interface IServiceContainer
    {
        T GetService<T>();
        void Register<TIn, TOut>(Func<TOut> getService) where TOut : TIn;
        Task Register<TIn, TOut>(Func<Task<TOut>> getService) where TOut : TIn;
    }
}
