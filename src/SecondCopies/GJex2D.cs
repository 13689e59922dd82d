/*
 * Builds a named GameObject carrying an exSprite, anchored mid-center, with shadows off and its
 * renderer starting hidden.
 */
using System;
using UnityEngine;

[Serializable]
public class GJex2D
{
    public static GameObject CreateEx2DSprite(string name)
    {
        var go = new GameObject(name);
        var sprite = go.AddComponent<exSprite>();
        var mr = go.GetComponent<MeshRenderer>();
        mr.castShadows = mr.receiveShadows = false;
        sprite.anchor = exPlane.Anchor.MidCenter;
        go.renderer.enabled = false;
        return go;
    }
}
