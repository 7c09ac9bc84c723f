using System.Text;

namespace RC600_Editor.Classes;

/// <summary>
/// A memory's name as the device keeps it: at most 12 characters in NAME, one ASCII code each.
/// </summary>
public static class RcDescription
{
	public const int MaxNameLength = 12;

	/// <summary>
	/// Cuts the text to at most maxLength characters; null gives an empty string.
	/// </summary>
	public static string TruncateSafe(string text, int maxLength) =>
		text == null ? string.Empty : text.Length <= maxLength ? text : text[..maxLength];

	/// <summary>
	/// The text in the characters NAME can hold: a character outside ASCII becomes '?'.
	/// </summary>
	public static string Encode(this string text) => Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(text));
}
