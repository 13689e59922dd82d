/*
 * Keeps the most recently constructed instance in a static field and lazily finds and caches its
 * exSprite component.
 */
using UnityEngine;
using System;
[Serializable]
public class GJEditorSpritePreview : MonoBehaviour {
[System.NonSerialized]
public static GJEditorSpritePreview me;
protected exSprite _spr;
public GJEditorSpritePreview(){
me = this;
}
public virtual exSprite spr {
get {
return _spr != (null) ? _spr : ((_spr = gameObject.GetComponent("exSprite") as exSprite));
}
}
protected virtual void Init() {
}
}
