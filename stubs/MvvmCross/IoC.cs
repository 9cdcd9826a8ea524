// Stand-in for MvvmCross's IoC container (Mvx.IoCProvider and the CreatableTypes registration helpers);
// written from the calls in Velbezo.Core and the example host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross
{
    public static class Mvx
    {
        public static IoC.IMvxIoCProvider IoCProvider { get; internal set; }
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void LazyConstructAndRegisterSingleton(Type interfaceType, Func<object> constructor);
        object IoCConstruct(Type type);
    }

    /// <summary>
    /// Holds singletons and lazily built singletons by service type, and builds other classes by
    /// constructor injection, resolving each parameter from the container.
    /// </summary>
    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Lazy<object>> _singletons = new Dictionary<Type, Lazy<object>>();

        /// <summary>
        /// Starts a new, empty container and makes it Mvx.IoCProvider.
        /// </summary>
        public static IMvxIoCProvider Initialize()
        {
            return Mvx.IoCProvider = new MvxIoCProvider();
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            Lazy<object> singleton;
            lock (_singletons)
            {
                if (!_singletons.TryGetValue(type, out singleton))
                {
                    throw new InvalidOperationException($"Nothing is registered for {type.FullName}");
                }
            }
            return singleton.Value;
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            lock (_singletons)
            {
                _singletons[typeof(TInterface)] = new Lazy<object>(() => theObject);
            }
        }

        public void LazyConstructAndRegisterSingleton(Type interfaceType, Func<object> constructor)
        {
            lock (_singletons)
            {
                _singletons[interfaceType] = new Lazy<object>(constructor);
            }
        }

        /// <summary>
        /// Uses the public constructor with the most parameters.
        /// </summary>
        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }

    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }
    }

    public static class MvxTypeExtensions
    {
        /// <summary>
        /// Classes that are not abstract and have a public constructor.
        /// </summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            return assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetConstructors().Any());
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
        {
            return types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));
        }

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));
        }

        /// <summary>
        /// One instance per implementation, built on first resolve and shared by all its interfaces.
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                var instance = new Lazy<object>(() => Mvx.IoCProvider.IoCConstruct(pair.ImplementationType));
                foreach (var serviceType in pair.ServiceTypes)
                {
                    Mvx.IoCProvider.LazyConstructAndRegisterSingleton(serviceType, () => instance.Value);
                }
            }
        }
    }
}
