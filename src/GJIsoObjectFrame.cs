/*
 * One animation frame: a texture reference, an offset, a duration in quanta and an alpha fade. The
 * texture object is runtime-only, while its name and path are serialized. Setting the texture also
 * updates the name, and ResetTexture drops the object but keeps the name and path.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GJIsoObjectFrame : object
{
	[System.NonSerialized]
	private Texture _texture;
	public string _texture_name;
	public string _texture_path;
	public int x;
	public int y;
	public float time = 1;
	public float alpha_start = 1;
	public float alpha_end = 1;
	public int cycles = 1;
	[System.NonSerialized]
	public int spr_index = -1;
	[System.NonSerialized]
	public tk2dSpriteCollectionData spr_atlas;
	[System.NonSerialized]
	public float cur_anim_percent;

	public virtual string texture_name { get { return this._texture_name; } }
	public virtual string texture_path { get { return this._texture_path; } set { this._texture_path = value; } }
	public virtual Texture texture {
		get { return this._texture; }
		set { 
			_texture = value;
			// A null texture stores an empty name.
			_texture_name = value != null ? value.name : string.Empty;
		}
	}

	public virtual GJIsoObjectFrame Clone(){
		// The copy shares spr_atlas and keeps the texture name and path, but leaves the loaded
		// texture object unset.
		GJIsoObjectFrame f = new GJIsoObjectFrame();
		f._texture_name =  this._texture_name;
		f._texture_path = this._texture_path;
		f.alpha_end = alpha_end;
		f.alpha_start = alpha_start;
		f.cur_anim_percent = cur_anim_percent;
		f.spr_atlas = spr_atlas;
		f.spr_index = spr_index;
		f.time = time;
		f.x = x;
		f.y = y;
		
		return f;
		
	}

	public virtual void ResetTexture ()
	{
		_texture = null;
	}

	public virtual float GetAlpha()
	{
		// When alpha is constant the value is returned directly, without the tween call; otherwise
		// it is tweened from alpha_start to alpha_end by cur_anim_percent.
		return this.alpha_start != this.alpha_end ? GJTween.GetLinearTween(this.alpha_start,this.alpha_end,this.cur_anim_percent) : (this.alpha_end);
	}

}
