/*
 * Sort orders for search results: relevance, date, view count and rating.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Media;

namespace RC600_Editor.Classes
{
    public enum SearchOrder
    {
        Relevance,
        Date,
        ViewCount,
        Rating
    }
}
