// Stand-in for Prism's container abstractions (Prism.Forms package, not served here).
using System;

namespace Prism
{
    /// <summary>
    /// Registers a platform's own services before the app registers its types.
    /// </summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry);
    }
}

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        /// <summary>A new TTo for every resolve of TFrom.</summary>
        void Register<TFrom, TTo>() where TTo : TFrom;
        /// <summary>One TTo for every resolve of TFrom.</summary>
        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        void RegisterSingleton<T>();
        void RegisterInstance<T>(T instance);
        /// <summary>Makes a page reachable by navigation under its class name.</summary>
        void RegisterForNavigation<TView>() where TView : Xamarin.Forms.Page;
    }

    public static class ContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider container)
        {
            return (T)container.Resolve(typeof(T));
        }
    }
}
