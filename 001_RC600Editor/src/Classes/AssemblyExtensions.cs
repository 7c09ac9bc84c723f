/*
 * Extension methods that find an embedded resource whose name ends with "." plus a given name, and
 * return either its full text or an open stream that the caller disposes.
 */
using System.IO;
using System.Reflection;

namespace RC600_Editor.Classes;

static class AssemblyExtensions
{
	public static async Task<string> ReadResourceAsync(this Assembly assembly, string name)
	{
		// Single throws unless exactly one name matches; this match is case-sensitive, while the
		// one in ReadResourceStream is not.
		var resourcePath = assembly.GetManifestResourceNames().Single(str => str.EndsWith($".{name}"));
		await using var stream = assembly.GetManifestResourceStream(resourcePath)!;
		using var reader = new StreamReader(stream);
		return await reader.ReadToEndAsync();
	}

	public static Stream ReadResourceStream(this Assembly assembly, string name)
	{
		var resources = assembly.GetManifestResourceNames().ToList<string>();
		var resourcePath = resources
			.Single(str => str.EndsWith($".{name}", StringComparison.InvariantCultureIgnoreCase));

		var stream = assembly.GetManifestResourceStream(resourcePath);
		return stream;
	}
}
