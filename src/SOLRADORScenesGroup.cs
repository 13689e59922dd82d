/*
 * Groups scenes so they can share a layer and one clipping rectangle. When SetClipRect runs, it
 * creates a game object with an exClipping component and registers the planes of every scene
 * element with it. Scenes and sprites added later are registered at once, and each registered
 * plane is listed in planes so that Destroy can unregister it. Scenes and sprites added before any
 * clip rect are not clipped until SetClipRect runs.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using System;
[Serializable]
public class SOLRADORScenesGroup{
protected System.Collections.Generic.List<SOLRADORScene> items;
protected System.Collections.Generic.List<exPlane> planes;
protected Rect _cliprect;
protected bool _clipping;
public exClipping exclipping;
protected GameObject go;
public SOLRADORScenesGroup(){
items = new System.Collections.Generic.List<SOLRADORScene>();
planes = new System.Collections.Generic.List<exPlane>();
}
public virtual void Add(SOLRADORScene item) {
// Adding a scene again moves it to the end of the list instead of duplicating it.
if (items.Contains(item)) Remove(item);
items.Add(item);
if (this._clipping) AddSceneToClipping(item);
}
public virtual void Remove(SOLRADORScene item) {
// Only drops the scene from the list; its planes stay registered for clipping.
items.Remove(item);
}
public virtual void SetClipRect(Rect cliprect) {
this._clipping = true;
this._cliprect = cliprect;
// Each call creates a new clipping object; the top-left anchor makes the rect's x and y its
// top-left corner.
go = new GameObject("Clipping object");
exclipping = go.AddComponent<exClipping>() as exClipping;
if (exclipping == (null)) Debug.LogError("SOLRADORScenesGroup.SetClipRect error: exclipping is null (couldn\'t fint component?)"); else{
exclipping.anchor = exPlane.Anchor.TopLeft;
{
	var __groups0 = UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray(items));
	while (__groups0.MoveNext()) {
		SOLRADORScene scene = (SOLRADORScene)__groups0.Current;
		AddSceneToClipping(scene);
		UnityRuntimeServices.Update(__groups0, scene);
	}
}
exclipping.width = cliprect.width;
exclipping.height = cliprect.height;
Vector3 position = go.transform.position;
position.x = cliprect.x;
go.transform.position = position;
position = go.transform.position;
position.y = cliprect.y;
go.transform.position = position;
}
}
public virtual void ChangeClipRect(Rect cliprect) {
this._cliprect = cliprect;
// exclipping is used before the go check, so SetClipRect must already have run.
exclipping.width = cliprect.width;
exclipping.height = cliprect.height;
if (go == (null)) return;
Vector3 position = go.transform.position;
position.x = cliprect.x;
go.transform.position = position;
position = go.transform.position;
position.y = cliprect.y;
go.transform.position = position;
}
public virtual void Destroy() {
// A second Destroy returns here, because the first one sets planes to null.
if (RuntimeServices.EqualityOperator(planes, null)) return;
{
	var __groups0 = UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray(planes));
	while (__groups0.MoveNext()) {
	exPlane plane = (exPlane)__groups0.Current;
	exclipping.RemovePlane(plane);
	UnityRuntimeServices.Update(__groups0, plane);
}
}
// Without a clip rect there is no object to destroy, and the scenes stay in the list.
if (go == (null)) return;
exclipping.Clear();
planes = null;
items.Clear();
UnityEngine.Object.Destroy(go);
go = null;
}
public virtual void SetLayer(int layer_n) {
{
	var __groups0 = UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray(items));
	while (__groups0.MoveNext()) {
	SOLRADORScene item = (SOLRADORScene)__groups0.Current;
	item.SetLayer(layer_n);
	UnityRuntimeServices.Update(__groups0, item);
}
}
}
public virtual void RemoveSpriteFromClipping(exSprite spr) {
// Unregisters the sprite but leaves it in planes.
if (exclipping == (null)) Debug.LogError("SOLRADORScenesGroup.AddSpriteToClipping error: exclipping is null (strange)"); else exclipping.RemovePlane(spr);
}
public virtual void ReAddSpriteToClipping(exSprite spr) {
// Re-registers the sprite with the clipping component by removing it first and then adding it
// again.
RemoveSpriteFromClipping(spr);
AddSpriteToClipping(spr);
}
public virtual void AddSpriteToClipping(exSprite spr) {
// This does nothing before SetClipRect.
if (!this._clipping) return;
if (exclipping == (null)) Debug.LogError("SOLRADORScenesGroup.AddSpriteToClipping error: exclipping is null (strange)"); else if (RuntimeServices.EqualityOperator(planes, null)) Debug.LogError("SOLRADORScenesGroup.AddSpriteToClipping error: \'planes\' is null! (strange)"); else{
exPlane plane = spr as exPlane;
if (plane == (null)) Debug.LogError("SOLRADORScenesGroup.AddSpriteToClipping error: Sprite is not an exPlane! (strange), spr = " + (spr)); else{
exclipping.AddPlane(plane);
planes.Add(plane);
}
}
}
protected virtual void AddSceneToClipping(SOLRADORScene scene) {
if (!this._clipping) return;
if (exclipping == (null)) Debug.LogError("SOLRADORScenesGroup.AddSceneToClipping error: exclipping is null (strange)"); else{
{
	var __groups0 = UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray(scene.elements));
	while (__groups0.MoveNext()) {
		SOLRADORElement element = (SOLRADORElement)__groups0.Current;
		// Recreates the list after a Destroy has set it to null.
		if (RuntimeServices.EqualityOperator(planes, null)) planes = new System.Collections.Generic.List<exPlane>();
		// Elements without a plane are skipped and never clipped.
		if (RuntimeServices.EqualityOperator(element, null) || element.plane == (null)) continue;
		planes.Add(element.plane);
		UnityRuntimeServices.Update(__groups0, element);
		exclipping.AddPlane(element.plane);
		UnityRuntimeServices.Update(__groups0, element);
}
}
}
}
}
