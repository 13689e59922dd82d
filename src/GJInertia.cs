/*
 * Models a one-dimensional scroll value that keeps moving after a drag and slows down, with
 * optional bounds, wrap-around and snapping. Setting pos records a per-set speed, and Kick,
 * KickToPos or KickPosDiff start a fling. Update, called once per frame, multiplies speed by decay
 * and moves pos until speed drops below stopped_theshold. Positions past a bound are pulled
 * halfway back each step, and a nonzero cycle wraps pos into plus or minus half a cycle. With a
 * quant set, Update then slides pos by _quant_span_speed per call onto a multiple of quant.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GJInertia
{
	/// <summary>
	/// Sentinel marking unset bounds and an unset previous position.
	/// </summary>
	protected static float POS_NOT_DEFINED = 999999.1f;

	protected float _pos, _speed, _quant;

    protected float _cycle = 0f;
	protected float _prev_pos = POS_NOT_DEFINED;
	protected float _max = POS_NOT_DEFINED;
	protected float _min = POS_NOT_DEFINED;
	protected float _decay = 0.9f;
	protected float stopped_theshold = 0.2f;
	protected float _quant_span_speed = 3f;

	private bool spanning = false;
	private int span_sign = 0;

	public GJInertia(float stopped_theshold)
	{
		this.stopped_theshold = stopped_theshold;
	}

	public GJInertia()
	{
	}

	public void SetQuant(float quant, float span_speed)
	{
		_quant = quant;
		_quant_span_speed = span_speed;
	}

	public void SetQuant(float quant)
	{
		_quant = quant;
	}
    public void SetCycle(float cycle)
    {
        _cycle = cycle;
    }
	
	public void SetRange(float min, float max)
	{
		_max = max;
		_min = min;
		_pos = min;
		_speed = 0;
	}

	public void SetRangeNoPosChange(float min, float max)
	{
		_max = max;
		_min = min;
		_speed = 0;
	}

	public Vector2 GetRange()
	{
		return new Vector2(_min, _max);
	}

	public void SetRangeAndPos(float min, float max, float def_pos)
	{
		SetRange(min, max);
		_pos = def_pos;
	}
	
	public float decay
	{
		get{return _decay;}
		set{_decay = value;}
	}

	public float speed
	{
		get{return _speed;}
	}

	public void SpeedDown(int k)
	{
		_speed *= Mathf.Pow(_decay,k);
	}

	/// <summary>
	/// Wraps pos into the range of minus to plus half a cycle: cycle 360 turns 200 into -160.
	/// prev_pos follows so the next pos assignment does not read the wrap as speed.
	/// </summary>
	protected void FixPositionCycle()
	{
		if(_cycle==0)
			return;

		bool used = false;
        while (_pos < -_cycle/2)
        {
			_pos += _cycle;
			used = true;
		}
        while (_pos > _cycle/2)
        {
			_pos -= _cycle;
			used = true;
		}

		if (used)
			_prev_pos = _pos;
	}

	/// <summary>
	/// Overshoot past a bound is halved each call, with a unit speed pointing back in: max 100 and
	/// pos 110 give pos 105 and speed -1. Once overshoot is under 2, pos sits on the bound and
	/// speed is zero.
	/// </summary>
	protected void FixPosition()
	{
		float delta;

		if (_max != POS_NOT_DEFINED && _pos > _max)
		{
			_speed = -1; 
			delta = _pos - _max;
			if (Mathf.Abs(delta) < 2)
			{
				delta = 0;
				_speed = 0;
			}
			_pos = (_max + delta/ 2);
		}


		if (_min != POS_NOT_DEFINED && _pos < _min)
		{
			_speed = 1; 
			delta = _min - _pos;
			if (Mathf.Abs(delta) < 2)
			{
				delta = 0;
				_speed = 0;
			}
			_pos =(_min - delta / 2);
		}
		FixPositionCycle();
	}

	/// <summary>
	/// Starts snapping only when the value is already at rest.
	/// </summary>
	public void MouseUp()
	{
		if (_speed == 0 && _quant != 0)
		{
			spanning = true;
		}
	}

	/// <summary>
	/// Returns true while pos changed or snapping is under way, and false when there is nothing to
	/// do. In snap mode pos moves span_sign * _quant_span_speed per call and locks onto the
	/// multiple once within 5 units.
	/// </summary>
	public bool Update()
	{
		if (spanning && _quant != 0)
		{
			if (span_sign != 0)
			{
				
				spanning = true;
				
				float n = Mathf.Round(_pos / _quant);
				float delta = n * _quant - _pos;
				if (Mathf.Abs(delta) < 5)
				{
					span_sign = 0;
					_pos = (n * _quant);
					return true;
				}
				
				_pos += span_sign * _quant_span_speed;
				FixPosition();
				
				delta = n * _quant - _pos;
				if (Mathf.Abs(delta) < 5)
				{
					span_sign = 0;
					_pos = (n * _quant);
				}
				
				return true;
			}
			else
			{
				return false;
			}
		}
		
		if (_speed == 0)
		{
			return false;
		}
		
		_speed *= _decay;

		// Below the threshold motion ends and the snapping direction is computed.
		if (Mathf.Abs(_speed) < stopped_theshold)
		{
			_speed = 0;
			FixPosition();
			spanning = true;
			CalculateSpanSign();
			return true;
		}
		_pos += _speed;
		FixPosition();
		
		CalculateSpanSign();
		
		return true;
	}


	public void KickToPos(float pos)
	{
		KickPosDiff(pos - _pos);
	}

	public void KickPosDiff(float dpos)
	{
		spanning = false;
		// Speed is proportional to the distance. With decay 0.9 and threshold 0.2 the factor is
		// log10(0.9) / -0.8 / 2, about 0.0286, so dpos 100 gives a speed of about 2.86.
		_speed = dpos  * Mathf.Log10(decay)/ (stopped_theshold - 1)/2f;
        Debug.Log("KickPosDiff(" + dpos + ")");
	}

	public void Kick(float force)
	{
		spanning = false;
		_speed = force;
	}

	/// <summary>
	/// Sign toward the nearer multiple of quant: quant 100 and pos 130 give -1. On an exact
	/// multiple, floor equals ceil and the sign is 0.
	/// </summary>
	private void CalculateSpanSign()
	{
		if (_quant != 0)
		{
			int n1 = (int)(Mathf.Floor (_pos / _quant) * _quant);
			int n2 = (int)(Mathf.Ceil (_pos / _quant) * _quant);
			span_sign = Mathf.Abs(_pos - n1) < Mathf.Abs(n2 - _pos) ? -1 : 1;
			if (n1 == n2) span_sign = 0;
		}
	}
	


	public float pos
	{
		get{return _pos;}
		// Each assignment sets speed to the change since the previous value, so the last drag step
		// becomes the fling speed; the first assignment yields zero speed.
		set
		{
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

	/// <summary>
	/// Sets pos and clears both speed and the previous position, so nothing moves afterwards.
	/// </summary>
	public void SetPosImmidiate(float value)
	{
		pos = value;
		_speed = 0;
		_prev_pos = value;
	}

}
