using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RC600_Editor.Services
{
    /// <summary>
    /// Route-based navigation that hosts pages as a View rather than a Page.
    /// </summary>
    public interface INavigationService
    {
        Task NavigateToAsync(string route);

        /// <summary>
        /// Call this once before NavigateToAsync.
        /// </summary>
        Task InitializeAsync();

        View CurrentView { get; }

        /// <summary>
        /// Gets the section name for a given route (e.g. "Track1", "Track2").
        /// </summary>
        string GetSectionForRoute(string route);

        /// <summary>
        /// Gets all routes that belong to a given section.
        /// </summary>
        IEnumerable<string> GetRoutesInSection(string section);

        /// <summary>
        /// Raised after a route change so listeners can update their selection.
        /// </summary>
        event EventHandler<PageNavigationEventArgs> Navigated;
    }
}
