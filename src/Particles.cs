using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's one-shot particle effects: each is a prefab from Resources/Particles, made at a
/// spot and destroyed when its time is over. Effects of a dialog (fireworks) are "temporary" and
/// go when the dialog closes (KillTempParticles).
/// </summary>
public static class Particles
{
	public static string RESOURCE_PATH = "Particles/";
	public static float EFFECT_TIME = 2;

	public static GameObject star_blast;
	public static GameObject gui_puff;
	public static GameObject fireworks;
	public static GameObject castle_upgrade;
	public static GameObject animated_object;

	private static List<GameObject> temp_particles = new List<GameObject>();

	public static void LoadGameParticles()
	{
		star_blast = Load("StarBlast" + MainGame.prefs.star_blast_suffix);
		gui_puff = Load("GuiPuff");
		fireworks = Load("LevelUpFireworks");
		castle_upgrade = Load("CastleUpgrade");
		animated_object = MainGame.me.ex2d_sprite_prefab.gameObject;
	}

	private static GameObject Load(string name)
	{
		return GJCommons.LoadResource<GameObject>(RESOURCE_PATH + name);
	}

	/// <summary>
	/// Plays prefab at (x, y) on the map for EFFECT_TIME seconds.
	/// </summary>
	public static GameObject Start(GameObject prefab, float x, float y)
	{
		return Start(prefab, new Vector3(x, y, -1), EFFECT_TIME);
	}

	private static GameObject Start(GameObject prefab, Vector3 pos, float time)
	{
		if (prefab == null)
			return null;
		GameObject go = (GameObject)Object.Instantiate(prefab, pos, Quaternion.Euler(Vector3.zero));
		GJGameEngine.GetMe().AddTimer(time, null, delegate
		{
			temp_particles.Remove(go);
			if (go != null)
				Object.Destroy(go);
		});
		return go;
	}

	/// <summary>
	/// A puff at (x, y) in the GUI particles camera's space (screen centre at 0, y up, without the
	/// retina scale).
	/// </summary>
	public static void NewQuestIconPuff(float x, float y)
	{
		GameObject go = Start(gui_puff, new Vector3(x, y, -5), EFFECT_TIME);
		if (go != null)
			go.layer = MainGame.me.gui_camera.gameObject.layer;
	}

	/// <summary>
	/// A puff on the centre of a GUI element.
	/// </summary>
	public static void NewGuiPuff(SOLRADORElement e)
	{
		NewQuestIconPuff((e.spr.transform.position.x + e.width / 2) / GlobalPrefs.retina_factor,
			(e.spr.transform.position.y - e.height / 2) / GlobalPrefs.retina_factor);
	}

	/// <summary>
	/// Fireworks at a random place of the screen, kept until KillTempParticles.
	/// </summary>
	public static void LevelUpFireworks()
	{
		float x = Random.Range(-GlobalPrefs.screen_width / 3f, GlobalPrefs.screen_width / 3f) / GlobalPrefs.retina_factor;
		float y = Random.Range(-GlobalPrefs.screen_height / 4f, GlobalPrefs.screen_height / 3f) / GlobalPrefs.retina_factor;
		GameObject go = Start(fireworks, new Vector3(x, y, -5), EFFECT_TIME * 2);
		if (go != null)
			temp_particles.Add(go);
	}

	public static void KillTempParticles()
	{
		foreach (GameObject go in temp_particles)
		{
			if (go != null)
				Object.Destroy(go);
		}
		temp_particles.Clear();
	}

	/// <summary>
	/// The castle upgrade effect on the castle sprite's object; the caller destroys it.
	/// </summary>
	public static GameObject StartCastleUpgrade(GameObject castle)
	{
		if (castle_upgrade == null || castle == null)
			return null;
		GameObject go = (GameObject)Object.Instantiate(castle_upgrade, castle.transform.position, Quaternion.Euler(Vector3.zero));
		go.transform.parent = castle.transform;
		return go;
	}

	/// <summary>
	/// Sprites named sprite_name burst from centre (GUI coordinates: top-left origin, y down)
	/// within size and fade out over time seconds: one for each kind of resource in res.
	/// </summary>
	public static void AddAnimatedObject(GameRes res, string sprite_name, Vector2 centre, float time, Vector2 size)
	{
		if (animated_object == null)
			return;
		int n = res == null ? 1 : Mathf.Max(1, res.GetResourcesDescription().Count);
		Vector3 pos = new Vector3(centre.x - GlobalPrefs.screen_width / 2f, GlobalPrefs.screen_height / 2f - centre.y, -5);
		for (int i = 0; i < n; i++)
		{
			GameObject go = Start(animated_object, pos, time);
			exSprite spr = go.GetComponent<exSprite>();
			if (spr != null)
				SOLRADOREngine.atlas_dict.SetSprite(spr, sprite_name);
			Vector3 to = pos + new Vector3(Random.Range(-size.x, size.x), Random.Range(0, size.y), 0);
			Vector3 from = pos;
			GJGameEngine.GetMe().AddTimer(time, delegate(float t)
			{
				if (go == null)
					return;
				go.transform.position = Vector3.Lerp(from, to, t);
				if (spr != null)
					spr.color = new Color(1, 1, 1, 1 - t);
			}, null);
		}
	}
}
