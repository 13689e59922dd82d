/*
 * Models a scrolling value along one axis. A kick or a drag gives it speed, and each `Update` call
 * multiplies that speed by `decay` until it drops below a threshold. Overshooting `min` or `max`
 * halves the excess, with a one-unit-per-call speed back toward the bound. An optional cycle wraps
 * the position. An optional quant then glides it to the nearest multiple once motion stops.
 * `Update` is meant to be called once per step and returns whether it did anything.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class GJInertia
{
	[NonSerialized]
	protected static float POS_NOT_DEFINED = 999999.1f;
	protected float _prev_pos;
	protected float _pos;
	protected float _max;
	protected float _min;
	protected float _decay;
	protected float _speed;
	protected float stopped_theshold;
	protected float _quant;
	protected float _quant_span_speed;
	protected float _cycle;
	
	private bool spanning;
	
	private int span_sign;
	
	public virtual void SetQuant(float quant, float span_speed)
	{
		_quant = quant;
		_quant_span_speed = span_speed;
	}

	public virtual void SetQuant(float quant)
	{
		_quant = quant;
	}

	public virtual void SetCycle(float cycle)
	{
		_cycle = cycle;
	}

	public virtual void SetRange(float min, float max)
	{
		_max = max;
		_min = min;
		_pos = min;
		_speed = 0;
	}

	public virtual void SetRangeNoPosChange(float min, float max)
	{
		_max = max;
		_min = min;
		_speed = 0;
	}

	public virtual Vector2 GetRange()
	{
		return new Vector2(_min, _max);
	}

	public virtual void SetRangeAndPos(float min, float max, float def_pos)
	{
		SetRange(min, max);
		_pos = def_pos;
	}
	
	public virtual float decay
	{
		get
		{
			return _decay;
		}
		set
		{
			_decay = value;
		}
	}
	
	public virtual float speed
	{
		get
		{
			return _speed;
		}
	}
	
	public virtual void SpeedDown( int k )
	{
		// For example, decay 0.9 and k 2 multiply speed by 0.81.
		_speed *= Mathf.Pow(_decay, k);
	}

	public GJInertia( float stopped_theshold )
	{
		_prev_pos = POS_NOT_DEFINED;
		_max = POS_NOT_DEFINED;
		_min = POS_NOT_DEFINED;
		_decay = 0.9f;
		this.stopped_theshold = 0.2f;
		_quant_span_speed = 3;

		// Overrides the default 0.2 assigned just above.
		this.stopped_theshold = stopped_theshold;
	}
	public GJInertia()
	{
		_prev_pos = POS_NOT_DEFINED;
		_max = POS_NOT_DEFINED;
		_min = POS_NOT_DEFINED;
		_decay = 0.9f;
		stopped_theshold = 0.2f;
		_quant_span_speed = 3;
	}
	
	protected virtual void FixPositionCycle()
	{
		if (_cycle == 0)
		{
			return;
		}

		bool was_fixed = false;

		// Wraps into [-cycle/2, cycle/2]. For example, cycle 360 and pos 200 give -160. Resetting
		// `_prev_pos` makes the `pos` setter derive zero speed instead of a jump of a whole cycle.
		while (_pos < -_cycle / 2)
		{
			_pos += _cycle;
			was_fixed = true;
		}
		while (_pos > _cycle / 2)
		{
			_pos -= _cycle;
			was_fixed = true;
		}
		if (was_fixed) _prev_pos = _pos;
	}
	
	protected virtual void FixPosition()
	{
		float dpos = new float();
		// For example, max 100 and pos 110 give an excess of 10, so pos becomes 105 and speed -1.
		// An excess under 2 snaps exactly onto the bound and stops.
		if (_max != POS_NOT_DEFINED && _pos > _max)
		{
			_speed = -1;
			dpos = _pos - _max;
			if (Mathf.Abs(dpos) < 2)
			{
				dpos = 0;
				_speed = 0;
			}
			_pos = _max + dpos / 0x2;
		}
		if (_min != POS_NOT_DEFINED && _pos < _min)
		{
			_speed = 1;
			dpos = _min - _pos;
			if (Mathf.Abs(dpos) < 2)
			{
				dpos = 0;
				_speed = 0;
			}
			_pos = _min - dpos / 0x2;
		}
		FixPositionCycle();
	}
	
	public virtual void MouseUp()
	{
		if (this.speed == 0 && _quant != 0)
		{
			spanning = true;
		}
	}
	
	public virtual bool Update()
	{
		// Snapping phase: moves `_quant_span_speed` units per call in `span_sign`'s direction
		// toward the rounded multiple. It lands exactly on the multiple once within 5 units. It
		// returns false once `span_sign` is 0.
		if (spanning && _quant != 0)
		{
			if (span_sign != 0)
			{
				spanning = true;
				float q = Mathf.Round(_pos / _quant);
				float d = q * _quant - _pos;
				if (Mathf.Abs(d) < 5)
				{
					span_sign = 0;
					_pos = q * _quant;
				}
				else
				{
					_pos += span_sign * _quant_span_speed;
					FixPosition();
					d = q * _quant - _pos;
					if (Mathf.Abs(d) < 5)
					{
						span_sign = 0;
						_pos = q * _quant;
					}
				}
				return true;
			}
			return false;
		}
		else if (speed == 0)
		{
			return false;
		}
		else
		{
			// Speed is decayed before it is applied, so the first step after `Kick(10)` with decay
			// 0.9 moves 9 units.
			_speed *= _decay;
			if (Mathf.Abs(_speed) < stopped_theshold)
			{
				_speed = 0;
				FixPosition();
				spanning = true;
				CalculateSpanSign();
				return true;
			}
			else
			{
				_pos += _speed;
				FixPosition();
				CalculateSpanSign();
				return true;
			}
		}
	}
	
	public virtual void KickToPos( float pos )
	{
		KickPosDiff(pos - _pos);
	}
	
	public virtual void KickPosDiff( float dpos )
	{
		spanning = false;
		// For example, decay 0.9, threshold 0.2 and dpos 100 give 100 × -0.0458 / -0.8 / 2 ≈ 2.86.
		_speed = (((dpos * Mathf.Log10(decay)) / (stopped_theshold - 1)) / 0x2);
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition("KickPosDiff(", dpos), ")"));
	}
	
	public virtual void Kick( float force )
	{
		spanning = false;
		_speed = force;
	}

	private void CalculateSpanSign()
	{
		if (_quant != 0)
		{
			int floor_pos = (int)(Mathf.Floor(_pos / _quant) * _quant);
			int ceil_pos = (int)(Mathf.Ceil(_pos / _quant) * _quant);
			// For example, quant 50 and pos 130 give floor 100 and ceil 150. Since 30 ≥ 20, the
			// sign is +1, toward 150. A position already on a multiple gets 0.
			span_sign = ((Mathf.Abs((_pos - floor_pos)) >= Mathf.Abs((ceil_pos - _pos))) ? 1 : -1);
			if (floor_pos == ceil_pos)
			{
				span_sign = 0;
			}
		}
	}
	
	public virtual float pos
	{
		get
		{
			return _pos;
		}
		set
		{
			// The first assignment sets prev to the new value, giving zero speed. Later
			// assignments make speed the difference from the old position, so a drag leaves its
			// last per-call motion as momentum.
			if (_prev_pos == POS_NOT_DEFINED)
			{
				_prev_pos = value;
			}
			else
			{
				_prev_pos = _pos;
			}
			_pos = value;
			FixPositionCycle();
			_speed = _pos - _prev_pos;
			spanning = false;
			CalculateSpanSign();
		}
	}

	public virtual void SetPosImmidiate(float value)
	{
		pos = value;
		// Clears the speed and previous position that the setter derived, so no motion carries
		// over.
		_speed = 0;
		_prev_pos = value;
	}
}
