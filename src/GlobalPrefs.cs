/*
 * Holds process-wide settings as mutable statics with defaults. Clouds.Create checks clouds, while
 * retina_factor scales cloud parallax and text line spacing and selects retina fonts.
 */
using UnityEngine;


public static class GlobalPrefs{

	public static bool clouds = true;
	public static bool rain = true;
	public static int screen_width = 200;
	public static int screen_height = 200;
	
	public static float retina_factor = 1f;
	public static int retina_int_factor = 1;
	
	public static float picture_1024_scale = 1f;
	
	public static float maskot_dialog_scale = 1f;
	public static float maskot_dialog_scale_x = 1f;
	public static float maskot_dialog_scale_y = 1f;
	public static float maskot_dialog_dy = 0f;
	
	public static bool retina_phone = false;
}
