/*
 * Holds a named, id-tagged list of animation elements for a scene. Create and SetParentScene push
 * the scene down to every element, while Clone makes a deep copy that has no scene attached.
 */
using UnityEngine;

[System.Serializable]
public class SOLRADORAnimation {

	[System.NonSerialized]
	static public string[] EASE_NAMES = { "Linear", "Ease in", "Ease out", "In/out"};

	public string name;
	public int id;
	
	public System.Collections.Generic.List<SOLRADORAnimationElement> objects;

	private SOLRADORScene scene;
	private string test_str;
	
	public SOLRADORAnimation() {
		name = string.Empty;
		objects = new System.Collections.Generic.List<SOLRADORAnimationElement>();
	}

	public static SOLRADORAnimation Create(SOLRADORScene scene) {
		SOLRADORAnimation a = new SOLRADORAnimation();
		a.SetParentScene(scene);
		// SetParentScene has already run on the new object even when a null scene makes this
		// return null.
		if(scene == null) {
			return null;
		}
		// The new id is checked against the scene's elements, not other animations; rerolls until
		// free, so the first random id is also tested.
		a.GenerateRandomID();
		while(scene.GetElementByID(a.id) != null) {
			a.GenerateRandomID();
        }
		return a;
	}

	public virtual SOLRADORAnimation Clone() {
		SOLRADORAnimation a = new SOLRADORAnimation();

		a.name = name;
		a.id = id;

		// Each element is cloned separately, and the copy has no scene, so SetParentScene must run
		// before names or elements resolve.
		foreach(SOLRADORAnimationElement e in CollectionViews.GetArray(objects)) {
			a.objects.Add(e.Clone());
		}

		return a;
	}

	protected virtual void GenerateRandomID() {
		// Unity's integer Range excludes its upper bound, so ids fall in 0 to 99999998.
		id = Random.Range(0, 99999999);
    }
	
	public virtual void SetParentScene (SOLRADORScene scene) {
		this.scene = scene;
		
		// Each element looks up its target again in the new scene.
		foreach(SOLRADORAnimationElement e in CollectionViews.GetArray(objects)) {
			e.SetParentScene(scene);
		}
	}
}
