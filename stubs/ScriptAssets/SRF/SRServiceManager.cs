// Stand-in for the SRF service locator of the debug-console store asset: services registered by instance,
// or created on demand from a class marked [Service(typeof(TheInterface))] in this assembly.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SRF.Service
{
    /// <summary>Marks a class (public parameterless constructor) as the implementation GetService creates.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public readonly Type ServiceType;
        public ServiceAttribute(Type serviceType) { ServiceType = serviceType; }
    }

    public static class SRServiceManager
    {
        static readonly object sync = new object();
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        static Dictionary<Type, Type> implementations;

        static SRServiceManager()
        {
            HeadlessPlayer.OnReset += Clear;
        }

        /// <summary>Registers (or replaces) the instance answering GetService&lt;T&gt;.</summary>
        public static void RegisterService<T>(object service) where T : class
        {
            if (!(service is T)) throw new ArgumentException("the service must be a " + typeof(T).Name);
            lock (sync) services[typeof(T)] = service;
        }

        /// <summary>Removes the registration of T; with an instance given, only if that instance is the one registered.</summary>
        public static void UnRegisterService<T>(object service = null) where T : class
        {
            lock (sync)
            {
                object current;
                if (services.TryGetValue(typeof(T), out current) && (service == null || current == service))
                    services.Remove(typeof(T));
            }
        }

        /// <summary>Whether an instance of T is registered now (none is created).</summary>
        public static bool HasService<T>() where T : class
        {
            lock (sync) return services.ContainsKey(typeof(T));
        }

        /// <summary>The registered T; when there is none, creates and registers its [Service] implementation;
        /// null (with a warning) when T has none.</summary>
        public static T GetService<T>() where T : class
        {
            lock (sync)
            {
                object service;
                if (services.TryGetValue(typeof(T), out service)) return (T)service;
                if (implementations == null)
                    implementations = typeof(SRServiceManager).Assembly.GetTypes()
                        .Where(t => t.IsClass && !t.IsAbstract)
                        .SelectMany(t => t.GetCustomAttributes(typeof(ServiceAttribute), false)
                            .Cast<ServiceAttribute>().Select(a => new { a.ServiceType, Impl = t }))
                        .GroupBy(x => x.ServiceType)
                        .ToDictionary(g => g.Key, g => g.First().Impl);
                Type impl;
                if (!implementations.TryGetValue(typeof(T), out impl))
                {
                    Debug.LogWarning("SRServiceManager: no service implements " + typeof(T).Name);
                    return null;
                }
                service = Activator.CreateInstance(impl); // its constructor may register itself
                if (!services.ContainsKey(typeof(T))) services[typeof(T)] = service;
                return (T)services[typeof(T)];
            }
        }

        static void Clear()
        {
            List<object> old;
            lock (sync)
            {
                old = services.Values.Distinct().ToList();
                services.Clear();
            }
            foreach (var d in old.OfType<IDisposable>()) d.Dispose();
        }
    }
}
