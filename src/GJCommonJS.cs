/*
 * Static helpers that hash a string to an MD5 hex digest and turn a downloaded WWW image into a
 * one-element exAtlas wrapped in GJAtlasFromWWW. The atlas path reads the downloaded texture's
 * size, loads the image into a new ARGB32 texture and binds it to an alpha-blended material.
 */
using UnityEngine;
using Boo.Lang.Runtime;
using System;
using System.Text;
using System.Security.Cryptography;

[Serializable]
public class GJCommonJS
{
	public GJCommonJS()
	{
    }

    public static string MD5Sum(string strToEncrypt)
    {
        var encoding = new UTF8Encoding();
        byte[] bytes = encoding.GetBytes(strToEncrypt);

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        StringBuilder sb = new StringBuilder(hashBytes.Length * 2);
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes lowercase hex, and PadLeft keeps two digits, so 0x0A gives "a"
            // then "0a".
            sb.Append(Convert.ToString(hashBytes[i], 16).PadLeft(2, '0'));
        }

        // MD5 yields 16 bytes, so the string is already 32 characters and this padding changes
        // nothing.
        return sb.ToString().PadLeft(32, '0');
    }
    
    public static GJAtlasFromWWW LoadSpriteFromWWWToAtlas(WWW www)
    {
    	var texture = www.texture;
    	var w = texture.width;
    	var h = texture.height;
    	var mat = new Material(Shader.Find("ex2D/Alpha Blended"));
		Debug.Log("Texture : " + texture.width + ", " + texture.height);
		var atlas = ScriptableObject.CreateInstance(typeof(exAtlas)) as exAtlas;
		atlas.texture = new Texture2D(w, h, TextureFormat.ARGB32, false);
    	www.LoadImageIntoTexture(atlas.texture);
		atlas.material = mat;
		mat.SetTexture("_MainTex", atlas.texture);
		mat.mainTexture = atlas.texture;
		var element = new exAtlas.Element();
		element.name = string.Empty;
		element.originalWidth = texture.width;
		element.originalHeight = texture.height;
		// Normalized coords 0..1 and a pixel trimRect of w by h make the single element cover the
		// whole image.
		element.coords = new Rect(0, 0, 1, 1);
		element.trimRect = new Rect(0, 0, w, h);
		element.rotated = false;
		atlas.elements = new exAtlas.Element[] { element };
		
		var sfWWW = new GJAtlasFromWWW();
		sfWWW.atlas = atlas;
		// w and h were read from this same texture, so both ratios work out to 1, for example
		// 256/256.
		sfWWW.scale = new Vector2(texture.width * 1.0f / w, texture.height * 1.0f / h);
		return sfWWW;
    }

    public static bool IsDeviceSupported()
    {
    	return true;
    }
}
