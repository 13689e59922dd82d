/*
 * Downloads an image from a URL and shows it on a given element. Create builds a host GameObject
 * carrying this component and starts the request. Update then polls each frame, calling the
 * circle-position callback while waiting. On completion it loads the sprite into the element,
 * sizes it, sets loaded, destroys its host and calls on_loaded.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class WWWIconLoader : MonoBehaviour
{
    private WWW www;

    protected GJAtlasFromWWW icon_img;

    public bool loaded;

    protected SOLRADORElement _pic;

    protected Boo.Lang.ICallable _update_circle_pos;

    protected float _scale = 1;

    public Boo.Lang.ICallable on_loaded;

    [NonSerialized]
    public static float PIC_SIZE = 66.5f;

    public static WWWIconLoader Create( string url, SOLRADORElement pic, Boo.Lang.ICallable update_circle_pos, float scale )
    {
        Debug.Log( "WWWIconLoader " + url );
        WWWIconLoader iconLoader = new GameObject( "WWWIconLoader" ).AddComponent<WWWIconLoader>();
        iconLoader.www = new WWW( url );
        iconLoader.icon_img = null;
        iconLoader.loaded = false;
        iconLoader._pic = pic;
        iconLoader._update_circle_pos = update_circle_pos;
        iconLoader._scale = scale;
        // A scale of 0 falls back to PIC_SIZE, so the sprite is sized to 66.5 units wide.
        if ( iconLoader._scale == 0 ) iconLoader._scale = PIC_SIZE ;
        if ( !RuntimeServices.EqualityOperator( ((object)(update_circle_pos)), null ) )
            update_circle_pos.Call( new object[0] );
        return iconLoader;
    }

    public virtual SOLRADORElement GetGUIElement()
    {
        return this._pic;
    }

    public virtual void KillMe()
    {
        GameObject.Destroy( this.gameObject );
        this.www = null;
        this._pic = null;
        this.icon_img = null;   
    }

 
    public virtual void Update()
    {
        // www is cleared after completion, an error or KillMe, so any later Update call returns
        // here.
        if ( RuntimeServices.EqualityOperator(((object)(this.www)), null) ) return;
        // On error, loaded is still set, so it means finished rather than succeeded; the element
        // is left untouched and on_loaded is not called.
        if ( ((object)(this.www.error)) != null )        
        {
            Debug.LogWarning( "ERROR : " + this.www.error );
            this.www = null;
            this.loaded = true;
            GameObject.Destroy( this.gameObject );
            return;            
        }

        if ( !RuntimeServices.EqualityOperator(((object)(this._update_circle_pos)), null) )
            this._update_circle_pos.Call( new object[0] );
        
        if ( !this.www.isDone ) return;

        this.icon_img = GJCommonJS.LoadSpriteFromWWWToAtlas( this.www );
        this._pic.SetSpriteFromAtlas( this.icon_img );
        this._pic.visible = true;
        // Dividing by texture width makes the sprite _scale units wide: for _scale 66.5, width 133
        // and retina_factor 1, the scale is 0.5.
        this._pic.spr.gameObject.transform.localScale = ( Vector3.one * this._scale / this.icon_img.atlas.texture.width * GlobalPrefs.retina_factor );
        Debug.Log( "texture width = " + this.icon_img.atlas.texture.width );
        this.www = null;
        this.loaded = true;

        if ( !RuntimeServices.EqualityOperator(((object)(this._update_circle_pos)), null) )
            this._update_circle_pos.Call( new object[0] );

        // Destroy takes effect at frame end, so on_loaded below still runs.
        GameObject.Destroy( this.gameObject );

        if ( !RuntimeServices.EqualityOperator(((object)(this.on_loaded)), null) )
            this.on_loaded.Call( new object[0] );
    }

}
