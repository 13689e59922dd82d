using UnityEngine;

/// <summary>
/// This is a struct, so changing a field on a copy leaves the stored item as it was.
/// </summary>
public struct GJAtlasDictItem {
	public exAtlas atlas;
	public int index;
	
	public GJAtlasDictItem(exAtlas atlas, int index) {
		this.atlas = atlas;
		this.index = index;
	}
}
