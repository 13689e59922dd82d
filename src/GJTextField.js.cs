/*
 * Builds a text label for a GUI element from a pooled prefab with an exSpriteFont, styled from the
 * element's text properties. The constructor picks the horizontal alignment and anchor from the
 * element's alignment code. For middle and bottom alignments it also lowers the object. The text
 * property shows wrapped text and recolours certain currency and token characters, while the
 * getter returns the text as given.
 */
using UnityEngine;
using Boo.Lang.Runtime;
using System;
[Serializable]
public partial class GJTextField{
[NonSerialized]
public GameObject go;
[NonSerialized]
public exSpriteFont spr;
[NonSerialized]
public int text_width;
private string txt = "Dummy text";
private SOLRADORElement el;
[System.NonSerialized]
public static GameObject general_prefab;
public GJTextField(SOLRADORElement gui_element, Vector3 pos, float rotation) {
el = gui_element;
// With null text properties nothing is created, and go and spr stay null.
if (el.txt_properties == (null)) Debug.LogError("Error instantiating GJTextField \"" + (gui_element.name) + "\" - text txt_properties is null!"); else{
// Every field takes the next id from a shared counter, and that id is also passed to the pool.
gui_element.global_id = GJReusableGameObjects.global_id_counter;
GJReusableGameObjects.global_id_counter++;
go = GJReusableGameObjects.Instantiate(general_prefab, pos, new Vector3(0, 0, rotation), gui_element.global_id);
var temp_component = go.GetComponent("exSpriteFont");
spr = temp_component as exSpriteFont;
if (spr == (null)) Debug.LogError("Error instantiating GJTextField \"" + (gui_element.name) + "\" - exSpriteFont component is null!"); else{
el.txt_properties.SetToSpriteFont(spr);
// A pooled text object comes back with its old text: a new field starts empty.
spr.text = string.Empty;
// The ones digit of the code gives the horizontal alignment; the anchor below needs an exact match
// of the full sum.
spr.textAlign = (exSpriteFont.TextAlign)(el.txt_align % 10);
int align = el.txt_align;
// Top alignments keep pos.y; a code matching none of these sums keeps the prefab's anchor.
if (align == SOLRADORElement.TXT_ALIGN_LEFT + SOLRADORElement.TXT_VALIGN_TOP){
spr.anchor = exPlane.Anchor.TopLeft;
} else if (align == SOLRADORElement.TXT_ALIGN_RIGHT + SOLRADORElement.TXT_VALIGN_TOP){
spr.anchor = exPlane.Anchor.TopRight;
} else if (align == SOLRADORElement.TXT_ALIGN_CENTER + SOLRADORElement.TXT_VALIGN_TOP){
spr.anchor = exPlane.Anchor.TopCenter;
} else if (align == SOLRADORElement.TXT_ALIGN_LEFT + SOLRADORElement.TXT_VALIGN_MIDDLE){
spr.anchor = exPlane.Anchor.MiddleLeft;
// Middle alignments move down by half the scaled text height, rounded. Example: text_height 20,
// multiplier 2 and pos.y 500 give 480.
float new_y = pos.y - Mathf.Round(gui_element.text_height/2*SOLRADOREngine.multiplier);
Vector3 spr_pos = spr.transform.position;
spr_pos.y = new_y;
spr.transform.position = spr_pos;
} else if (align == SOLRADORElement.TXT_ALIGN_RIGHT + SOLRADORElement.TXT_VALIGN_MIDDLE){
spr.anchor = exPlane.Anchor.MiddleRight;
float new_y2 = pos.y - Mathf.Round(gui_element.text_height/2*SOLRADOREngine.multiplier);
Vector3 spr_pos = spr.transform.position;
spr_pos.y = new_y2;
spr.transform.position = spr_pos;
} else if (align == SOLRADORElement.TXT_ALIGN_CENTER + SOLRADORElement.TXT_VALIGN_MIDDLE){
spr.anchor = exPlane.Anchor.MiddleCenter;
float new_y3 = pos.y - Mathf.Round(gui_element.text_height/2*SOLRADOREngine.multiplier);
Vector3 spr_pos = spr.transform.position;
spr_pos.y = new_y3;
spr.transform.position = spr_pos;
} else if (align == SOLRADORElement.TXT_ALIGN_LEFT + SOLRADORElement.TXT_VALIGN_BOTTOM){
spr.anchor = exPlane.Anchor.BottomLeft;
// Bottom alignments move down by the full scaled height, unrounded. With the same numbers, 500
// becomes 460.
float new_y4 = (float)(pos.y - gui_element.text_height*SOLRADOREngine.multiplier);
Vector3 spr_pos = spr.transform.position;
spr_pos.y = new_y4;
spr.transform.position = spr_pos;
} else if (align == SOLRADORElement.TXT_ALIGN_RIGHT + SOLRADORElement.TXT_VALIGN_BOTTOM){
spr.anchor = exPlane.Anchor.BottomRight;
float new_y5 = (float)(pos.y - gui_element.text_height*SOLRADOREngine.multiplier);
Vector3 spr_pos = spr.transform.position;
spr_pos.y = new_y5;
spr.transform.position = spr_pos;
} else if (align == SOLRADORElement.TXT_ALIGN_CENTER + SOLRADORElement.TXT_VALIGN_BOTTOM){
spr.anchor = exPlane.Anchor.BottomCenter;
float new_y6 = (float)(pos.y - gui_element.text_height*SOLRADOREngine.multiplier);
Vector3 spr_pos = spr.transform.position;
spr_pos.y = new_y6;
spr.transform.position = spr_pos;
}
}
}
}
public virtual object color {
set {
// The value must be a boxed Color and sets both gradient ends to it.
spr.topColor = spr.botColor = (Color)value;
}
}
public virtual void SetOutline(Color c, float width) {
// A width of 0 turns the outline off and leaves the earlier colour and width in place.
spr.useOutline = width != 0;
if (spr.useOutline){
spr.outlineColor = c;
spr.outlineWidth = width;
}
}
public virtual object rotation {
set {
go.transform.rotation = Quaternion.Euler(0, 0, RuntimeServices.UnboxSingle(value));
}
}
void SetColorForChar(string ch, Color c){
// Only the first occurrence in the displayed, wrapped text is coloured; an absent character
// changes nothing.
var index = spr.text.IndexOf(ch);
if (index == -1) return;
spr.SetCustomCharColor(index, c, c, new Color(0.265625f, 0.1640625f, 0, 0.5f), new Color(0, 0, 0, 0));
}
public virtual string text {
get {
return txt;
}
set {
var @field = this;
// The display is set before recolouring because the character positions are looked up in the
// wrapped text.
spr.text = @field.WrapText(value);
txt = value;
@field.SetColorForChar(GJL.CHAR_COINS, new Color(0.5f,0.5f,0.5f,1));
@field.SetColorForChar(GJL.CHAR_CRI, new Color(0.5f,0.5f,0.5f,1));
@field.SetColorForChar(GJL.CHAR_LB_TOKEN, new Color(0.5f,0.5f,0.5f,1));
}
}
}
