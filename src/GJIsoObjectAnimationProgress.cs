/*
 * Per-instance playback state for one animation. Init binds the animation and calls Reset, which
 * builds a position, a frame index and an end flag for each layer. Step then advances all layers
 * in fixed quanta of real time. A frame lasts its `time` in quanta. When a layer passes its last
 * frame it wraps to 0 and sets its end flag, and IsReachedEnd combines those flags across layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GJIsoObjectAnimationProgress : object
{
	[System.NonSerialized]
	public static float quant = 0.033333335f;
	public List<int> layer_update_to = new List<int>();
	public List<int> layer_frame = new List<int>();
	private List<int> layer_pos = new List<int>();
	public bool playing = true;
	public bool is_anim;
	public List<bool> layer_reached_end = new List<bool>();
	public bool do_play_anim_after_end;
	private GJIsoObjectAnimation anim;
	private float last_time;

	public virtual void Init(GJIsoObjectAnimation animation)
	{
		anim = animation;
		// Follow-up play is switched on only when a follow-up name is set, and this overwrites the
		// flag stored on the animation itself.
		anim.do_play_after_end = anim.play_after_end != string.Empty;
		do_play_anim_after_end = anim.do_play_after_end;
		Reset();
	}

	public virtual bool Step()
	{
		// Nothing advances for a static animation (is_anim false), a paused one, or a zero quant.
		if (playing == false || is_anim == false || quant == 0) return false;
		float time = Time.realtimeSinceStartup  - last_time;
		// Catch-up is capped at five ticks per call, so after a long stall the animation skips
		// ahead at most five quanta.
		int max_steps = 5;
		bool step_exec = false;
		while (time >= quant)
		{
		// last_time is set to now rather than advanced by one quant, so time left over after the
		// loop is discarded.
		last_time = Time.realtimeSinceStartup;
		step_exec = true;
		int frames_count = anim.layers.Count;
		for (int i = 0; i < frames_count; i++)
		{
			GJIsoObjectLayer l = anim.layers[i];
			int pos = layer_pos[i]+1;
			layer_pos[i] = pos;
			int frame_i = layer_frame[i];
			GJIsoObjectFrame f = l.frames[frame_i];
			// Fraction of the current frame that has elapsed; for example pos 2 of time 4 gives
			// 0.5. GetAlpha reads this value.
			f.cur_anim_percent = pos*1f/f.time;
			int new_layer_frame = -1;
			if (pos >= f.time)
			{
			layer_pos[i] = 0;
			frame_i++;
			if (frame_i >= l.frames.Count)
				{
				frame_i = 0;
				layer_reached_end[i] = true;
				}
			layer_frame[i] = frame_i;
			l.frames[frame_i].cur_anim_percent = 0;
			new_layer_frame = frame_i;
			}
			// Stores the new frame index for a layer that changed frame on this tick, and -1 for
			// one that did not.
			if (layer_update_to.Count > i) layer_update_to[i] = new_layer_frame;
		}
		time -= quant;
		if (--max_steps <= 0) break;
		}
		return step_exec;
	}

	public virtual void SetTimeQuant(float q)
	{
		quant = q;
	}

	public virtual void Reset()
	{
		layer_pos.Clear();
		layer_frame.Clear();
		layer_reached_end.Clear();
		is_anim = false;
		for (int i = 0; i < anim.layers.Count; i++)
		{
		layer_pos.Add(0);
		layer_frame.Add(0);
		layer_reached_end.Add(false);
		layer_update_to.Add(-1);
		if (i >= anim.layers.Count) break;
		// A layer counts as animated if it has several frames, or a single frame lasting more than
		// one quant. Only the first such layer is checked for a random start frame.
		if ( is_anim == false )
			if (anim.layers[i].frames.Count > 1 || (anim.layers[i].frames.Count == 1 && anim.layers[i].frames[0].time > 1) )
			{
				is_anim = true;
				if (anim.layers[i].random_start) layer_frame[layer_frame.Count-1] = UnityEngine.Random.Range(0,anim.layers[i].frames.Count-1);
			}
		}
		// Restarting the clock here means the first Step waits a full quant.
		last_time = Time.realtimeSinceStartup;
	}

	public virtual bool IsReachedEnd()
	{
		int c = layer_reached_end.Count;
		// With several layers the end counts as reached only after every layer has wrapped at
		// least once; with no layers it is false.
		if (c == 1 ) return layer_reached_end[0];
		else if ( c == 0 ) return false;
		else
		{
		bool r = true;
		for (int i = 0; i < c; i++)
			{
			if (r) { r = layer_reached_end[i]; }
			}
		return r;
		}
	}

	public virtual GJIsoObjectAnimation anim_link { get { return anim; } }

}
