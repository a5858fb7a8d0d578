// Stand-in for Prism.Navigation (Prism.Forms package, not served here): navigation by registered
// page name on the application's page stack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters
    {
        bool ContainsKey(string key);
        object this[string key] { get; }
        void Add(string key, object value);
    }

    public class NavigationParameters : INavigationParameters
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public object this[string key] => _values.TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// A repeated key replaces the earlier value here; Prism's parameters keep every added
        /// pair, and the indexer returns the first.
        /// </summary>
        public void Add(string key, object value) => _values[key] = value;
    }

    public interface INavigationResult
    {
        bool Success { get; }
    }

    /// <summary>
    /// A view model (or page) told when navigation leaves or shows its page.
    /// </summary>
    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
        void OnNavigatingTo(INavigationParameters parameters);
    }

    public interface INavigationService
    {
        /// <summary>
        /// "X" pushes page X on the current NavigationPage (modal when asked or when there is
        /// none), "NavigationPage/X" pushes X inside a new NavigationPage, "app:///X" makes X the
        /// new root.
        /// </summary>
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null);
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null);
    }

    public static class NavigationServiceExtensions
    {
        /// <summary>
        /// The page names on the stack from the root, e.g. "/NavigationPage/RegionsPage/RoutesPage".
        /// </summary>
        public static string GetNavigationUriPath(this INavigationService navigationService)
        {
            return "/" + string.Join("/", PageNavigationService.Stack().Select(p => p.GetType().Name));
        }
    }

    class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    internal class PageNavigationService : INavigationService
    {
        readonly Func<string, Page> _createPage;
        bool _popping;

        public PageNavigationService(Func<string, Page> createPage)
        {
            _createPage = createPage;
        }

        /// <summary>
        /// The pages from the root to the one shown: the main page, the pages of each NavigationPage,
        /// then the modal pages.
        /// </summary>
        internal static List<Page> Stack()
        {
            var stack = new List<Page>();
            var main = Application.Current?.MainPage;
            if (main == null)
            {
                return stack;
            }
            foreach (var page in new[] { main }.Concat(main.Navigation.ModalStack))
            {
                stack.Add(page);
                if (page is NavigationPage navigationPage)
                {
                    stack.AddRange(navigationPage.Navigation.NavigationStack);
                }
            }
            return stack;
        }

        static Page Shown() => Stack().LastOrDefault(p => !(p is NavigationPage));

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null)
        {
            parameters = parameters ?? new NavigationParameters();
            try
            {
                bool absolute = name.StartsWith("app:///");
                var segments = name.Substring(absolute ? 7 : 0).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                var left = Shown();
                Page page = null, first = null;
                foreach (var segment in segments.Reverse())
                {
                    // NavigationPage is built directly here, so it works without registration;
                    // Prism resolves it by name like any page and fails when it was not registered
                    // for navigation.
                    var created = segment == nameof(NavigationPage) ? new NavigationPage(page) : _createPage(segment);
                    if (page == null)
                    {
                        first = created;
                    }
                    page = created;
                }
                if (left != null)
                {
                    OnNavigatedFrom(left, parameters);
                }
                // Only the page of the last segment is told OnNavigatingTo and OnNavigatedTo here;
                // Prism tells each page a deep link creates.
                OnNavigatingTo(first, parameters);
                var current = Stack().LastOrDefault();
                if (absolute || current == null)
                {
                    // A new root leaves no modal page over it.
                    while (Application.Current.MainPage?.Navigation.ModalStack.Count > 0)
                    {
                        await PopModalAsync();
                    }
                    Application.Current.MainPage = page;
                }
                else if (current is NavigationPage host && useModalNavigation != true)
                {
                    await host.PushAsync(page);
                }
                else if (current.Parent is NavigationPage parent && useModalNavigation != true)
                {
                    await parent.PushAsync(page);
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushModalAsync(page);
                }
                OnNavigatedTo(first, parameters);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null)
        {
            parameters = parameters ?? new NavigationParameters();
            var main = Application.Current?.MainPage;
            var left = Shown();
            if (main == null || left == null)
            {
                return new NavigationResult();
            }
            OnNavigatedFrom(left, parameters);
            if (left.Parent is NavigationPage parent && parent.Navigation.NavigationStack.Count > 1)
            {
                await parent.PopAsync();
            }
            else if (main.Navigation.ModalStack.Count > 0)
            {
                await PopModalAsync();
            }
            else
            {
                return new NavigationResult();
            }
            OnNavigatedTo(Shown(), parameters);
            return new NavigationResult { Success = true };
        }

        async Task PopModalAsync()
        {
            _popping = true;
            try
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            finally
            {
                _popping = false;
            }
        }

        /// <summary>
        /// A modal page popped by the device's back button rather than by this service: the page
        /// left and the page shown again are told, as by GoBackAsync.
        /// </summary>
        internal void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (!_popping)
            {
                var parameters = new NavigationParameters();
                OnNavigatedFrom(e.Modal, parameters);
                OnNavigatedTo(Shown(), parameters);
            }
        }

        static IEnumerable<INavigationAware> Aware(Page page)
        {
            return new object[] { page, page?.BindingContext }.OfType<INavigationAware>().Distinct();
        }

        static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            foreach (var aware in Aware(page)) aware.OnNavigatedFrom(parameters);
        }

        static void OnNavigatingTo(Page page, INavigationParameters parameters)
        {
            foreach (var aware in Aware(page)) aware.OnNavigatingTo(parameters);
        }

        static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            foreach (var aware in Aware(page)) aware.OnNavigatedTo(parameters);
        }
    }
}
