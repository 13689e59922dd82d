using UnityEngine;

/// <summary>
/// The game's map input. While a building is being placed or moved, dragging it or tapping the
/// map moves it cell by cell, and the placement grid turns red where it does not fit. While a
/// road is being built, a press starts a road on its cell and dragging lays it along a path.
/// Otherwise taps and drags work as on GJIsoMouseInput.
/// </summary>
public class MouseInput : GJIsoMouseInput
{
	/// <summary>
	/// Set when a tap went to the placing interface (rotate/OK), so that the same tap does not
	/// move the building; cleared on the next press.
	/// </summary>
	public static bool click_on_moving_interface;

	protected bool dragging_building;
	protected bool drawing_road;

	private static bool IsPlacingBuilding()
	{
		return MainGame.building_object != null && MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_BUILDING, MainGame.GSTATE_INV_BUILDING, MainGame.GSTATE_MAP_EDITING);
	}

	private static bool IsBuildingRoad()
	{
		return MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_BUILDING_ROAD) && MainGame.player != null
			&& MainGame.player.GetCurrentMap().road_builder != null;
	}

	protected override bool OnMouseDown(float x, float y)
	{
		click_on_moving_interface = false;
		dragging_building = false;
		drawing_road = false;
		bool on_gui = base.OnMouseDown(x, y);
		GameGUI.OnMouseDown();
		return on_gui;
	}

	/// <summary>
	/// Ends a drag: the scrolling lists (quest bar, open dialogs) stop following the pointer.
	/// </summary>
	protected override void OnMouseUp()
	{
		dragging_building = false;
		drawing_road = false;
		QuestBar.OnMouseUp();
		if (GameShop.shop_visible) GameShop.me.OnMouseUp();
		if (InventoryDialog.visible) InventoryDialog.me.OnMouseUp();
		if (CollectionsDialog.visible) CollectionsDialog.me.OnMouseUp();
		if (FriendSelectDialog.visible) FriendSelectDialog.me.OnMouseUp();
		if (GiftItemsDialog.visible) GiftItemsDialog.me.OnMouseUp();
		if (LeaderboardDialog.visible) LeaderboardDialog.me.OnMouseUp();
		if (OrdersWindow.visible) OrdersWindow.me.OnMouseUp();
		if (Achievements.visible) Achievements.me.OnMouseUp();
	}

	/// <summary>
	/// A drag scrolls the list it began on (pixels of the pointer).
	/// </summary>
	public override void OnMouseMove(float x, float y)
	{
		base.OnMouseMove(x, y);
		QuestBar.OnMouseMove(x, y);
		if (GameShop.shop_visible) GameShop.me.OnMouseMove(x, y);
		if (InventoryDialog.visible) InventoryDialog.me.OnMouseMove(x, y);
		if (CollectionsDialog.visible) CollectionsDialog.me.OnMouseMove(x, y);
		if (FriendSelectDialog.visible) FriendSelectDialog.me.OnMouseMove(x, y);
		if (GiftItemsDialog.visible) GiftItemsDialog.me.OnMouseMove(x, y);
		if (LeaderboardDialog.visible) LeaderboardDialog.me.OnMouseMove(x, y);
		if (OrdersWindow.visible) OrdersWindow.me.OnMouseMove(x, y);
		if (Achievements.visible) Achievements.me.OnMouseMove(x, y);
	}

	protected override void OnMapMouseDown(float px, float py)
	{
		if (IsPlacingBuilding())
		{
			Vector3 w = Camera.main.ScreenToWorldPoint(new Vector3(px, py, 1));
			dragging_building = MainGame.building_object.GetBoundingRect().Contains(new Vector2(w.x, w.y));
		}
		else if (IsBuildingRoad())
		{
			Vector2 cell = GetIsoCoordAtPixel(px, py);
			PlayerMap map = MainGame.player.GetCurrentMap();
			if (map.CanMakeRoadTo((int)cell.x, (int)cell.y))
			{
				map.road_builder.StartNewRoad((int)cell.x, (int)cell.y);
				drawing_road = true;
			}
		}
	}

	protected override bool OnMapDrag(float px, float py)
	{
		if (dragging_building && IsPlacingBuilding())
		{
			OnBuildingMoved(px / MainGame.prefs.cam_size_divider, py / MainGame.prefs.cam_size_divider);
			return true;
		}
		if (drawing_road && IsBuildingRoad())
		{
			Vector2 cell = GetIsoCoordAtPixel(px, py);
			MainGame.player.GetCurrentMap().road_builder.MakeRoadTo((int)cell.x, (int)cell.y);
			return true;
		}
		return false;
	}

	protected override void OnMapClick(float px, float py)
	{
		if (IsPlacingBuilding())
		{
			if (!click_on_moving_interface)
				OnBuildingMoved(px / MainGame.prefs.cam_size_divider, py / MainGame.prefs.cam_size_divider);
			return;
		}
		if (IsBuildingRoad())
			return;
		base.OnMapClick(px, py);
	}

	/// <summary>
	/// Moves the building being placed to the cell under the screen point (x, y), given in GUI
	/// units from the bottom-left corner.
	/// </summary>
	public void OnBuildingMoved(float x, float y)
	{
		float d = MainGame.prefs.cam_size_divider;
		OnBuildingMovedIsoCoords(GetIsoCoordAtPixel(x * d, y * d));
	}

	/// <summary>
	/// Moves the building being placed to a map cell, then shows whether it fits there.
	/// </summary>
	public static void OnBuildingMovedIsoCoords(Vector2 cell)
	{
		CityObject bo = MainGame.building_object;
		if (bo == null)
			return;
		if (bo.x != cell.x || bo.y != cell.y)
		{
			bo.MoveTo(cell.x, cell.y);
			MainGame.building_object_has_been_moved = true;
		}
		bool fits = MainGame.player.GetCurrentMap().CheckObjectFit(bo);
		MainGame.building_object_can_be_built = fits;
		GameGUI.SetFloatingGridColorRed(!fits);
		GameGUI.MoveObjectManipulationInterface(bo);
		BonusGrid.UpdatePosition();
	}
}
