/*
 * Static helpers for loading Unity resources, converting and escaping strings, and building
 * colours. LoadAtlasResource is the main path. When PVR is unsupported it tries an ETC or DXT
 * variant of the atlas path, and falls back to the plain path if that fails. If a raw image asset
 * with a _png suffix exists, it builds a texture and material from that image and puts them in
 * place of the atlas's own.
 */
using System;
using UnityEngine;
using System.Text;

public static class GJCommons
{
	public static UnityEngine.Object LoadResource(string res_name) {
		long heap_pre = Profiler.usedHeapSize;
		UnityEngine.Object ret = Resources.Load(res_name);
		if(ret == null) {
			Debug.LogWarning("Error loading resource \"" + res_name+ "\" - resource not found!");
			return null;
		}
		return ret;
	}
	
	public static string Utf16ToUtf8(string utf16String)
    {
        string ret = string.Empty;
        byte[] utf16Bytes = Encoding.Unicode.GetBytes(utf16String);
        byte[] utf8Bytes = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, utf16Bytes);
        // Each UTF-8 byte becomes its own char valued 0 to 255, so the string carries raw UTF-8
        // bytes; 'é' becomes two chars, 0xC3 and 0xA9.
        for (int i = 0; i < utf8Bytes.Length; i++)
        {
            byte[] bytes = new byte[2];
            bytes[0] = utf8Bytes[i];
            bytes[1] = 0;
            ret += BitConverter.ToChar(bytes, 0);
        }
 
        return ret;
   }
	
	public static T LoadResource<T>(string res_name) where T : UnityEngine.Object {
		long heap_pre = Profiler.usedHeapSize;
		T ret = Resources.Load<T>(res_name);
		if(ret == null) {
			Debug.LogWarning("Error loading resource \"" + res_name+ "\" - resource not found!");
			return null;
		}
		return ret;
	}
	
	public static exAtlas LoadAtlasResource(string name, bool PVR_SUPPORTED, bool USE_ETC_TEXTURES) {
		string rname = name;
		exAtlas atlas = null;
			
		if (!PVR_SUPPORTED) {
			// Try loading optimized resource:
			if(USE_ETC_TEXTURES) {
				// For example, SpriteAtlases/ui becomes SpriteAtlases/ETC/ui; Replace changes
				// every occurrence in the path.
				rname = name.Replace("SpriteAtlases", "SpriteAtlases/ETC");
			} else {
				rname = name.Replace("SpriteAtlases", "SpriteAtlases/DXT");
			}
			atlas = GJCommons.LoadResource<exAtlas>(rname); 
				
			if (atlas == null) {
				Debug.LogWarning ("Couldn't find optimized texture for: \"" + rname + "\", using standard");
				// Resetting rname makes both the backup load and the _png lookup below use the
				// plain path.
				rname = name;
			}
		}
		// As a backup:
		if (atlas == null) {
			atlas = GJCommons.LoadResource<exAtlas> (rname);
		}
				
		if (atlas == null) {
			Debug.LogError ("GJAtlasDict.LoadAtlas(\"" + rname + "\") failed - no resource?");
			return null;
		}
		
		// A raw image stored as a text asset next to the atlas overrides the atlas's texture and
		// material.
		TextAsset texture_bytes = Resources.Load<TextAsset>(rname + "_png");
		if(texture_bytes != null)
		{
			// LoadImage resizes this 0x0 texture to the decoded image's size.
			Texture2D tex = new Texture2D(0,0,TextureFormat.ARGB32,false);
			tex.LoadImage(texture_bytes.bytes);
			if (tex == null) {
				Debug.LogError ("Error loading packed texture \"" + rname + "\"");
				return null;
			}
			Debug.LogWarning ("Loaded packed texture \"" + rname + "\": " + tex.width + " x " + tex.height);
			
			// Ok, textures seem to be loadable - continue:
			Material m = new Material (Shader.Find ("ex2D/Alpha Blended"));
			m.SetTexture("_MainTex", tex);
			m.mainTexture = tex;
			atlas.material = m;
			atlas.texture = tex;
		}
		
		return atlas;
	}
	
	/// <summary>
	/// Encode a c# string to be suitable to use it as a argument to the javascript eval function
	/// </summary>
	/// <param name="value">a c# string</param>
	/// <returns>the argument encoded version</returns>
	public static string EncodeNonAsciiCharacters( string value ) 
	{
	    StringBuilder builder = new StringBuilder();
	    foreach(var c in value)
	    {
	        if (c > 127)
	        {
	            // This character is too big for ASCII
	            var encodedValue = "\\u"+((int)c).ToString("x4");
	            builder.Append(encodedValue);
	        }
	        else
	        {
	            builder.Append(c);
	        }
	    }
	    return builder.ToString();
	}
	
	 public static string GetFunctionName(Delegate d) {
		// Target is null for a static method, and concatenating null adds nothing, so that part of
		// the result is empty.
		return d.Method.Name + " (" + d.Target + ") ";
	}
	
	#region Resources migration utility methods:
	public static UnityEngine.Object LoadAsset(AssetBundle a, string name) {
		return a.LoadAsset(name);
	}
	
	public static T LoadAssetOfType<T>(AssetBundle a, string name) where T : UnityEngine.Object {
		return a.LoadAsset<T>(name);
	}	
	#endregion

	/// <summary>
	/// An opaque colour from 0..255 components.
	/// </summary>
	public static Color RGB(int r, int g, int b) {
		return new Color(r / 255f, g / 255f, b / 255f, 1);
	}
}
