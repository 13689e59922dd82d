/*
 * Turns mouse buttons and touches into down, up, click, move, offset and pinch callbacks that
 * subclasses override, all from one pass of Update each frame. All state is static, so every
 * instance and the static ResetPresses share one press, pinch and ignore state. Fire1 is the main
 * press. Holding Fire2 after Fire3 has stored a point, or two touches beginning, measures a pinch
 * between two points. Two or more touches cancel the current press, and three or more suppress all
 * handling until every finger lifts.
 */
using UnityEngine;
using System;
[Serializable]
public class GJMouseInput : MonoBehaviour {
[System.NonSerialized]
protected static bool is_mouse_down;
[System.NonSerialized]
private static bool mouse_moved;
[System.NonSerialized]
private static Vector3 mouse_last_pos = Vector3.zero;
[NonSerialized]
public static Vector2 cur_mouse_pos = Vector2.zero;
[NonSerialized]
private static float last_touch_dist;
[NonSerialized]
private static Vector2 last_1 = Vector2.zero;
[NonSerialized]
private static bool pinch_started;
[NonSerialized]
private static bool was_multitouch;
[NonSerialized]
private static bool ignore_mouse_up;
[NonSerialized]
public static int MOVE_TRESHOLD = 9;
[NonSerialized]
private static float pinch_start_dist;
[NonSerialized]
public static bool mouse_down_on_gui;
[NonSerialized]
private static bool was_clicked_3_fingers;
[NonSerialized]
public static bool waiting_for_tap;
public virtual void Start() {
mouse_last_pos = Input.mousePosition;
}
public virtual void Update() {
// The three-finger latch stays set until no touches remain, even if the count drops back to one or
// two.
if (was_clicked_3_fingers && Input.touchCount == 0) was_clicked_3_fingers = false;
if (Input.touchCount == 0){
last_touch_dist = pinch_start_dist = 0;
pinch_started = false;
was_multitouch = false;
}
if (Input.touchCount >= 2){
ignore_mouse_up = true;
is_mouse_down = false;
}
if (was_clicked_3_fingers || Input.touchCount > 2){
was_clicked_3_fingers = true;
ignore_mouse_up = true;
last_touch_dist = pinch_start_dist = 0;
pinch_started = false;
was_multitouch = false;
} else {
// Fire3 stores a second point so a mouse can stand in for the second finger of a pinch.
if (Input.GetButton("Fire3")) last_1 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
var cur = (Vector2)Input.mousePosition;
var prev = (Vector2)mouse_last_pos;
var prev2 = last_1;
var cur2 = last_1;
var multitouch = false;
var is_touch_began = false;
var is_2_touches = Input.touchCount == 2;
if (Input.touchCount == 0 && !Input.GetButton("Fire1") && !Input.GetButton("Fire2")) {
was_multitouch = false;
}
if (is_2_touches) {
// Pinch points are only taken on the frame a touch begins; on later frames the other branch uses
// the mouse position and last_1.
if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began){
cur = Input.GetTouch(0).position;
cur2 = Input.GetTouch(1).position;
prev = cur + Input.GetTouch(0).deltaPosition;
prev2 = cur2 + Input.GetTouch(1).deltaPosition;
was_multitouch = multitouch = true;
ignore_mouse_up = true;
}
}
var dist = (cur - cur2).magnitude;
// `&&` binds tighter than `||`: Fire2 pinches only while a Fire3 point exists, or two touches
// began this frame.
if (Input.GetButton("Fire2") && last_1.magnitude != 0 || multitouch) {
if (dist != 0) {
var delta_dist = dist - last_touch_dist;
// Changes of 2 pixels or less are ignored and last_touch_dist is kept. For example, with
// last_touch_dist 0 and dist 150, the pinch starts at 150. Then 153 reports 153 and a delta of 3,
// 154 is ignored, and 156 reports a delta of 3 against 153.
if (Mathf.Abs(delta_dist) > 2) {
if (!pinch_started) {
pinch_started = true;
pinch_start_dist = dist;
OnPinchStarted();
} else {
OnPinchDistanceChanged(dist);
OnPinchDistanceChangedDelta(delta_dist);
}
last_touch_dist = dist;
}
}
}
if (!Input.GetButton("Fire1")) {
if (!was_multitouch) {
// A release that follows a move or a pinch ends with unglowing elements instead of a click.
if (is_mouse_down && !ignore_mouse_up){
if (!mouse_moved && !pinch_started) OnMouseClick(Input.mousePosition.x, Input.mousePosition.y);
else SOLRADOREngine.UnGlowAllElements();
OnMouseUp();
mouse_moved = false;
}
if (!Input.GetButton("Fire2")) {
last_touch_dist = 0;
pinch_started = false;
}
is_mouse_down = false;
pinch_started = false;
}
} else {
// This runs once per press; is_touch_began keeps that first frame from counting as a move.
if (!is_mouse_down && !was_multitouch) {
is_mouse_down = true;
is_touch_began = true;
last_touch_dist = 0;
mouse_moved = false;
pinch_started = false;
mouse_last_pos = Input.mousePosition;
// Down coordinates are normalised by screen size and camera divider, while click and move
// coordinates stay in raw pixels (OnMouseClick normalises them for the GUI engine).
if (!ignore_mouse_up) OnMouseDown(Input.mousePosition.x/GlobalPrefs.screen_width/MainGame.prefs.cam_size_divider, Input.mousePosition.y/GlobalPrefs.screen_height/MainGame.prefs.cam_size_divider);
}
}
var mouse_offset_x = (int)(Input.mousePosition.x-mouse_last_pos.x);
var mouse_offset_y = (int)(Input.mousePosition.y-mouse_last_pos.y);
var magn = Input.mousePosition-mouse_last_pos;
// The first move must exceed MOVE_TRESHOLD pixels; after that any nonzero offset counts. Example:
// a press at (100,100), then a drag to (105,105) (about 7.1 pixels) is no move, while (107,107)
// (about 9.9 pixels) sends an offset of (7,7). mouse_last_pos only advances when a move is
// reported.
if (!mouse_moved && !(magn.magnitude > MOVE_TRESHOLD)) OnMouseDidntMove(); else {
if (!was_multitouch && !ignore_mouse_up) {
if ((mouse_offset_x != 0 || mouse_offset_y != 0) && !multitouch && Input.touchCount != 2 && is_mouse_down && !is_touch_began) {
mouse_moved = true;
OnMouseOffset(mouse_offset_x, mouse_offset_y);
OnMouseMove(Input.mousePosition.x, Input.mousePosition.y);
mouse_last_pos = Input.mousePosition;
} else OnMouseDidntMove();
}
}
// Cleared only after Fire1 is released, so a press that saw several touches stays ignored until it
// ends.
if (!Input.GetButton("Fire1")) ignore_mouse_up = false;
}
}
protected virtual void OnMouseDidntMove() {
}
protected virtual bool OnMouseClick(float x, float y) {
// While waiting_for_tap is set, clicks do not reach the GUI engine and report false. The GUI engine
// takes fractions of the screen, like OnMouseDown gets them.
return waiting_for_tap ? false : SOLRADOREngine.OnMouseClick(x/GlobalPrefs.screen_width/MainGame.prefs.cam_size_divider, y/GlobalPrefs.screen_height/MainGame.prefs.cam_size_divider);
}
protected virtual void OnMouseUp() {
}
protected virtual bool OnMouseDown(float x, float y) {
mouse_down_on_gui = SOLRADOREngine.OnMouseDown(x, y);
return mouse_down_on_gui;
}
protected virtual void OnPinchStarted() {
}
protected virtual void OnPinchDistanceChanged(float dist) {
}
protected virtual void OnPinchDistanceChangedDelta(float delta_dist) {
}
protected virtual void OnMouseWheelUp() {
}
protected virtual void OnMouseWheelDown() {
}
protected virtual void OnMouseOffset(float dx, float dy) {
}
/// <summary>
/// Clears press, pinch and GUI-press state, but not the three-finger latch or pinch distances.
/// </summary>
public static void ResetPresses() {
is_mouse_down = was_multitouch = mouse_moved = ignore_mouse_up = pinch_started = mouse_down_on_gui = false;
}
public virtual void OnMouseMove(float x, float y) {
// Keeps the raw pixel position of the last reported move.
cur_mouse_pos = new Vector2(x,y);
}
/// <summary>
/// The distance recorded when the current pinch started, or 0 after all touches lift.
/// </summary>
protected virtual float pinch_start_distance {
get {
return pinch_start_dist;
}
}
}
