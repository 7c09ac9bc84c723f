/*
 * Maps string routes to view types, resolves the view for a route from the DI container, keeps it
 * as the current view and raises Navigated with the previous route, new route and section. A
 * separate table assigns routes to sections; GetSectionForRoute and GetRoutesInSection read only
 * that table. InitializeAsync is the entry point that opens HomePage. Errors are logged through
 * CommonObjectService rather than passed to callers.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RC600_Editor.Classes;
using RC600_Editor.Views;

namespace RC600_Editor.Services
{
    /// <summary>
    /// Resolves views from the DI container by route and reports the section each route belongs to.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private readonly IServiceProvider _serviceProvider;
        private View? _currentView;
        /// <summary>
        /// Initial sentinel, so the first Navigated event reports _not_set_ as FromRoute.
        /// </summary>
        private string _currentRoute = "_not_set_";

        // Map routes to view types
        private readonly Dictionary<string, Type> _routes = new()
        {
            { "HomePage", typeof(HomePage) },
            { "MemoryPage", typeof(MemoryPage) },
            { "SystemPage", typeof(SystemPage) },
            { "MemoryManagerPage", typeof(MemoryManagerPage) },
            { "SetManagerPage", typeof(SetManagerPage) },
            { "AudioPage", typeof(AudioPage) },
            { "DrumPadPage", typeof(RCDrummer.Views.DrumPadPage) },
            { "WavStudioPage", typeof(WavStudioPage) },
            { "CommunityPage", typeof(Community) },
            { "SettingsPage", typeof(SettingsPage) },
            { "SettingsView", typeof(SettingsView) },
            { "SettingsProView", typeof(SettingsProView) },
            { "LogView", typeof(LogView) },
            { "WhatsNew", typeof(WhatsNew) },
            { "Video", typeof(VideoPage) },
            { "AboutPage", typeof(AboutPage) },
            { "Help", typeof(Help) }
        };

        // Map routes to sections
        private readonly Dictionary<string, string> _routeSections = new()
        {
            { "HomePage", "Screens" },
            { "MemoryPage", "Screens" },
            { "SystemPage", "Screens" },
            { "MemoryManagerPage", "Screens" },
            { "SetManagerPage", "Screens" },
            { "AudioPage", "Screens" },
            { "DrumPadPage", "OtherScreens" },
            { "WavStudioPage", "OtherScreens" },
            { "CommunityPage", "OtherScreens" },
            { "SettingsPage", "Help" },
            { "LogView", "Help" },
            { "WhatsNew", "Help" },
            { "AboutPage", "Help" },
            { "Help", "Help" }
        };

        public NavigationService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public View? CurrentView => _currentView;

        public event EventHandler<PageNavigationEventArgs>? Navigated;

        /// <summary>
        /// Never throws to the caller: every leading slash is trimmed, unknown routes return
        /// silently, and any other failure ends in the outer catch.
        /// </summary>
        public async Task NavigateToAsync(string route)
        {
            try
            {
                // Remove leading slash if present (legacy route format)
                route = route.TrimStart('/');
                
                // Check if route exists
                if (!_routes.ContainsKey(route))
                {
                    // An unknown route leaves the current route, the current view and all
                    // listeners untouched.
                    return;
                }

                // Captured before the overwrite so the event can report where navigation came
                // from.
                var previousRoute = _currentRoute;
                _currentRoute = route;

                // Get the view from DI container
                var viewType = _routes[route];
                View? view;
                
                try
                {
                    // GetRequiredService throws when the type is not registered; the as cast
                    // yields null when the service is not a View, in which case no event is raised
                    // and CurrentView keeps its old value.
                    view = _serviceProvider.GetRequiredService(viewType) as View;
                }
                catch (Exception ex)
                {
                    // DI resolution failed - log and rethrow
                    CommonObjectService.LogError("NavigationService: Failed to resolve '" + route + "'", ex);
                    // The outer catch handles this rethrow, so a resolution failure is logged
                    // twice and not passed on.
                    throw;
                }
                
                if (view != null)
                {
                    // Set before the event is raised so handlers reading CurrentView already see
                    // the new view.
                    _currentView = view;
                    
                    // Determine section for the route
                    var section = GetSectionForRoute(route);
                    
                    // Notify listeners
                    Navigated?.Invoke(this, new PageNavigationEventArgs
                    {
                        FromRoute = previousRoute,
                        ToRoute = route,
                        Section = section
                    });

                    await Task.CompletedTask;
                }
            }
            catch (Exception ex)
            {
                CommonObjectService.LogError("NavigationService: Error navigating to '" + route + "'", ex);
            }
        }

        public string GetSectionForRoute(string route)
        {
            // Lookups are case-sensitive, and routes missing from the section table, such as
            // SettingsView, SettingsProView and Video, fall back to Screens.
            return _routeSections.TryGetValue(route, out var section) ? section : "Screens";
        }

        public IEnumerable<string> GetRoutesInSection(string section)
        {
            // Enumerated lazily from the section table only, so routes present only in the route
            // map never appear, and an unknown section gives an empty sequence.
            return _routeSections.Where(kvp => kvp.Value == section).Select(kvp => kvp.Key);
        }

        /// <summary>
        /// Failures are logged inside NavigateToAsync, so this completes normally even when
        /// HomePage cannot be resolved.
        /// </summary>
        public async Task InitializeAsync()
        {
            // Load home page initially
            await NavigateToAsync("HomePage");
        }
    }
}
