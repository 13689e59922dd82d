/*
 * Describes one animated step: which scene element moves, by what offsets, over what time and
 * delay, and with which easing. The target element is looked up by element_id when a scene is
 * attached, and the result is cached for the element property.
 */
using UnityEngine;

[System.Serializable]
public class SOLRADORAnimationElement {

	private const int EASE_LINEAR = 0;
	private const int EASE_INOUT = 3;
	
	public int id;
	/// <summary>
	/// id of element animated
	/// </summary>
	public int element_id;

	//delta values for position
	public int dx0;
	public int dy0;
	public int dx;
	public int dy;
	public float time;
	//type of tween
	public int tween;
	//additional tween params
	public float tween_param;
	public float delay;
	public int alpha_fade;

	/// <summary>
	/// Filled only by SetParentScene and not refreshed when element_id changes, which is why
	/// CreateFromElement attaches the scene again after setting the id.
	/// </summary>
	protected SOLRADORElement _element;
	
	private SOLRADORScene scene;
	
	public SOLRADORAnimationElement() {
		time = 1.0f;
		tween_param = 1;
	}
	
	public static SOLRADORAnimationElement Create(SOLRADORScene scene) {
		SOLRADORAnimationElement a = new SOLRADORAnimationElement();
		a.SetParentScene(scene);
		
		return a;
	}

	public virtual SOLRADORAnimationElement Clone() {
		// Copies data fields only; the copy has no scene or cached element until SetParentScene is
		// called on it.
		SOLRADORAnimationElement a = new SOLRADORAnimationElement();
		a.id = id;
		a.element_id = element_id;
		a.dx0 = dx0;
		a.dy0 = dy0;
		a.dx = dx;
		a.dy = dy;
		a.time = time;
		a.tween = tween;
		a.tween_param = tween_param;
		a.delay = delay;
		a.alpha_fade = alpha_fade;
		return a;
	}

	public static SOLRADORAnimationElement CreateFromElement(SOLRADORScene scene, int element_id) {
		SOLRADORAnimationElement a = Create(scene);
		a.element_id = element_id;
		a.SetParentScene(scene);
		return a;
	}

	public virtual string name {
		get {
			if(scene == null) {
				return "[null scene]";
			}

			SOLRADORElement el = scene.GetElementByID(element_id);
			// A missing element falls back to the placeholder name.
			return el != null ? el.name : "[animation element]";
        }
	}

	public virtual void SetParentScene(SOLRADORScene scene) {
		// A null scene logs an error and leaves the previous scene and cached element as they
		// were.
		if(scene == null) {
			Debug.LogError("SetParentScene(null)");
			return;
		} else {
			this.scene = scene;
			this._element = scene.GetElementByID(element_id);
		}
	}

	public virtual SOLRADORElement element {
		get { return _element;}
	}

	public virtual bool is_easing_param_used {
		// This is true for every tween value except 0 and 3, so of the four named eases only 1
		// (Ease in) and 2 (Ease out) read tween_param.
		get {return (tween != EASE_LINEAR && tween != EASE_INOUT);}
	}
}
