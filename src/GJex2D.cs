/*
 * Builds sprite objects by instantiating one of two prefabs held by MainGame.me and calling Init
 * on the new GJSprite before returning it.
 */
using UnityEngine;

[System.Serializable]
public class GJex2D {
	[System.NonSerialized]
	public static GJSprite last_gjsprite;

	public static GJSpriteStruct CreateEx2DSprite(string name) {
		GJSpriteStruct res = new GJSpriteStruct();
		GJSprite gj = GJSprite.Instantiate(MainGame.me.ex2d_sprite_prefab) as GJSprite;
		gj.name = name;
		res.go = gj.gameObject;
		// The exSprite is stored on both the returned struct and the sprite before Init runs.
		res.spr = gj.ex_spr = gj.GetComponent<exSprite>();
		gj.Init();
		return res;
	}

	public static GJSprite CreateTK2DSprite(string name) {
		GJSprite gj = GJSprite.Instantiate(MainGame.me.tk2d_sprite_prefab) as GJSprite;
		gj.Init();

		return gj;
	}
}
