using UnityEngine;

/// <summary>
/// A short message popping up by a GUI element: the text (with the icon sprite before it) shown
/// at (x + dx, y + dy) in GUI coordinates (top-left origin, y down), rising rise_h units while it
/// stays show_time seconds, then fading out over fade_time seconds. width and layer_z place it:
/// the text is centred in width, drawn layer_z units in front of the GUI.
/// </summary>
public class GJFastPopup
{
	public GameObject go;
	public exSpriteFont txt;
	public GameObject icon_go;

	public GJFastPopup(string icon, string text, float x, float y, float show_time, float fade_time, int width, int rise_h, float dx, float dy, Color outline_color, Color text_color, int layer_z)
	{
		Vector3 pos = new Vector3(x + dx + width / 2f - GlobalPrefs.screen_width / 2f, GlobalPrefs.screen_height / 2f - (y + dy), -layer_z);
		go = (GameObject)Object.Instantiate(GJTextField.general_prefab, pos, Quaternion.Euler(Vector3.zero));
		go.name = "Fast popup " + text;
		txt = go.GetComponent<exSpriteFont>();
		txt.anchor = exPlane.Anchor.MidCenter;
		txt.text = text;
		txt.topColor = txt.botColor = text_color;
		txt.useOutline = true;
		txt.outlineColor = outline_color;
		if (icon != null && icon != string.Empty)
		{
			GJSpriteStruct s = GJex2D.CreateEx2DSprite("Fast popup icon " + icon);
			icon_go = s.go;
			SOLRADOREngine.atlas_dict.SetSprite(s.spr, icon);
			s.spr.anchor = exPlane.Anchor.MidRight;
			icon_go.transform.position = new Vector3(pos.x - txt.width / 2f, pos.y, pos.z);
			icon_go.transform.parent = go.transform;
			icon_go.layer = go.layer;
		}
		float total = show_time + fade_time;
		GJGameEngine.GetMe().AddTimer(total, delegate(float t)
		{
			if (go == null)
				return;
			float secs = t * total;
			go.transform.position = new Vector3(pos.x, pos.y + rise_h * Mathf.Min(1, t), pos.z);
			float a = secs <= show_time ? 1 : Mathf.Max(0, 1 - (secs - show_time) / fade_time);
			Color c = text_color;
			c.a = a;
			txt.topColor = txt.botColor = c;
			if (icon_go != null)
			{
				exSprite spr = icon_go.GetComponent<exSprite>();
				spr.color = new Color(1, 1, 1, a);
			}
		}, delegate
		{
			if (go != null)
				Object.Destroy(go);
		});
	}
}
