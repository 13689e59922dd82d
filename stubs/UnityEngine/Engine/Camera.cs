// Stand-in for the Unity engine's Camera: view settings, and screen <-> world conversion computed from the
// camera's position and rotation, orthographicSize (or field of view), viewport rect and the Screen size.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> s_All = new List<Camera>();
		float m_Aspect = -1f;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		public float aspect
		{
			get { if (m_Aspect > 0f) return m_Aspect; Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
			set => m_Aspect = value;
		}

		public Rect pixelRect
		{
			get { Rect r = rect; float w = Screen.width, h = Screen.height; return new Rect(r.x * w, r.y * h, r.width * w, r.height * h); }
			set { float w = Screen.width, h = Screen.height; rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h); }
		}

		public static Camera main
		{
			get
			{
				foreach (Camera c in s_All) if (Live(c) && c.m_GameObject.tag == "MainCamera") return c;
				return null;
			}
		}
		public static Camera[] allCameras { get { var r = new List<Camera>(); foreach (Camera c in s_All) if (Live(c)) r.Add(c); return r.ToArray(); } }

		static bool Live(Camera c) => !IsNull(c) && c.enabled && c.m_GameObject.activeInHierarchy;
		internal override void OnAttached() { s_All.Add(this); }
		internal override void DestroyInternal() { base.DestroyInternal(); s_All.Remove(this); }
		internal static void ResetAll() => s_All.Clear();

		// Half extents of the view at distance z from the camera.
		Vector2 HalfExtents(float z)
		{
			// Unity converts these points through the camera's projection matrix, so a
			// projectionMatrix set from script changes them there; this stub has no such matrix
			// and always builds the view from orthographicSize, or from the vertical fieldOfView
			// and aspect.
			float hh = orthographic ? orthographicSize : Mathf.Abs(z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(hh * aspect, hh);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 he = HalfExtents(v.z);
			Vector3 local = new Vector3((v.x * 2f - 1f) * he.x, (v.y * 2f - 1f) * he.y, v.z);
			Transform t = transform;
			return t.position + t.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (w - t.position);
			Vector2 he = HalfExtents(local.z);
			float vx = he.x != 0f ? (local.x / he.x + 1f) * 0.5f : 0.5f;
			float vy = he.y != 0f ? (local.y / he.y + 1f) * 0.5f : 0.5f;
			return new Vector3(vx, vy, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (p.x - r.x) / r.width : 0f, r.height != 0f ? (p.y - r.y) / r.height : 0f, p.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
		public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));

	}
}
