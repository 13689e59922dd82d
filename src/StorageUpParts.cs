using System;

/// <summary>
/// The storage upgrade window (scene "storage_up"): the capacity now and after the next storage
/// level, its price ("price_i_N"/"price_txt_N"), and the button that pays and raises the level
/// (UpgradeStorage), after which the castle book opens again.
/// </summary>
public partial class StorageUp
{
	public StorageUp()
	{
		me = this;
		DrawScene("storage_up", false);
		if (scene == null)
		{
			me = null;
			return;
		}
		StorageLevel next = MainGame.player.GentNextStorageLvl();
		scene.GetElementByName("txt_header").SetText(GJL.L("STORAGE_UP_HDR"));
		scene.GetElementByName("txt_cur").SetText(GJL.L("STORAGE_CUR", CapacityText(MainGame.player.GetCurStorageCapacity())));
		scene.GetElementByName("txt_next").SetText(next != null ? GJL.L("STORAGE_NEXT", CapacityText(next.capacity)) : string.Empty);
		scene.GetElementByName("txt_button").SetText(GJL.L("STORAGE_UP_BTN"));

		int n = 1;
		if (next != null && next.price != null)
			n = next.price.DrawNeedOnSmallIconDialog(scene, "price_", true);
		for (; scene.IsElementPresent("price_i_" + n); n++)
		{
			scene.GetElementByName("price_i_" + n).visible = false;
			scene.GetElementByName("price_txt_" + n).visible = false;
		}

		scene.GetElementByName("button").visible = next != null;
		scene.GetElementByName("txt_button").visible = next != null;
		scene.AddListener("button", new ActionCallable(OnUpgradePressed));
		StartAppearAnimation();
	}

	private static string CapacityText(GameRes cap)
	{
		if (cap == null)
			return string.Empty;
		string s = string.Empty;
		foreach (GameResDescription d in cap.GetResourcesDescription())
			s += (s == string.Empty ? string.Empty : ", ") + GJCommon.FormatInt(d.need_amount) + " " + GJL.L(d.name);
		return s;
	}

	private void OnUpgradePressed()
	{
		if (!dialog_shown)
			return;
		UpgradeStorage(scene.GetElementByName("button"));
	}

	protected override void CloseDone()
	{
		base.CloseDone();
		if (me == this)
			me = null;
	}
}
