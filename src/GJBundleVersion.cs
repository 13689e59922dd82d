using UnityEngine;

/// <summary>
/// The version of the installed application bundle, as "major.minor[.patch]".
/// </summary>
public static class GJBundleVersion
{
	public static string GetBundleVersion()
	{
		return Application.version;
	}
}
