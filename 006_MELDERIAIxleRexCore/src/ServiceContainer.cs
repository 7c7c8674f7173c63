/*
 * Holds one object per registered type in a dictionary keyed by that type. The Register overloads
 * fill it from a synchronous or an awaited factory, and GetService casts the stored object back,
 * throwing ArgumentException for a type that was never registered.
 */
using MELDERIA.IxleRex.AutoCADInterface;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core
{

    public class ServiceContainer : IServiceContainer
    {
        private Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public T GetService<T>()
        {
            if (_services.ContainsKey(typeof(T)))
            {
                return (T)_services[typeof(T)];
            }
            else
            {
                string errorMessage = $"Type {typeof(T)} has not been registered to the service container";
                throw new ArgumentException(errorMessage);
            }
        }

        public void Register<TIn, TOut>(Func<TOut> getService) where TOut : TIn
        {
            // The factory runs only when TIn has no entry yet, so registering the same type again
            // keeps the first instance and never invokes the new factory.
            if (!_services.ContainsKey(typeof(TIn)))
            {
                _services.Add(typeof(TIn), getService.Invoke());
            }
        }

        public async Task Register<TIn, TOut>(Func<Task<TOut>> getService) where TOut : TIn
        {
            if (!_services.ContainsKey(typeof(TIn)))
            {
                _services.Add(typeof(TIn), await getService.Invoke());
            }
        }
    }
}
