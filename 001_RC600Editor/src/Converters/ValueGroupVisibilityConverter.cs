/*
 * Binding converter that returns true when at least one item in the bound collection is a visible
 * RcValue, and false for a non-collection value.
 */
using System.Collections;
using System.Globalization;
using RC600_Editor.Classes;
using Syncfusion.Maui.DataSource.Extensions;

namespace RC600_Editor.Converters;

public class ValueGroupVisibilityConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
	{
		try
		{
			if (value is IEnumerable items)
			{
				var list = items.ToList<object>()?.ToList();
				if (list is not null)
					for (int i = 0; i < list.Count; i++)
					{
						var item = list[i] as RcValue;
						if (item.IsVisible)
						{
							return true;
						}
					}
			}
			return false;
		}
		catch
		{
			// Any exception, such as one from a null item or an item that is not an RcValue, makes
			// the group visible.
			return true;
		}
	}

	public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
	{
		return null;
	}
}
