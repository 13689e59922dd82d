using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A game object shown on the iso map by sprites: the base of map objects (GJIsoCityObject) and
/// drops (GJIsoDropObject). It declares what the map engine asks of such an object: sprites,
/// bubble, depth, animation, particles, hit tests, tutorial arrow. A plain iso object has none of
/// these, so the defaults here do nothing and report empty values; the subclasses draw.
/// </summary>
[Serializable]
public class GJIsoGameObject : GJGameObject
{
	public GJIsoGameObject()
	{
	}

	/// <summary>
	/// From the dictionary save form: the subclass reads its own fields from table.
	/// </summary>
	public GJIsoGameObject(int id, Dictionary<string, object> table)
	{
		this.id = id;
	}

	protected static UnityEngine.Object Instantiate(UnityEngine.Object original, Vector3 position, Quaternion rotation)
	{
		return UnityEngine.Object.Instantiate(original, position, rotation);
	}

	// Life cycle
	protected virtual void OnPreInit() {}
	public virtual void Init() {}
	public virtual void Init(bool need_bubble) { Init(); }
	public virtual void KillMe() {}

	// Depth-sort links (GJIsoCityObjectList)
	public virtual object prev { set {} }
	public virtual object next { set {} }
	public virtual int quick_sort_value { get { return 0; } }

	// Sprites and their placement
	public virtual bool flipped { get { return false; } set {} }
	public virtual float z { get { return GetZ(); } }
	public virtual float GetZ() { return 0; }
	public virtual void SetZ(float z) {}
	public virtual void SetZDuringSort(float z) { SetZ(z); }
	public virtual void SetZDuringSortSmart(float z) { SetZ(z); }
	protected virtual void OnFlippedRotationUpdate() {}
	protected virtual string GetCurFrame0TextureName() { return string.Empty; }
	public virtual void UpdateSprite() {}
	public virtual void UpdatePosition() {}
	public virtual void MoveSprite(Vector2 c) { MoveSprite(c.x, c.y); }
	public virtual void MoveSprite(float x, float y) {}
	public virtual Vector2 GetGraphicCoords() { return new Vector2(_x, _y); }
	public virtual Rect GetBoundingRect() { return new Rect(0, 0, 0, 0); }
	public virtual bool IsClickablePoint(int x, int y) { return true; }
	public virtual int offset_x { get { return 0; } }
	public virtual int offset_y { get { return 0; } }
	public virtual float x_offset { get { return 0; } set {} }
	public virtual float y_offset { get { return 0; } set {} }
	public virtual Vector2 spr_0_offset { get { return Vector2.zero; } }
	public virtual float scale { get { return 1; } set {} }
	public virtual float scale_x { get { return 1; } set {} }
	public virtual float scale_y { get { return 1; } set {} }
	public virtual object tint { set {} }
	public virtual object alpha { set {} }
	public virtual void StartAlphaAnimation(float from, float to, float seconds) {}
	protected virtual int GetFlipSign() { return 1; }
	protected virtual int GetCustomSpriteIndex() { return -1; }
	public virtual exAtlas atlas { get { return null; } }
	public virtual Texture texture { get { return null; } }
	public virtual GJIsoLayerDescription layer { get { return null; } }
	protected virtual GJIsoObject cur_co { get { return null; } }
	public virtual GJIsoObjectRotation current_rot { get { return null; } }
	public virtual GJIsoObjectRotation GetCurrentRealRotation() { return current_rot; }

	// Animation
	protected virtual void OnAnimationChanged() {}
	protected virtual void ResetAnimation() {}
	protected virtual void UpdateAnimationFrames() {}
	public virtual bool PlayAnimation(string name) { return false; }
	public virtual void PlayAnimation() { PlayAnimation(string.Empty); }
	public virtual void PlayPhaseChangeAnimation(string phase_from, string phase_to) { PlayAnimation(phase_to); }

	// Bubble and text over the object
	protected virtual void InitBubble() {}
	public virtual void SetBubble(string spr_name) { SetBubble(spr_name, 0); }
	public virtual void SetBubble(string spr_name, float custom_z) {}
	public virtual Rect GetBubbleBoundingRect() { return new Rect(0, 0, 0, 0); }
	public virtual void UpdateBubblePos() {}
	public virtual Vector2 GetBubbleOffset() { return Vector2.zero; }
	public virtual Vector2 bubble_pos { get { return Vector2.zero; } }
	public virtual void SetText(string txt) {}

	// Particle effects
	protected virtual void UpdateEffectsPos() {}
	public virtual float GetParticlesZ() { return GetZ(); }
	public virtual void InstantiateParticleEffects(Vector2 coords) {}
	public virtual void InstantiateParticleEffects() { InstantiateParticleEffects(Vector2.zero); }
	public virtual void UpdateParticleEffectsPosition(float x, float y) {}
	public virtual void KillParticleEffects() {}

	// Taps
	public virtual void OnPreClick() { OnClick(); }
	public virtual void OnClick() { Click(); }
	public virtual void SetTendingMode(bool is_tending) {}
	public virtual void DoClickBounce() {}

	// Camera and tutorial
	public virtual void ScrollMapToMe(Boo.Lang.ICallable on_scroll_done_listener) {}
	public virtual void ScrollMapToMe() { ScrollMapToMe(null); }
	public virtual void ShowTutorialArrow() { ShowTutorialArrow(true); }
	public virtual void ShowTutorialArrow(bool hide_previous) { ShowTutorialArrow(hide_previous, Vector2.zero); }
	public virtual void ShowTutorialArrow(bool hide_previous, Vector2 force_coords) {}
	public virtual void HideTutorialArrow() {}

	// Drops: a dropped item flies to its target on the screen and is collected there
	protected virtual string spr_name_suffix { get { return string.Empty; } }
	protected virtual string GetSpriteName() { return string.Empty; }
	protected virtual int drop_object_type { get { return 0; } set {} }
	protected virtual float target_x { get { return 0; } }
	protected virtual float target_y { get { return 0; } }
	public virtual bool is_flying { get { return false; } }
	public virtual void Collect() {}
	protected virtual void OnDropStopped() {}
}
