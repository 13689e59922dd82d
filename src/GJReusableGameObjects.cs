using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of GameObjects per prefab. An object destroyed with an id other than -1 is parked
/// (deactivated) in its prefab's pool; Instantiate with an id other than -1 takes a parked copy
/// of the prefab before it makes a new one. Id -1 means no pooling: a plain Instantiate/Destroy.
/// </summary>
public static class GJReusableGameObjects
{
	/// <summary>
	/// Source of unique ids for pooled GUI objects; callers take the value and increment it.
	/// </summary>
	public static int global_id_counter = 1;

	private static Dictionary<GameObject, GJReusableGameObjectsCollection> pools = new Dictionary<GameObject, GJReusableGameObjectsCollection>();

	private static GJReusableGameObjectsCollection GetPool(GameObject prefab)
	{
		GJReusableGameObjectsCollection c;
		if (!pools.TryGetValue(prefab, out c))
		{
			c = new GJReusableGameObjectsCollection();
			pools.Add(prefab, c);
		}
		return c;
	}

	public static GameObject Instantiate(GameObject prefab, Vector3 pos, Vector3 euler_angles, int id)
	{
		if (id != -1)
		{
			GJReusableGameObjectsCollection c = GetPool(prefab);
			// Parked objects that were destroyed meanwhile by other code are skipped.
			while (c.has_free)
			{
				int idx = c.free_idxs.Pop();
				GameObject go = c.objs[idx];
				if (go == null)
					continue;
				c.ids[idx] = id;
				go.transform.position = pos;
				go.transform.rotation = Quaternion.Euler(euler_angles);
				go.SetActive(true);
				return go;
			}
			GameObject n = (GameObject)Object.Instantiate(prefab, pos, Quaternion.Euler(euler_angles));
			c.objs.Add(n);
			c.ids.Add(id);
			return n;
		}
		return (GameObject)Object.Instantiate(prefab, pos, Quaternion.Euler(euler_angles));
	}

	public static void Destroy(GameObject go, int id)
	{
		if (go == null)
			return;
		if (id != -1)
		{
			foreach (GJReusableGameObjectsCollection c in pools.Values)
			{
				int idx = c.objs.IndexOf(go);
				if (idx == -1)
					continue;
				if (!c.free_idxs.Contains(idx))
				{
					c.ids[idx] = -1;
					go.SetActive(false);
					c.free_idxs.Push(idx);
				}
				return;
			}
		}
		Object.Destroy(go);
	}

	/// <summary>
	/// Makes n parked copies of prefab ahead of time.
	/// </summary>
	public static void AddDummyObjects(GameObject prefab, int n)
	{
		if (prefab == null)
			return;
		GJReusableGameObjectsCollection c = GetPool(prefab);
		for (int i = 0; i < n; i++)
		{
			GameObject go = (GameObject)Object.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
			go.SetActive(false);
			c.objs.Add(go);
			c.ids.Add(-1);
			c.free_idxs.Push(c.objs.Count - 1);
		}
	}
}
