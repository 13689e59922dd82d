using UnityEngine;

/// <summary>
/// A sprite's atlas and index. A class, so a lookup that finds nothing can answer null.
/// </summary>
public class GJAtlasDictItem {
	public exAtlas atlas;
	public int index;
	
	public GJAtlasDictItem(exAtlas atlas, int index) {
		this.atlas = atlas;
		this.index = index;
	}
}
