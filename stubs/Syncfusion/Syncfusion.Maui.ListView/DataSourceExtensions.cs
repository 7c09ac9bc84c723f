// Stands in for Syncfusion.Maui.DataSource.Extensions' ToList<T> on a plain IEnumerable (ValueGroupVisibilityConverter calls it).
using System.Collections;

namespace Syncfusion.Maui.DataSource.Extensions;

public static class DataSourceExtensions
{
    public static List<T> ToList<T>(this IEnumerable source) => source.Cast<T>().ToList();
}
