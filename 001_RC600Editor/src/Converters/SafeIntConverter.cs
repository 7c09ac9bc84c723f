/*
 * Binding converter that turns a bound value into an int in both directions without throwing,
 * falling back to a default when the value is null, blank, unparsable or unconvertible. The
 * default comes from the converter parameter if it reads as an int, otherwise from DefaultValue,
 * so one instance can serve bindings with different defaults.
 */
using System.Globalization;

namespace RC600_Editor.Converters
{
	public sealed class SafeIntConverter : IValueConverter
	{
		public int DefaultValue { get; set; } = 0;

		public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			var default_ = ResolveDefault(parameter, culture, DefaultValue);

			if (value is null)
				return default_;

			if (value is int intValue)
				return intValue;

			// accept strings from Entry (user input), with safe parse
			if (value is string s)
			{
				if (string.IsNullOrWhiteSpace(s))
					return default_;

				// NumberStyles.Integer with the binding culture lets "-12" or " 7 " parse, while
				// "1,000" or "3.5" fall to the default.
				if (int.TryParse(s, NumberStyles.Integer, culture, out var parsed))
					return parsed;

				// allow negatives if your UI supports them; Integer includes sign
				return default_;
			}

			// last-ditch: try general conversion
			try
			{
				// Convert.ToInt32 rounds 2.5 to 2 and throws on overflow or on types it cannot
				// convert; each exception yields the default.
				return System.Convert.ToInt32(value, culture);
			}
			catch
			{
				return default_;
			}
		}

		public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// SAME behavior as Convert for consistency
			var default_ = ResolveDefault(parameter, culture, DefaultValue);

			if (value is null)
				return default_;

			if (value is int intValue)
				return intValue;

			if (value is string s)
			{
				if (string.IsNullOrWhiteSpace(s))
					return default_;

				if (int.TryParse(s, NumberStyles.Integer, culture, out var parsed))
					return parsed;
				return default_;
			}

			try
			{
				return System.Convert.ToInt32(value, culture);
			}
			catch
			{
				return default_;
			}
		}

		private static int ResolveDefault(object? parameter, CultureInfo culture, int fallback)
		{
			if (parameter is null)
				return fallback;

			if (parameter is int i)
				return i;

			if (parameter is string s &&
				int.TryParse(s, NumberStyles.Integer, culture, out var parsed))
				return parsed;

			if (parameter is string)
				return fallback;

			try { return System.Convert.ToInt32(parameter, culture); }
			catch { return fallback; }
		}
	}
}
