/*
 * Positioned game entity with an id, coordinates, visibility, rotation, size and type list,
 * serialized to and from a colon-separated text code. Changing coordinates through x, y, MoveTo,
 * MoveBy and RoundCoordinates notifies GJGameEngine._me with the previous position. easy_x,
 * easy_y, IncrementX/Y and InitStartValues change the position silently. need_update_call keeps
 * the object's membership in GJGameEngine.object_need_update in step with its flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GJGameObject : object
{
	public int id;
	[SerializeField]
	public float _x;
	[SerializeField]
	public float _y;
	[SerializeField]
	protected bool _visible = true;
	[SerializeField]
	protected int _rotation = 0;
	public float size_x = 1;
	public float size_y = 1;
	public List<int> types = new List<int>();
	protected bool _is_clicked;
	public bool ignore_rules = false;
	public bool _need_update_call = true;
	[System.NonSerialized]
	public Vector3 _screen_coords = Vector3.zero;
	[System.NonSerialized]
	public bool smooth_update;

	/// <summary>
	/// Each setter reports the old value only for the axis it changes, and passes the current value
	/// for the other axis.
	/// </summary>
	public virtual float x { get{return _x;} set{float old = _x;_x = value;GJGameEngine._me.OnGameObjectMoved(this,old,this._y);} }
	public virtual float y { get{return _y;} set{float old = _y;_y = value;GJGameEngine._me.OnGameObjectMoved(this,this._x,old);} }
	public virtual bool visible { get{return _visible;} }
	public virtual int rotation { get{return _rotation;} }
	public virtual bool need_update_call
	{
		get { return _need_update_call; }
		set { 
				// Returning early on an unchanged value stops the object from being added to the
				// update list twice.
				if ( _need_update_call == value ) return;
				_need_update_call = value;
				if ( _need_update_call ) GJGameEngine.object_need_update.AddLast( this );
				else GJGameEngine.object_need_update.Remove( this );
			}
	}

	public virtual void SetVisible ( bool value ) { _visible = value; }
	public virtual void IncrementX () { _x += 1; }
	public virtual void IncrementY () { _y += 1; }
	public virtual float easy_x {
		get { return _x; }
		set { _x = value; }
	}

	public virtual float easy_y {
		get { return _y; }
		set { _y = value; }
	}
	public virtual void SetRotation(int value) { _rotation = value; }

	public virtual string ToGJCode () 
	{
		// For example, id 5 at (3,4), visible, rotation 1, size 1×1 gives "5:3:4:1:1:1:1:", ending
		// in a trailing colon.
		return id + ":" + _x + ":" + _y + ":" + (!_visible?"0":"1") + ":" + _rotation + ":" + size_x + ":" + size_y + ":";
	}

	public virtual void FromGJCode ( string s ) 
	{
		int i = 0;
		// Every piece is passed to the virtual FromGJCodeParameter along with its index; pieces
		// past index 6 are ignored by this class.
		foreach (string ss in new GJStringSplitter(s,':'))
		{
			FromGJCodeParameter(i,ss);
			i++;
		}
	}

	protected virtual void FromGJCodeParameter ( int param_n, string ss )
	{
		switch (param_n)
			{
			// int.Parse and float.Parse throw on a malformed piece, leaving any earlier fields
			// already overwritten.
			case 0: id = int.Parse(ss); break;
			case 1: _x = float.Parse(ss); break;
			case 2: _y = float.Parse(ss); break;
			// Any value other than "1" makes the object hidden.
			case 3: _visible = (ss=="1"); break;
			case 4: _rotation = int.Parse(ss); break;
			case 5: size_x = float.Parse(ss); break;
			case 6: size_y = float.Parse(ss); break;
			}
	}

	/// <summary>
	/// Passing the current position as the old one triggers the move notification without actually
	/// moving the object.
	/// </summary>
	public virtual void Redraw () { GJGameEngine._me.OnGameObjectMoved( this, _x,_y );}
	public virtual void RoundCoordinates () { MoveTo( Mathf.Round(_x), Mathf.Round(_y) ); }
	public virtual void MoveTo (float x, float y) { float old_x = _x; float old_y = _y; _x = x; _y = y; GJGameEngine._me.OnGameObjectMoved(this,old_x,old_y);}
	public virtual void MoveBy (float dx, float dy) { float old_x = _x; float old_y = _y;  _x+=dx; _y+=dy; GJGameEngine._me.OnGameObjectMoved(this,old_x,old_y);}
	/// <summary>
	/// The fields are written directly, so no move notification fires.
	/// </summary>
	public virtual void InitStartValues ( int id, int x, int y, int rotation ) { _x = x; _y = y; this.id = id;  SetRotation ( rotation ); }
	/// <summary>
	/// The caller's list is stored by reference, so later changes to it show up here.
	/// </summary>
	public virtual void InitGETypes( List<int> ttypes ) { types = ttypes; }

	public virtual bool is_clicked { get { return this._is_clicked; } }
	public virtual void UnClick () { this._is_clicked = false; }
	public virtual void Click () { this._is_clicked = true; }
	public virtual void Update () {}

}
