using System;
using System.Collections.Generic;

namespace Controller.Registry
{
    /// <summary>
    /// Maps a service type to a single shared instance of it.
    /// </summary>
    public static class ServiceRegistry
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// Registers (or replaces) the shared instance for T.
        /// </summary>
        public static void Register<T>(T service)
        {
            lock (services)
            {
                services[typeof(T)] = service;
            }
        }

        /// <summary>
        /// Returns the instance registered for T; throws when none is registered.
        /// </summary>
        public static T Resolve<T>()
        {
            lock (services)
            {
                if (services.TryGetValue(typeof(T), out object service))
                    return (T)service;
            }
            throw new InvalidOperationException("Service not registered: " + typeof(T).FullName);
        }

        public static bool IsRegistered<T>()
        {
            lock (services)
            {
                return services.ContainsKey(typeof(T));
            }
        }
    }
}
