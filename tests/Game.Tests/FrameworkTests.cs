/*
 * Drives the GJ framework's engine loop, path finder and polygon directly, without a started game.
 * The engine test gives one GJGameEngine a counting rule, counting objects and timers, then counts
 * updates per frame while it disables the engine, removes objects and switches a smooth object's
 * update flag. The path tests build maps with Grid, and the polygon test checks hits and nearest
 * edges on a square.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FrameworkTests
{
	/// <summary>
	/// Records each update call and each object the engine hands to the rule, so the test can tell
	/// which objects rules see.
	/// </summary>
	class CountingRule : GJGameRule
	{
		public int updates;
		public List<GJGameObject> added = new List<GJGameObject>();
		public override void Update() { updates++; }
		public override void OnGameObjectAdded(GJGameObject obj) { added.Add(obj); }
	}

	class CountingObject : GJGameObject
	{
		public int updates;
		public override void Update() { updates++; }
	}

	/// <summary>
	/// Ticks advance before the frame; without UpdateTicks, ticks_in_seconds stays the same across
	/// frames, so timers measured by it would not move.
	/// </summary>
	static void Frame()
	{
		GJCommon.UpdateTicks();
		EngineLoop.RunFrame();
	}

	[Fact]
	public void EngineRunsTimersRulesAndObjectsEachFrame()
	{
		EngineLoop.Reset();
		GJGameEngine.object_need_update.Clear();
		GJGameEngine.object_need_smooth_update.Clear();
		GJGameEngine.is_enabled = true;
		Frame();
		var engine = new GameObject("engine").AddComponent<GJGameEngine>();
		var rule = new CountingRule();
		engine.AddRule(rule);
		var obj = new CountingObject();
		engine.AddObject(obj);
		// ignore_rules keeps this object out of the rule's added list, yet it still gets its own
		// updates, as its count of 25 below shows.
		var hidden = new CountingObject { ignore_rules = true };
		engine.AddObject(hidden);
		Assert.Equal(new List<GJGameObject> { obj }, rule.added);

		var progress = new List<float>();
		int finished = 0;
		engine.AddTimer(0.25f, p => progress.Add(p), () => finished++);
		for (int i = 0; i < 20; i++)
			Frame();

		Assert.Equal(1, finished);
		Assert.True(progress[progress.Count - 1] >= 1f);
		Assert.True(progress[0] < 1f);
		Assert.Equal(20, rule.updates);
		Assert.Equal(20, obj.updates);

		// While the engine is disabled timers still run, rules and objects wait.
		GJGameEngine.is_enabled = false;
		engine.AddTimer(0.1f, null, () => finished++);
		for (int i = 0; i < 10; i++)
			Frame();
		GJGameEngine.is_enabled = true;
		Assert.Equal(2, finished);
		Assert.Equal(20, rule.updates);
		Assert.Equal(20, obj.updates);

		// An object taken off is updated no more and the others go on; a smooth one runs each
		// frame, also once no other object is left.
		var smooth = new CountingObject();
		engine.AddObjectSmoothUpdate(smooth);
		engine.RemoveObject(obj);
		for (int i = 0; i < 5; i++)
			Frame();
		// hidden ran 20 frames, then 5 more before its removal, giving 25; obj stays at 20, and
		// smooth ran all 10 frames.
		engine.RemoveObject(hidden);
		for (int i = 0; i < 5; i++)
			Frame();
		Assert.Equal(20, obj.updates);
		Assert.Equal(25, hidden.updates);
		Assert.Equal(10, smooth.updates);

		// A smooth object switched off waits; switched on again it runs once a frame.
		smooth.need_update_call = false;
		// With need_update_call off for this frame, smooth stays at 10; the next frame with it on
		// makes 11.
		Frame();
		smooth.need_update_call = true;
		Frame();
		Assert.Equal(11, smooth.updates);
	}

	/// <summary>
	/// Rows are y and characters are x, hence map[x, y]; '#' is a blocked cell (1), any other
	/// character a free one (0).
	/// </summary>
	static byte[,] Grid(params string[] rows)
	{
		var map = new byte[rows[0].Length, rows.Length];
		for (int y = 0; y < rows.Length; y++)
			for (int x = 0; x < rows[y].Length; x++)
				map[x, y] = (byte)(rows[y][x] == '#' ? 1 : 0);
		return map;
	}

	[Fact]
	public void PathFinderGoesAroundBlockedCellsAndRefusesWhenWalledIn()
	{
		var map = Grid(
			".....",
			".###.",
			".#...",
			".#.#.",
			"...#.");
		var finder = new GJPathFinder(map, null, 5, 5, 0, 0, 0, true);
		finder.StartNewSearch(0, 0, 2, 2, 1000);
		var path = finder.DoSearch();
		Assert.NotNull(path);
		var cells = new List<GJPathFinderNode>(path);
		Assert.Equal(0, cells[0].x);
		Assert.Equal(0, cells[0].y);
		var last = cells[cells.Count - 1];
		Assert.Equal(2, last.x);
		Assert.Equal(2, last.y);
		foreach (var c in cells)
			Assert.Equal(0, map[c.x, c.y]);
		// Each step moves exactly one cell up, down, left or right.
		for (int i = 1; i < cells.Count; i++)
			Assert.Equal(1, Mathf.Abs(cells[i].x - cells[i - 1].x) + Mathf.Abs(cells[i].y - cells[i - 1].y));

		var walled = Grid(
			"..#..",
			"..#..",
			"###..",
			".....");
		finder = new GJPathFinder(walled, null, 5, 4, 0, 0, 0, false);
		finder.StartNewSearch(0, 0, 4, 3, 1000);
		// Column 2 and row 2 fence in the corner holding (0,0), so no path exists and DoSearch
		// gives an empty list rather than null.
		Assert.Equal(0, finder.DoSearch().Count);
	}

	[Fact]
	public void PolygonHitTestsAndNearestEdge()
	{
		var p = new GJPolygon();
		p.verts.Add(new Vector2(0, 0));
		p.verts.Add(new Vector2(4, 0));
		p.verts.Add(new Vector2(4, 4));
		p.verts.Add(new Vector2(0, 4));
		Assert.True(p.IsPointInside(2, 2));
		Assert.False(p.IsPointInside(5, 2));
		Assert.False(p.IsPointInside(2, -1));
		// Edge i runs from vertex i to the next: edge 1 is the right side x = 4, edge 3 the left
		// side x = 0.
		Assert.Equal(1, p.FindNearestEdge(3.8f, 2));
		Assert.Equal(3, p.FindNearestEdge(0.1f, 2));

		// Two vertices enclose no area, so even a point on the segment is outside.
		var line = new GJPolygon();
		line.verts.Add(new Vector2(0, 0));
		line.verts.Add(new Vector2(4, 0));
		Assert.False(line.IsPointInside(2, 0));
	}
}
