// Stand-in for Prism.Unity.PrismApplication (Prism.Unity.Forms package, not served here): the
// app's composition on a Unity container and its start.
using System;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Xamarin.Forms;

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        /// <summary>
        /// Registers the platform's types, then the app's, then calls OnInitialized.
        /// </summary>
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new UnityContainerExtension();
            Container = container;
            container.RegisterInstance<IContainerProvider>(container);
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IPageDialogService, PageDialogService>();
            var navigationService = new PageNavigationService(container.ResolvePage);
            // One instance serves every resolve here and navigates from whichever page is shown;
            // Prism gives each page its own navigation service bound to that page.
            container.RegisterInstance<INavigationService>(navigationService);
            ModalPopped += navigationService.OnModalPopped;
            ViewModelLocator.Resolve = container.Resolve;
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = Container.Resolve<INavigationService>();
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        class UnityContainerExtension : IContainerProvider, IContainerRegistry
        {
            readonly IUnityContainer _unity = new UnityContainer();

            public object Resolve(Type type) => _unity.Resolve(type);

            public Page ResolvePage(string name) => (Page)_unity.Resolve<object>(name);

            public void Register<TFrom, TTo>() where TTo : TFrom => _unity.RegisterType<TFrom, TTo>();

            public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => _unity.RegisterSingleton<TFrom, TTo>();

            public void RegisterSingleton<T>() => _unity.RegisterSingleton<T>();

            public void RegisterInstance<T>(T instance) => _unity.RegisterInstance<T>(instance);

            public void RegisterForNavigation<TView>() where TView : Page => _unity.RegisterType<object, TView>(typeof(TView).Name);
        }
    }
}
