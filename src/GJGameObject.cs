/*
 * A positioned, rotatable game object that reports its moves to the engine and saves and loads its
 * state as a colon-separated text code. Moves made through x, y, MoveTo, MoveBy and Redraw go
 * through GJGameEngine._me, which passes them to the screen engine, so an engine must exist first.
 * The need_update_call flag keeps the object's place in the engine's update lists in step with its
 * value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[Serializable]
public class GJGameObject
{
	public int id;
	
	[SerializeField]
	public float _x;
	[SerializeField]
	public float _y;
	[SerializeField]
	protected int _rotation;
	
	public float size_x = 1;
	public float size_y = 1;
	
	protected bool _is_clicked;
	
	public List<int> types = new List<int>();
	
	public bool ignore_rules = false;
	
	[NonSerialized]
	public bool smooth_update;

	[SerializeField]
	protected bool _visible = true;
	
	[NonSerialized]
	public Vector3 _screen_coords = Vector3.zero;
	
	public bool visible
	{
		get
		{
			return _visible;
		}
	}
	
	public int rotation
	{
		get { return _rotation; }
	}
	
	
	public bool _need_update_call = true;
	
	public bool need_update_call
	{
		get
		{
			return _need_update_call;
		}
		// Adds to or removes from the smooth list when smooth_update is set, else the regular one.
		set
		{
			// The early return stops a repeated set from adding the object to a list twice.
			if(_need_update_call == value)
				return;
			
			_need_update_call = value;
			
			LinkedList<GJGameObject> list = smooth_update ? GJGameEngine.object_need_smooth_update : GJGameEngine.object_need_update;
			if(_need_update_call)
				list.AddLast(this);
			else
				list.Remove(this);
		}
	}
	
	public virtual void SetVisible(bool value)
	{
		_visible = value;
	}
	
	
	public float x
	{
		get
		{
			return _x;
		}
		set
		{
			float old_x = _x;
			_x = value;
			
			// Sends the old x with the current y, so the receiver learns where the object was
			// before this change.
			GJGameEngine._me.OnGameObjectMoved(this, old_x, _y);
		}
	}
	
	
	public float y
	{
		get
		{
			return _y;
		}
		set
		{
			float old_y = _y;
			_y = value;
			
			GJGameEngine._me.OnGameObjectMoved(this, _x, old_y);
		}
	}
	
	/// <summary>
	/// These and the easy_ setters send no move notice, so the screen is not told until Redraw or
	/// another move.
	/// </summary>
	public void IncrementX()
	{
		_x++;
	}
	
	public void IncrementY()
	{
		_y++;
	}
	
	public float easy_y
	{
		get
		{
			return _y;
		}
		set
		{
			_y = value;
		}
	}
	
	public float easy_x
	{
		get
		{
			return _x;
		}
		set
		{
			_x = value;
		}
	}
	
	public virtual void SetRotation(int value)
	{
		_rotation = value;
	}
	
	/// <summary>
	/// Writes seven fields, each followed by ':'. For example, id 5 at (2.5, 3), visible, rotation
	/// 0 and size 1 by 1 gives 5:2.5:3:1:0:1:1: under a culture that uses '.' for decimals.
	/// </summary>
	public virtual void ToGJCode(StringBuilder sb)
	{
		sb.Append(id);
		sb.Append(':');
		
		sb.Append(_x);
		sb.Append(':');
		
		sb.Append(_y);
		sb.Append(':');
		
		sb.Append((_visible)?('1'):('0'));
		sb.Append(':');
		
		sb.Append(_rotation);
		sb.Append(':');
		
		sb.Append(size_x);
		sb.Append(':');
		
		sb.Append(size_y);
		sb.Append(':');
	}
	
	public virtual void FromGJCode(string s)
	{
		int n = 0;
		// The splitter yields one reused builder; each segment is read as a string when passed on.
		foreach(GJStringBuilder ss in new GJStringSplitter(s, ':'))
		{
			FromGJCodeParameter(n, ss);
			n++;
		}
	}
	
	/// <summary>
	/// Indices follow the order ToGJCode writes. Any index past 6 is ignored here, which leaves
	/// room for overrides, and a visibility value other than "1" means hidden.
	/// </summary>
	protected virtual void FromGJCodeParameter(int param_n, string ss)
	{
		switch(param_n)
		{
			case 0:
				id = int.Parse(ss);
				break;
			case 1:	
				_x = float.Parse(ss);
				break;
			case 2:
				_y = float.Parse(ss);
				break;
			case 3:
				_visible = ss == "1";
				break;
			case 4:
				_rotation = int.Parse(ss);
				break;
			case 5:
				size_x = float.Parse(ss);
				break;				
			case 6:
				size_y = float.Parse(ss);
				break;
		}
	}
	
	public virtual void Redraw()
	{
		GJGameEngine._me.OnGameObjectMoved(this, _x, _y);
	}
	
	public void RoundCoordinates()
	{
		MoveTo(UnityEngine.Mathf.Round(_x), UnityEngine.Mathf.Round(_y));
	}
	
	public virtual void MoveTo(float x, float y)
	{
		float old_x = _x;
		float old_y = _y;
		
		_x = x;
		_y = y;
		
		GJGameEngine._me.OnGameObjectMoved(this, old_x, old_y);
	}
	
	public void MoveBy(float dx, float dy)
	{
		float old_x = _x;
		float old_y = _y;
		
		_x += dx;
		_y += dy;
		
		GJGameEngine._me.OnGameObjectMoved(this, old_x, old_y);
	}
	
	/// <summary>
	/// Sets the coordinates without a move notice, and routes rotation through the virtual
	/// SetRotation so overrides see it.
	/// </summary>
	public void InitStartValues(int id, int x, int y, int rotation)
	{
		this.id = id;
		
		_x = x;
		_y = y;
	
		SetRotation(rotation);
	}
	
	
	public void InitGETypes(List<int> ttypes)
	{
		types = ttypes;		
	}
	
	public bool is_clicked
	{
		get
		{
			return _is_clicked;
		}
	}
	
	public virtual void UnClick()
	{
		_is_clicked = false;
	}
	
	public virtual void Click()
	{
		_is_clicked = true;
	}
	
	public virtual void Update()
	{
	}
}
