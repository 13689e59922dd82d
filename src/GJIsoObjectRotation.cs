/*
 * Visual and interaction data for one rotation of an object: animations, particle effects, hit
 * polygons and a 3×3 occupancy grid. In memory the grid is a bool[,], but it is persisted as a
 * nine-character string holding '+' or ' ' per cell. The data_grid getter decodes it lazily
 * through DeserializeDataGrid, and SetDataGrid re-encodes the whole string after every single
 * write.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class GJIsoObjectRotation : object
{
	public int offset_x;
	public int offset_y;
	public List<GJParticleEffectDescription> particle_fx = new List<GJParticleEffectDescription>();
	public Vector2 bubble_pos = Vector2.zero;
	public List<GJIsoObjectAnimation> anim = new List<GJIsoObjectAnimation>();
	public List<GJPolygon> hitzone_polygons = new List<GJPolygon>();
	public Vector2 road_connection = new Vector2(100500,100500);
	[System.NonSerialized]
	public bool[,] _data_grid;
	/// <summary>
	/// The default is nine unset cells, in the same format SerializeDataGrid writes.
	/// </summary>
	public string data_grid_ser = "         ";

	private void SerializeDataGrid()
	{
		data_grid_ser = string.Empty;
		// Rows run by y, so cell (i,j) lands at index j*3+i; for example (2,1) is character 5.
		for (int j = 0; j < 3; j++)
			for (int i = 0; i < 3; i++) data_grid_ser += _data_grid[i,j] ? "+" : " ";
	}
	public virtual bool[,] data_grid {get { if ( _data_grid != null ) return _data_grid; DeserializeDataGrid(); return _data_grid; } }
	public virtual void SetDataGrid(int x, int y, bool val) {if (_data_grid == null) DeserializeDataGrid(); _data_grid[x,y] = val; SerializeDataGrid();}
	public virtual Texture texture
	{ get
	  { if ( ( anim == null ) || (anim.Count == 0) ) return null;
		if ( (anim[0].layers.Count == 0) || (anim[0].layers[0].frames.Count == 0)  ) return null;
		return anim[0].layers[0].frames[0].texture;
	  }
	}
	public virtual string texture_name
	{ get
	  { if ( ( anim == null ) || (anim.Count == 0) ) return null;
		if ( (anim[0].layers.Count == 0) || (anim[0].layers[0].frames.Count == 0)  ) return null;
		return anim[0].layers[0].frames[0].texture_name;
	  }
	}
	public virtual GJParticleEffectDescription GetParticleEffectByName ( string name )
	{
		// Both lookups return the first entry with a matching name, or null if there is none.
		foreach (GJParticleEffectDescription e in particle_fx) if (e.name == name) return e;
		return null;
	}

	public virtual void ResetTextures()
	{
		foreach (GJIsoObjectAnimation a in anim) a.ResetTextures();
	}

	public virtual GJIsoObjectAnimation GetAnimationByName(string name)
	{
		foreach (GJIsoObjectAnimation a in anim) { if (a.name == name) return a; }
		return null;
	}
	
}
