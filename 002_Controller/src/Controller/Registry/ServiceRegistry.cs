using System;
using System.Collections.Generic;

namespace Controller.Registry
{
    /// <summary>
    /// Maps a service type to a single shared instance of it.
    /// </summary>
    public static class ServiceRegistry
    {
        private static readonly Dictionary<Type, object> services;
    }
}
