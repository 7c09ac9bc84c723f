/*
 * Exposes MAUI's VersionTracking.Default data as static read-only properties, so callers can ask
 * whether this is a first launch overall, for the running version or for the running build, and
 * can read the current, previous and first-installed identifiers and the full histories.
 */
using System.Collections.Generic;
using Microsoft.Maui.ApplicationModel;

namespace RC600_Editor.Classes;

public static class AppVersionInfo
{
	public static bool IsFirstLaunchEver => VersionTracking.Default.IsFirstLaunchEver;

	public static bool IsFirstLaunchForCurrentVersion => VersionTracking.Default.IsFirstLaunchForCurrentVersion;

	public static bool IsFirstLaunchForCurrentBuild => VersionTracking.Default.IsFirstLaunchForCurrentBuild;

	public static string CurrentVersion => VersionTracking.Default.CurrentVersion;

	public static string CurrentBuild => VersionTracking.Default.CurrentBuild;

	/// <summary>
	/// When no earlier launch was recorded, these four properties return the literal "none" instead
	/// of null, so callers must compare against "none" rather than null.
	/// </summary>
	public static string PreviousVersion => VersionTracking.Default.PreviousVersion ?? "none";

	public static string PreviousBuild => VersionTracking.Default.PreviousBuild ?? "none";

	public static string FirstInstalledVersion => VersionTracking.Default.FirstInstalledVersion ?? "none";

	public static string FirstInstalledBuild => VersionTracking.Default.FirstInstalledBuild ?? "none";

	public static IReadOnlyList<string> VersionHistory => VersionTracking.Default.VersionHistory;

	public static IReadOnlyList<string> BuildHistory => VersionTracking.Default.BuildHistory;

	// check for builds
	public static bool IsFirstLaunchForBuild(string build) => VersionTracking.Default.IsFirstLaunchForBuild(build);

	// check for versions
	public static bool IsFirstLaunchForVersion(string version) => VersionTracking.Default.IsFirstLaunchForVersion(version);
}
