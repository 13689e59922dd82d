using UnityEngine;

/// <summary>
/// Small extension methods of the GJ framework.
/// </summary>
public static class GJExtensions
{
	/// <summary>
	/// The same vector with z replaced.
	/// </summary>
	public static Vector3 SetZ(this Vector3 v, float z)
	{
		v.z = z;
		return v;
	}
}
