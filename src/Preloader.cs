using System;
using System.Runtime.CompilerServices;
using Boo.Lang.Runtime;
using ex2D;
using UnityEngine;

[Serializable]
public class Preloader : MonoBehaviour
{
	/// <summary>
	/// Inserted after "Preloader/" in the background, bar and locale resource paths, so a prefix
	/// selects a different set of resources.
	/// </summary>
	[NonSerialized]
	public static string PRL_PREFIX = string.Empty;

	/// <summary>
	/// Unscaled offsets; Init multiplies them by SCALE and adds Y_SHIFT to the y.
	/// </summary>
	[NonSerialized]
	public static int LOCALE_NAME_X = 13;

	[NonSerialized]
	public static int LOCALE_NAME_Y = -184;

	[NonSerialized]
	public static int BAR_X = 28;

	[NonSerialized]
	public static int BAR_Y = -346;

	/// <summary>
	/// Scale applied to every picture and to the configured offsets.
	/// </summary>
	[NonSerialized]
	public static float SCALE = 1f;

	[NonSerialized]
	public static bool IS_WHITE_PRELOADER = true;

	[NonSerialized]
	public static bool visible = false;

	[NonSerialized]
	public static Preloader me = null;

	[NonSerialized]
	protected static DynamicPicture pic = null;

	[NonSerialized]
	protected static DynamicPicture bar = null;

	[NonSerialized]
	protected static DynamicPicture copyright = null;

	[NonSerialized]
	protected static DynamicPicture p_name = null;

	[NonSerialized]
	private static int parts = 0;

	[NonSerialized]
	private static int cur_part = 0;

	[NonSerialized]
	private static int sub_part = 0;

	[NonSerialized]
	private static GameObject text_field_go = null;

	[NonSerialized]
	private static exSpriteFont text_field_txt = null;

	[NonSerialized]
	private static GameObject text_field_go2 = null;

	[NonSerialized]
	private static exSpriteFont text_field_txt2 = null;

	[NonSerialized]
	private static GameObject text_field_go_id = null;

	[NonSerialized]
	private static exSpriteFont text_field_txt_id = null;

	/// <summary>
	/// When set, Russian gets its own background and no locale overlay is made. When cleared, every
	/// locale other than English gets the overlay on the shared background.
	/// </summary>
	[NonSerialized]
	private static bool USE_FULLY_LOCALIZED_PIC = true;

	[NonSerialized]
	protected static string text_message = string.Empty;

	[NonSerialized]
	private static Boo.Lang.ICallable end_func = null;

	[NonSerialized]
	private static bool shown_message_window = false;

	[NonSerialized]
	private static int Y_SHIFT = 0;

	/// <summary>
	/// Bar fill as a fraction, so 0.37 shows 37%. UpdatePercent copies target_percent into it.
	/// </summary>
	[NonSerialized]
	protected static float real_percent = 0f;

	[NonSerialized]
	protected static float target_percent = 0f;

	/// <summary>
	/// The component's coroutine runs the load, so destroying this game object in DoDestroy also
	/// stops it.
	/// </summary>
	public static void Create(CompilerGenerated.bw load_function, int parts, Boo.Lang.ICallable end_func)
	{
		GameObject gameObject = new GameObject("PRELOADER GAME OBJECT");
		Preloader preloader = (Preloader)gameObject.AddComponent<Preloader>();
		preloader.Init(load_function, parts, end_func);
	}

	protected virtual void Init(CompilerGenerated.bw load_function, int parts, Boo.Lang.ICallable end_func)
	{
		me = this;
		Preloader.parts = parts;
		cur_part = 0;
		Preloader.end_func = end_func;
		string localeCode = GJL.GetLocaleCode();
		// The locale name picture is only made in this mode, so p_name stays unset otherwise and
		// the later null checks skip it.
		if (localeCode != "en" && !USE_FULLY_LOCALIZED_PIC)
		{
			p_name = new DynamicPicture(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Preloader/", PRL_PREFIX), "prl_locale_"), localeCode), string.Empty, true);
			p_name.SetXY((float)LOCALE_NAME_X * SCALE, (float)LOCALE_NAME_Y * SCALE + (float)Y_SHIFT);
			p_name.SetZ(-10.5f);
			p_name.scale = SCALE;
		}
		// Without device support no pictures are made. The bar stays unset, so UpdatePercent
		// returns early and InitTextField creates no label.
		if (GJCommonJS.IsDeviceSupported())
		{
			if (localeCode == "ru" && USE_FULLY_LOCALIZED_PIC)
			{
				pic = new DynamicPicture(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Preloader/", PRL_PREFIX), "prl_background_"), localeCode), string.Empty, true, new Vector2(1024f, 1024f));
			}
			else
			{
				pic = new DynamicPicture(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Preloader/", PRL_PREFIX), "prl_background"), string.Empty, true, new Vector2(1024f, 1024f));
			}
			pic.scale = SCALE;
			pic.SetXY(0f, Y_SHIFT);
			// Its shader's _Percent property is what UpdatePercent sets to fill the bar.
			bar = new DynamicPicture(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Preloader/", PRL_PREFIX), "prl_progresbar_full"), "GameJam/Progressbar", true);
			bar.scale = SCALE;
			bar.SetZ(-11f);
			bar.SetXY((float)BAR_X * SCALE, (float)BAR_Y * SCALE + (float)Y_SHIFT);
			// Test server builds tint every existing picture red and half transparent.
			if (MainGame.cfg.test_server)
			{
				if (!object.ReferenceEquals(pic, null))
				{
					pic.SetTint(new Color(0.7f, 0.2f, 0.2f, 0.5f));
				}
				if (!object.ReferenceEquals(p_name, null))
				{
					p_name.SetTint(new Color(0.7f, 0.2f, 0.2f, 0.5f));
				}
				if (!object.ReferenceEquals(bar, null))
				{
					bar.SetTint(new Color(0.7f, 0.2f, 0.2f, 0.5f));
				}
			}
			copyright = new DynamicPicture("Preloader/copyright_text", string.Empty);
			copyright.scale = SCALE;
			copyright.SetZ(-11f);
			int num = (int)(-GJScreenCore.width / 2 + (copyright.width / 2 - 30) * SCALE);
			int num2 = (int)((float)GJScreenCore.width - pic.width * SCALE);
			if (num2 > 0)
			{
				num += (int)Mathf.Floor((float)(num2 / 2));
			}
			// The vertical position works the same way from the bottom edge, against a fixed 768
			// height. For example, a 900 high screen at scale 1 leaves 132 and adds 66.
			int num3 = (int)(-GJScreenCore.height / 2 + copyright.height / 2 * SCALE);
			int num4 = 768;
			int num5 = (int)((float)GJScreenCore.height - (float)num4 * SCALE);
			if (num5 > 0)
			{
				num3 += (int)Mathf.Floor((float)(num5 / 2));
			}
			copyright.SetXY((float)num, (float)num3);
		}
		// Resets the bar to empty before loading starts, overwriting any earlier target.
		SetPercent(0f);
		visible = true;
		StartCoroutine(load_function());
	}

	/// <summary>
	/// Only the first call after a hide builds the notice. The panel is scaled to 71 by 17 times
	/// SCALE and raised to a quarter of the screen height, and a centred PopupText copy is placed
	/// in front of it at z -11. Callers set its text afterwards.
	/// </summary>
	private static void ShowMessage()
	{
		if (shown_message_window)
		{
			return;
		}
		shown_message_window = true;
		MainGame.me.black_square2.GetComponent<Renderer>().enabled = true;
		MainGame.me.black_square2.transform.localScale = new Vector3((float)71 * SCALE, 10f, (float)17 * SCALE);
		float num = Mathf.Round(GJScreenCore.height / 4);
		Vector3 vector = (MainGame.me.black_square2.transform.position = new Vector3(MainGame.me.black_square2.transform.position.x, num, MainGame.me.black_square2.transform.position.z));
		text_field_go2 = (GameObject)UnityEngine.Object.Instantiate(PopupText.prefab, MainGame.me.black_square2.transform.position, Quaternion.Euler(Vector3.zero));
		text_field_txt2 = (exSpriteFont)text_field_go2.GetComponent("exSpriteFont");
		text_field_txt2.anchor = exPlane.Anchor.MidCenter;
		text_field_go2.transform.position = new Vector3(text_field_go2.transform.position.x, text_field_go2.transform.position.y, -11f);
	}

	public static void ShowMessageIfNeeded()
	{
		// Only screens 690 pixels high or less get the low-device notice.
		if (GJScreenCore.height <= 690)
		{
			ShowMessage();
			text_field_txt2.text = GJL.GetAndroidLowMessage();
		}
	}

	public static void ShowInternetMessage()
	{
		ShowMessage();
		text_field_txt2.text = GJL.GetNeedToDownloadMessage();
	}

	private static void GoToFairyFarm()
	{
		Application.OpenURL("https://itunes.apple.com/app/volsebnaa-ferma/id453755178");
	}

	/// <summary>
	/// Adds one hundredth of the bar, so 100 calls from 0 fill it. Values above 1 are passed on
	/// unchanged.
	/// </summary>
	public static void AddQuant()
	{
		SetPercent(target_percent + 0.01f);
	}

	public static void HideMessage()
	{
		// Does nothing unless a notice is shown. Clearing the guard lets ShowMessage build the
		// notice again.
		if (shown_message_window)
		{
			shown_message_window = false;
			MainGame.me.black_square2.GetComponent<Renderer>().enabled = false;
			UnityEngine.Object.Destroy(text_field_go2);
			text_field_go2 = null;
			text_field_txt2 = null;
		}
	}

	/// <summary>
	/// Needs a live instance: DoDestroy clears me, so a call with no preloader dereferences null.
	/// </summary>
	public static void Destroy()
	{
		me.DoDestroy();
	}

	/// <summary>
	/// Hides the notice and clears visible so Update stops refreshing. It then destroys the
	/// pictures and labels, sends black_square to z -90 fully transparent and hides white_square.
	/// Finally it destroys this game object and forces a collection.
	/// </summary>
	protected virtual void DoDestroy()
	{
		UnityEngine.Debug.Log("Preloader.Destroy");
		HideMessage();
		visible = false;
		if (!object.ReferenceEquals(pic, null))
		{
			pic.Destroy();
		}
		if (!object.ReferenceEquals(bar, null))
		{
			bar.Destroy();
		}
		if (!object.ReferenceEquals(copyright, null))
		{
			copyright.Destroy();
		}
		if (!object.ReferenceEquals(p_name, null))
		{
			p_name.Destroy();
		}
		UnityEngine.Object.Destroy(text_field_go);
		text_field_go = null;
		text_field_txt = null;
		if (text_field_go_id != null)
		{
			UnityEngine.Object.Destroy(text_field_go_id);
			text_field_go_id = null;
			text_field_txt_id = null;
		}
		me = null;
		int num = -90;
		Vector3 vector = (MainGame.me.black_square.transform.position = new Vector3(MainGame.me.black_square.transform.position.x, MainGame.me.black_square.transform.position.y, num));
		MainGame.me.SetBlackSquareAlpha(0f);
		bar = null;
		pic = null;
		p_name = null;
		MainGame.me.white_square.GetComponent<Renderer>().enabled = false;
		UnityEngine.Object.Destroy(base.gameObject);
		GC.Collect();
	}

	/// <summary>
	/// With no instance only the target changes, and the bar is refreshed when an instance next
	/// updates.
	/// </summary>
	public static void SetPercent(float p)
	{
		target_percent = p;
		if (me != null)
		{
			me.UpdatePercent();
		}
	}

	protected virtual void UpdatePercent()
	{
		float num = target_percent - real_percent;
		real_percent += num / 10f;
		real_percent = target_percent;
		if (object.ReferenceEquals(bar, null))
		{
			return;
		}
		// A bar picture without a material is reported and left unchanged.
		if (bar.material == null)
		{
			UnityEngine.Debug.LogError("Preloader.SetPercent() error: bar.material is null");
			return;
		}
		bar.material.SetFloat("_Percent", real_percent);
		if (text_field_txt != null)
		{
			// A message set by SetText replaces the percentage until it is cleared. Otherwise
			// 0.374 becomes "37%".
			text_field_txt.text = ((!(text_message == string.Empty)) ? text_message : RuntimeServices.op_Addition((object)Mathf.Round(real_percent * 100f), "%"));
		}
	}

	/// <summary>
	/// Call after Create: without a bar no label is made. The label sits 10.5 times SCALE above the
	/// bar, or a fixed 22 when retina_factor is 2 or more.
	/// </summary>
	public static void InitTextField()
	{
		PopupText.InitPrefab();
		if (!object.ReferenceEquals(bar, null))
		{
			float num = 10.5f * SCALE;
			if (GlobalPrefs.retina_factor >= 2)
			{
				num = 22f;
			}
			text_field_go = (GameObject)UnityEngine.Object.Instantiate(PopupText.prefab, bar.position + new Vector3(0f, num, -1f), Quaternion.Euler(Vector3.zero));
			text_field_txt = (exSpriteFont)text_field_go.GetComponent("exSpriteFont");
			text_field_txt.text = string.Empty;
		}
	}

	public static void InitTextFieldID(string player_id)
	{
		PopupText.InitPrefab();
		// If the prefab resource cannot be loaded, no ID label is made and DoDestroy skips it.
		GameObject gameObject = (GameObject)GJCommons.LoadResource("Player ID text prefab");
		if (!(gameObject == null))
		{
			// Top-left corner, inset 5 pixels: a 1024 by 768 screen gives (-507, 379) at z -20.
			text_field_go_id = (GameObject)UnityEngine.Object.Instantiate(gameObject, new Vector3((float)(-Screen.width / 2 + 5), (float)(Screen.height / 2 - 5), -20f), Quaternion.Euler(Vector3.zero));
			text_field_txt_id = (exSpriteFont)text_field_go_id.GetComponent("exSpriteFont");
			text_field_txt_id.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Player ID: ", player_id), ", ver: "), MainGame.VersionToString(AssetsVer.BUILD_VERSION)), " / "), (object)AssetsVer.GAME_DATA_BUILD_VERSION);
		}
	}

	/// <summary>
	/// Kept in text_message so UpdatePercent keeps showing it instead of the percentage on later
	/// updates.
	/// </summary>
	public static void SetText(string t)
	{
		text_message = t;
		if (text_field_txt != null)
		{
			text_field_txt.text = t;
		}
	}

	public static void Update()
	{
		// Refreshes the bar only between Init and DoDestroy.
		if (visible && me != null)
		{
			me.UpdatePercent();
		}
	}
}
