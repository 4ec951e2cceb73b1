// Stand-in for Funq's Container: Register (instance or factory) and Resolve, one instance per
// container (a factory runs once and its result is kept).
using System;
using System.Collections.Generic;

namespace Funq
{
    public class Container
    {
        private readonly Dictionary<Type, Func<Container, object>> _factories = new Dictionary<Type, Func<Container, object>>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public void Register<T>(T instance)
        {
            Register<T>(c => instance);
        }

        public void Register<T>(Func<Container, T> factory)
        {
            lock (_factories)
            {
                _factories[typeof(T)] = c => factory(c);
                _instances.Remove(typeof(T));
            }
        }

        public T Resolve<T>()
        {
            lock (_factories)
            {
                object instance;
                if (!_instances.TryGetValue(typeof(T), out instance))
                {
                    Func<Container, object> factory;
                    if (!_factories.TryGetValue(typeof(T), out factory))
                    {
                        throw new InvalidOperationException("Required dependency of type " + typeof(T).FullName + " could not be resolved.");
                    }
                    instance = factory(this);
                    _instances[typeof(T)] = instance;
                }
                return (T)instance;
            }
        }
    }
}
