// Stand-in for the Android permission helpers (PlatformMagic, PermissionHelper): a permission
// starts not granted, as on a fresh install, and asking for it grants it at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PlatformMagic
{
	public enum Permission { GetAccounts }

	internal static readonly HashSet<Permission> granted = new HashSet<Permission>();

	public static void AskForPermission(Permission permission, Action onGranted, Action onDenied)
	{
		Debug.Log("PlatformMagic: permission " + permission + " granted");
		granted.Add(permission);
		onGranted();
	}
}

public static class PermissionHelper
{
	public static bool CheckGetAccounts()
	{
		return PlatformMagic.granted.Contains(PlatformMagic.Permission.GetAccounts);
	}
}
