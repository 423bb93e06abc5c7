// Stand-in for the maker's platform (VALRELIO.Runtime): the service locator.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VALRELIO.Runtime.Biz.Service
{
    /// <summary>
    /// Marks a service interface.
    /// </summary>
    public interface IStronglyTypedService
    {
    }

    /// <summary>
    /// Finds the one class of the loaded assemblies that implements a service interface, or the
    /// class of a service name, and hands out one instance of it for the whole process.
    /// </summary>
    public static class ServiceFactory
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        static readonly Dictionary<Type, Type> implementations = new Dictionary<Type, Type>();

        public static T GetService<T>()
        {
            Type service = typeof(T);
            Type impl;
            if (!implementations.TryGetValue(service, out impl))
            {
                List<Type> found = Types().Where(t => t.IsClass && !t.IsAbstract && service.IsAssignableFrom(t)).ToList();
                if (found.Count != 1)
                {
                    throw new InvalidOperationException(string.Format("{0} implementations of {1}", found.Count, service.FullName));
                }
                impl = implementations[service] = found[0];
            }
            return (T)Instance(impl);
        }

        public static object GetService(string name)
        {
            Type impl = Types().FirstOrDefault(t => t.FullName == name && t.IsClass && !t.IsAbstract);
            return impl == null ? null : Instance(impl);
        }

        static object Instance(Type impl)
        {
            object service;
            if (!instances.TryGetValue(impl, out service))
            {
                service = instances[impl] = Activator.CreateInstance(impl);
            }
            return service;
        }

        static IEnumerable<Type> Types()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try
                {
                    return a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    return e.Types.Where(t => t != null).ToArray();
                }
            });
        }
    }
}
