using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screen as the game lays it out: its size in GUI units (the device pixels divided by the
/// zoom-screen divider) and the cameras that scroll with the map.
/// </summary>
public static class GJScreenCore
{
	public static int width;
	public static int height;
	public static float divider = 1;

	/// <summary>
	/// Cameras that move together with the main camera when the map is scrolled.
	/// </summary>
	public static List<Camera> moving_cameras = new List<Camera>();

	/// <summary>
	/// Takes the screen size from the device; the main camera is the first moving camera.
	/// </summary>
	public static void Init()
	{
		divider = 1;
		width = Screen.width;
		height = Screen.height;
		moving_cameras.Clear();
		if (Camera.main != null)
			moving_cameras.Add(Camera.main);
	}

	/// <summary>
	/// The GUI is drawn divider times larger: the screen counts divider times fewer units.
	/// </summary>
	public static void InitZoomScreenMode(float divider)
	{
		GJScreenCore.divider = divider;
		width = (int)(Screen.width / divider);
		height = (int)(Screen.height / divider);
	}

	public static void AddMovingCamera(Camera cam)
	{
		if (cam != null && !moving_cameras.Contains(cam))
			moving_cameras.Add(cam);
	}

	/// <summary>
	/// Moves every moving camera by (dx, dy) world units.
	/// </summary>
	public static void MoveCameras(float dx, float dy)
	{
		foreach (Camera c in moving_cameras)
		{
			Vector3 p = c.transform.position;
			p.x += dx;
			p.y += dy;
			c.transform.position = p;
		}
	}

	/// <summary>
	/// Puts every camera on the pixel grid: on a side with an odd number of units the camera
	/// centre sits half a unit off a whole number, so sprite edges fall on pixel edges.
	/// </summary>
	public static void SubpixelShiftAllCameras()
	{
		float sx = width % 2 == 1 ? 0.5f : 0;
		float sy = height % 2 == 1 ? 0.5f : 0;
		foreach (Camera c in Camera.allCameras)
		{
			Vector3 p = c.transform.position;
			p.x = Mathf.Floor(p.x) + sx;
			p.y = Mathf.Floor(p.y) + sy;
			c.transform.position = p;
		}
	}

	/// <summary>
	/// Diagonal of the device screen in inches (160 dots per inch when the device does not say).
	/// </summary>
	public static float GetDialonalSize()
	{
		float dpi = Screen.dpi;
		if (dpi <= 0)
			dpi = 160;
		return Mathf.Sqrt((float)Screen.width * Screen.width + (float)Screen.height * Screen.height) / dpi;
	}

	public static Vector2 GetMainCameraXY()
	{
		Vector3 p = Camera.main.transform.position;
		return new Vector2(p.x, p.y);
	}
}
