using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace RC600_Editor.Classes;

public static class BrushHelper
{
	/// <summary>
	/// Blank input gives white; an unparseable name throws instead of falling back.
	/// </summary>
	public static Color GetHeadlineColor(string baseColorName, bool styled = false)
	{
		if (string.IsNullOrWhiteSpace(baseColorName))
			return Colors.White;

		if (!Color.TryParse(baseColorName, out Color baseColor))
			throw new ArgumentException($"Unknown colour '{baseColorName}'", nameof(baseColorName));

		// PLAIN / SAFE MODE: if styled is false, quick black/white based on luminosity
		if (!styled)
		{
			// Plain mode switches at 0.6, above the styled fallback's 0.5, so mid-tones up to 0.6
			// get white.
			return baseColor.GetLuminosity() < 0.6 ? Colors.White : Colors.Black;
		}

		// sanity checks / special-cases
		float luminosity = baseColor.GetLuminosity();
		float hue = baseColor.GetHue();
		float sat = baseColor.GetSaturation();

		// If the input color is grayscale-ish or black/white, skip hue-complement logic.
		bool isGrayscale = sat < 0.2f || baseColor == Colors.Black || baseColor == Colors.White;

		if (isGrayscale)
		{
			// black gets a light blue headline, every other grey-ish seed an orange one
			return baseColor == Colors.Black ? Colors.LightSkyBlue : Colors.DarkOrange;
		}

		// 1) compute the complementary hue
		float complementaryHue = (hue * 360f + 180f) % 360f; // base complement

		// 2) saturation: make it reasonably strong so letters read clearly
		//    clamp between 0.4 and 0.9
		float candidateSat = Math.Clamp(sat * 1.2f, 0.4f, 0.9f);

		// 3) lightness: if seed is dark, produce light headline; if seed is light, produce dark headline
		//    we aim for clear contrast but don't always saturate at 0/1
		float candidateLit = luminosity < 0.5f ? 0.85f : 0.15f;

		// 4) compose HSL -> Color (MAUI Color.FromHsla expects hue in 0..1)
		Color colorHsl = Color.FromHsla(complementaryHue / 360.0, candidateSat, candidateLit, 1.0f);

		// 5) Verify contrast (WCAG-style), reduce risk of confusing results
		double contrast = ContrastRatio(baseColor, colorHsl);

		// 4.5:1 is the WCAG AA minimum for normal text; a complement below it gives way to black
		// or white.
		if (contrast < 4.5)
		{
			// fallback: pick pure black or white based on seed luminosity
			return baseColor.GetLuminosity() < 0.5 ? Colors.White : Colors.Black;
		}

		return colorHsl;
	}



	/// <summary>
	/// Same choice as GetHeadlineColor, so a bad name throws here too.
	/// </summary>
	public static SolidColorBrush GetHeadlineBrush(string baseColorName, bool styled = false) =>
		 new SolidColorBrush(GetHeadlineColor(baseColorName, styled));

	// Converts a string (typically from XAML) to a MAUI SolidColorBrush.
	// Supports hex (#RRGGBB or #AARRGGBB), named colors from Colors, or theme Brush keys.
	public static SolidColorBrush ToSolidColorBrush(string name)
	{
		// Hex or named color
		if (Color.TryParse(name, out var color))
			return new SolidColorBrush(color);

		// Theme Brush (advanced, optional)
		var prop = typeof(Brush).GetProperty(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
		// Only static Brush members holding solid colours qualify; anything else ends in black.
		if (prop?.GetValue(null) is SolidColorBrush brush)
			return brush;

		// fallback
		return Brush.Black;
	}

	/// <summary>
	/// Offsets are gradient positions from 0 to 1 and should rise in order; an unparseable name
	/// falls back to red.
	/// </summary>
	public static LinearGradientBrush ToDarkGradientBrush(
	string colorName,
	float seedOffset = 0.1f,
	float dark1Offset = 0.8f,
	float dark2Offset = 1.0f,
	float dark1Factor = 0.7f,
	float dark2Factor = 0.45f)
	{
		// Parse a seed color (e.g. "Red", "#RRGGBB", "Maroon", etc.)
		if (!Color.TryParse(colorName, out var seedColor))
			seedColor = Color.Parse("Red"); // fallback

		// compute darker versions using your existing Darken(...)
		var mid = Darken(seedColor, dark1Factor);
		// Example: seed luminosity 0.5 gives mid 0.35 and dark 0.225 with the default factors.
		var dark = Darken(seedColor, dark2Factor);

		// seed colour near the top, mid darker, dark bottom
		var stops = new GradientStopCollection
	{
		new GradientStop(seedColor,  seedOffset),
		new GradientStop(mid,        dark1Offset),
		new GradientStop(dark,       dark2Offset)
	};

		// Diagonal gradient (top-left -> bottom-right)
		return new LinearGradientBrush(stops, new Point(0.0, 0.0), new Point(1.0, 1.0));
	}


	public static Color Darken(Color c, float luminosityFactor)
	{
		// Clamped so factors above 1 or below 0 stay in range; hue and saturation are kept.
		float newLum = Math.Clamp(c.GetLuminosity() * luminosityFactor, 0f, 1f);
		return c.WithLuminosity(newLum);
	}

	/// <summary>
	/// Returns all known MAUI colour names available via the Colors class.
	/// </summary>
	public static IReadOnlyList<string> GetKnownColorNames()
	{
		var list = typeof(Colors)
			.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy)
			.Where(f => f.FieldType == typeof(Color))
			.Select(f => f.Name)
			.OrderBy(n => n)
			.ToList();

		return list.AsReadOnly();
	}

	private static float Clamp(float val, float min, float max) => Math.Min(max, Math.Max(min, val));

	private static double ContrastRatio(Color c1, Color c2)
	{
		// standard relative luminance calc used for contrast (safe defaults)
		double L1 = RelativeLuminance(c1);
		double L2 = RelativeLuminance(c2);
		// The 0.05 terms keep the ratio finite for black; black on white gives 1.05 / 0.05 = 21.
		return (Math.Max(L1, L2) + 0.05) / (Math.Min(L1, L2) + 0.05);
	}

	private static double RelativeLuminance(Color c)
	{
		// gamma-correct
		double R = lineariseComponent(c.Red);
		double G = lineariseComponent(c.Green);
		double B = lineariseComponent(c.Blue);
		return 0.2126 * R + 0.7152 * G + 0.0722 * B;
	}

	internal static double lineariseComponent(double v)
	{
		// sRGB linearisation: small values scale linearly, the rest follow the 2.4 curve; 0.5
		// becomes about 0.214.
		return (v <= 0.03928) ? (v / 12.92) : Math.Pow((v + 0.055) / 1.055, 2.4);
	}
}
