/*
 * Creates overlay orthographic cameras, each on its own layer from RENDER_TEXTURE_LAYER upward,
 * kept in a static list so that new cameras pick an unused layer. The layer also sets draw order
 * and a small z offset, and Destroy frees the GameObject and the layer.
 */
using UnityEngine;

[System.Serializable]
public class SOLRADORCamera {

	[System.NonSerialized]
	static public int RENDER_TEXTURE_LAYER = 20;
	
	[System.NonSerialized]
	static private System.Collections.Generic.List<SOLRADORCamera> cameras = new System.Collections.Generic.List<SOLRADORCamera>();

	private GameObject _go;
	private Camera _camera;
	private int _layer;
	
	public SOLRADORCamera() {
		
		_layer = GetFreeLayer();
		
		Debug.Log("Created SOLRADORCamera layer = " + _layer);
		
		_go = new GameObject("GJ GUI Camera #" + _layer);
		_camera = _go.AddComponent<Camera>() as Camera;
		
		_camera.orthographic = true;
		_camera.orthographicSize = GlobalPrefs.screen_height / 2 / MainGame.prefs.cam_size_divider;

		_camera.cullingMask = 1 << _layer;
		
		// Higher layers draw later: layer 20 gets depth 0.3 and layer 21 gets 0.31.
		_camera.depth = 0.1f + _layer / 100f;
		
		_camera.transform.position = new Vector3(0, 0, _layer / 100f);
		_camera.clearFlags = CameraClearFlags.Depth; // don't clear scene
		
		cameras.Add(this);

		// The z setter adds the layer offset, so layer 20 places the camera at z 0.2.
		z = 0;

		GJScreenCore.SubpixelShiftAllCameras();
	}
	
	public virtual void Destroy() {
		GameObject.Destroy(_go);
		cameras.Remove(this);
	}
	
	static private int GetFreeLayer() {
		int res = RENDER_TEXTURE_LAYER;
		bool again = true;
		
		// The scan restarts after every bump, so the lowest free layer at or above 20 is found
		// whatever the list order; for example, with 20 and 21 taken it returns 22.
		while(again) {
			again = false;
			foreach(SOLRADORCamera cam in CollectionViews.GetArray(cameras)) {
				if(res == cam.layer) {
					res++;
					again = true;
					break;
				}
			}
		}
		return res;
	}
	
	public virtual object scale {
		set {
			// The value may be any type that converts to float; scale 2 halves the orthographic
			// size.
			float s = System.Convert.ToSingle(value);
			_camera.orthographicSize = GlobalPrefs.screen_height / 2f / s;
		}
	}
	
	public virtual object z {
		set {
			float _z = System.Convert.ToSingle(value);
			float z_with_layer = _z + (float)_layer / 100;
			_go.transform.position = _go.transform.position.SetZ(z_with_layer);
		}
	}
	
	public virtual int layer {
		get {return _layer;}
	}

	public virtual Camera camera {get{return _camera;} }
}
