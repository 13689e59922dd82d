using UnityEngine;

/// <summary>
/// Rain over the town: the rain effect prefab (Resources/Weather/rain) on the weather camera's
/// layer, on devices where GlobalPrefs.rain is set.
/// </summary>
public static class Rain
{
	public static GameObject go;

	public static void Create()
	{
		if (!GlobalPrefs.rain || go != null)
			return;
		GameObject prefab = GJCommons.LoadResource<GameObject>("Weather/rain");
		if (prefab == null)
			return;
		go = (GameObject)Object.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
		GameObject cam = GameObject.Find("Weather Camera");
		if (cam != null)
			go.layer = cam.layer;
	}
}
