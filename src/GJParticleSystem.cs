using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of GJParticle sprites moving over the screen (birds, clouds). Every system made is kept
/// and updated each frame by MainGame, also while a window stops the engine; all of them follow
/// the map's scrolling (OnCameraOffset) and fade out and in together while a dialog covers the map.
/// </summary>
[System.Serializable]
public class GJParticleSystem
{
	public List<GJParticle> particles = new List<GJParticle>();

	/// <summary>
	/// 1 while fading in, -1 while fading out, 0 when not fading.
	/// </summary>
	protected float fading_alpha;
	protected float fading_start_time;
	protected float cur_alpha = 1;

	public static float FADE_TIME = 0.3f;

	/// <summary>
	/// Half the screen size: particles wrap around the screen centre within these bounds.
	/// </summary>
	public static float scr_w2;
	public static float scr_h2;

	protected static List<GJParticleSystem> systems = new List<GJParticleSystem>();

	/// <summary>
	/// max_particles ex2D sprites showing sprite_name (the GUI sprite prefab), on the layer of the
	/// GUI particles camera (MainGame.gui_camera), which draws screen coordinates.
	/// </summary>
	public GJParticleSystem(int max_particles, string sprite_name)
		: this(max_particles, MainGame.me.ex2d_sprite_prefab.gameObject, sprite_name)
	{
		foreach (GJParticle p in particles)
			p.go.layer = MainGame.me.gui_camera.gameObject.layer;
	}

	public GJParticleSystem(int max_particles, GameObject prefab)
		: this(max_particles, prefab, string.Empty)
	{
	}

	protected GJParticleSystem(int max_particles, GameObject prefab, string sprite_name)
	{
		scr_w2 = GlobalPrefs.screen_width / 2f;
		scr_h2 = GlobalPrefs.screen_height / 2f;
		for (int i = 0; i < max_particles; i++)
			particles.Add(new GJParticle(prefab, sprite_name, 0, 0, 0));
		systems.Add(this);
	}

	/// <summary>
	/// Moves the particles; the subclasses do.
	/// </summary>
	protected virtual void Update()
	{
		if (fading_alpha != 0)
			UpdateAlpha();
	}

	public virtual void OnSetCameraOffset(float x, float y)
	{
	}

	protected void UpdateAlpha()
	{
		float t = (GJCommon.ticks_in_seconds - fading_start_time) / FADE_TIME;
		if (t > 1)
			t = 1;
		cur_alpha = fading_alpha > 0 ? t : 1 - t;
		foreach (GJParticle p in particles)
		{
			if (p.spr != null)
				p.alpha = cur_alpha;
		}
		if (t >= 1)
			fading_alpha = 0;
	}

	private void StartFade(float dir)
	{
		fading_alpha = dir;
		fading_start_time = GJCommon.ticks_in_seconds;
	}

	public static void UpdateAll()
	{
		for (int i = 0; i < systems.Count; i++)
			systems[i].Update();
	}

	public static void OnCameraOffset(float dx, float dy)
	{
		foreach (GJParticleSystem s in systems)
			s.OnSetCameraOffset(dx, dy);
	}

	public static void FadeOutAllParticleSystems()
	{
		foreach (GJParticleSystem s in systems)
			s.StartFade(-1);
	}

	public static void FadeInAllParticleSystems()
	{
		foreach (GJParticleSystem s in systems)
			s.StartFade(1);
	}
}
