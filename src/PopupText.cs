/*
 * Floating text labels that rise and fade out, each instantiated from a shared prefab and kept in
 * a static list. The static Update advances every label once per call; each moves up, fades, and
 * destroys itself after LIFE_FRAMES calls.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class PopupText  {
public static GameObject prefab;

public static PopupText DrawPopUp(string txt, float x, float y, bool is_income) {
    return new PopupText(txt,x,y, is_income);
}

private static List<PopupText> objs = new List<PopupText>();


/// <summary>
/// At one Update per tick a label moves 85 times and is destroyed on the 86th.
/// </summary>
private static int LIFE_FRAMES = 85;
private static float DEFAULT_Z = 0f;
private static float SPEED = 0.6f;
private GameObject go;
private exSpriteFont fnt;
private int life;
public static float POPUP_DELAY = 1.3f;

public static  void InitPrefab() {
if (prefab!=null) return;
	prefab = GJCommons.LoadResource(MainGame.prefs.popup_prefab_name) as GameObject;
        MainGame.FixTextPrefab(prefab);	
}


public PopupText(string txt, float x, float y) {
		Init(txt, x, y, true);
}

public PopupText(string txt, float x, float y, bool is_income) {
    Init(txt, x, y, is_income);
}


private void Init(string txt, float x, float y, bool is_income) {
	Debug.Log("DrawPopUp: "+txt+" at ("+x+","+y+"), is_income = "+is_income);


	if (prefab == null) InitPrefab();

	// Rounding keeps text on whole pixels; the random z adds 0 to 0.0999 so overlapping labels get
	// distinct depths.
	go = GameObject.Instantiate(prefab, new Vector3(Mathf.Round(x), Mathf.Round(y), DEFAULT_Z+UnityEngine.Random.Range(0,1000)/10000.0f), Quaternion.Euler(Vector3.zero)) as GameObject;
	go.name = "PopUpText "+txt;
	fnt = go.GetComponent("exSpriteFont")  as exSpriteFont;
	// Income text gets an orange-yellow bottom color (255,190,0), other text blue.
	fnt.botColor = !is_income?new Color(0f,0.5f,1f):new Color((float)255/255.0f,(float)190/255.0f,(float)000/255.0f);

	life = LIFE_FRAMES;
	// set properties

	text = txt;

	objs.Add(this);
}

public static void Update() {
    // Runs backward because OnUpdate may call Destroy, which removes the label from objs.
    for (int i = objs.Count-1;i>=0;i--) objs[i].OnUpdate();
}

public virtual void Destroy() {
    GameObject.Destroy(go);
    objs.Remove(this);
}

protected virtual void OnUpdate() {
if (life--<=0) Destroy(); else {
go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y+SPEED*GlobalPrefs.retina_factor, go.transform.position.z); 
// Alpha follows life/LIFE_FRAMES, falling from 1 toward 0.
float alpha = GJTween.GetEasedParameter(
                2,
                0.4f,
                0.0f, 1.0f,
		        ((float)0+(float)life)/(float)(LIFE_FRAMES));
fnt.botColor = new Color(fnt.botColor.r, fnt.botColor.g, fnt.botColor.b, alpha);
float f;
fnt.topColor = new Color(fnt.topColor.r, fnt.topColor.g, fnt.topColor.b, alpha);
// Outline and shadow use the square of the top alpha, so they fade faster: 0.5 gives 0.25.
fnt.outlineColor = new Color(fnt.outlineColor.r, fnt.outlineColor.g, fnt.outlineColor.b, f = fnt.topColor.a*fnt.topColor.a);
fnt.shadowColor = new Color(fnt.shadowColor.r, fnt.shadowColor.g, fnt.shadowColor.b, f);



}

}

public virtual object z {
set {
        object z = value;
        // The value must be a boxed float.
        go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, (float)Boo.Lang.Runtime.RuntimeServices.UnboxSingle(z));
}
}
public virtual object text {
set {
        fnt.text = (string)Boo.Lang.Runtime.RuntimeServices.Coerce(value, typeof(string));
}
}
}
