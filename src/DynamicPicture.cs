/*
 * Wraps one textured sprite GameObject cloned from a cached prefab and gives control over its
 * position, scale, mirroring, tint and fade, plus explicit teardown. Init loads the texture either
 * as a Texture resource or by decoding image bytes from a TextAsset, optionally with a companion
 * alpha texture. It then builds a material and attaches a MaskotAlphaBlendController. After
 * Destroy, active is false, so the position, tint and mirror setters silently do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class DynamicPicture
{
	private GameObject go;

	private Mesh mesh;

    /// <summary>
    /// Loaded on first use and shared by all instances.
    /// </summary>
    private static GameObject prefab = null;
    private static string DEFAULT_SHADER = "Particles/Alpha Blended";

	public string pic_name = string.Empty;  
    private bool active = true;

    /// <summary>
    /// Set only on the Texture-resource path; Destroy uses whether it is null to tell decoded
    /// textures apart.
    /// </summary>
    private Texture loaded_res = null;

    public static int prefab_layer = 1;

    private static Texture2D empty_texture = new Texture2D(2, 2);
    private bool alpha_layered = false;
    private Texture second_texture;

    public MaskotAlphaBlendController controller = null;

    /// <summary>
    /// An empty shader name falls back to DEFAULT_SHADER. If the prefab cannot be loaded, go stays
    /// unset. If the texture cannot be loaded, the object exists without a material or controller,
    /// so controller stays null.
    /// </summary>
    void Init(string picture_name, string shader_name, bool is_binary, Vector2 resolution)
    {
        if (shader_name == string.Empty)
        {
            shader_name = DEFAULT_SHADER;
        }

        active = true;
        loaded_res = null;

        pic_name = picture_name;

        // load prefab branch

        if (prefab == null)
        {
            prefab = GJCommons.LoadResource("simple_sprite_prefab") as GameObject;

            if (prefab == null)
            {
                Debug.LogError("Error loading simple_sprite_prefab prefab!");
                return;
            }
        }

        this.second_texture = null;
        go = GameObject.Instantiate(prefab, new Vector3(0, 0, -10), Quaternion.Euler(new Vector3(90f, -180f, 0f))) as GameObject;
        MeshFilter mf = go.GetComponent<MeshFilter>();
        mesh = mf.mesh;
        go.name = "DynamicPicture Sprite";
        go.layer = prefab_layer;

        // load picture branch
        Texture tex = null, second_texture = null;
        
        // On the binary path, Texture2D.LoadImage decodes the bytes and resizes the texture to the
        // image, so resolution only sets the initial size. A resource named picture_name +
        // "_alpha" adds a second texture and switches to a shader that reads it as _MainTex2.
        if (is_binary)
        {
            TextAsset t = GJCommons.LoadResource<TextAsset>(picture_name);
            if (t != null)
            {
                Texture2D rt = new Texture2D((int)resolution.x, (int)resolution.y, TextureFormat.ARGB32, false);
                rt.LoadImage(t.bytes);
                Resources.UnloadAsset(t);

                tex = rt;

                TextAsset t2 = GJCommons.LoadResource<TextAsset>(picture_name + "_alpha");
                if (t2 != null)
                {
                    alpha_layered = true;
                    Texture2D rt2 = new Texture2D((int)resolution.x, (int)resolution.y, TextureFormat.ARGB32, false);
                    rt2.LoadImage(t2.bytes);
                    Resources.UnloadAsset(t2);
                    second_texture = rt2;

                    shader_name = "ex2D/Alpha Blended ETC NotDouble";
                }
            }
        }
        else
        {
            loaded_res = GJCommons.LoadResource(picture_name) as Texture;
            tex = loaded_res;
        }

        if (tex == null)
        {
            Debug.Log("Error loading pic resource " + picture_name);
            return;
        }

        Debug.Log("Loaded texture '" + picture_name + "', size: " + tex.width + " x " + tex.height);

        Shader shader = Shader.Find(shader_name);
        if (shader == null)
        {
            Debug.LogError("Shader '" + shader_name + "' not found!");
        }
        Material mat = new Material(shader);
        mat.SetTexture("_MainTex", tex);
        if (second_texture != null)
        {
            mat.SetTexture("_MainTex2", second_texture);
            this.second_texture = second_texture;
        }
        
        mat.mainTexture = tex;
        // The prefab is rotated so that local X and Z span the picture, at one unit per ten
        // pixels: for example, a 512 x 256 texture gives scale (51.2, 1, 25.6).
        go.transform.localScale = new Vector3((tex.width * 1.0f) / 10.0f, 1.0f, (tex.height * 1.0f) / 10.0f);
        go.GetComponent<Renderer>().material = mat;


        // dynamic picture controll
        controller = go.AddComponent<MaskotAlphaBlendController>();
        controller.Init(go.GetComponent<Renderer>());
    }
    
    public Material material
    {
        get
        {
            return go.GetComponent<Renderer>().material;
        }
    }

    public void SetZ(float z)
    {
        if (!active) return;

        go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, z);
    }

	public void SetXY(float x, float y)
	{
        if (!active) return;

		go.transform.position = new Vector3(x, go.transform.position.y, go.transform.position.z);
		go.transform.position = new Vector3(go.transform.position.x, y, go.transform.position.z);
	}

    public void SetX(float x)
    {
        if (!active) return;

        go.transform.position = new Vector3(x, go.transform.position.y, go.transform.position.z);
    }
    public void SetY(float y)
    {
        if (!active) return;
        go.transform.position = new Vector3(go.transform.position.x, y, go.transform.position.z);
    }

	public Vector3 position
	{
		get
		{
			return go.transform.position;
		}
	}

    public void SetTint(Color c)
    {
        if (!active) return;

        go.GetComponent<Renderer>().material.SetColor("_TintColor", c);
    }
    /// <summary>
    /// The tint keeps grey 0.5 colour channels and halves the alpha: SetAlpha(1) gives (0.5, 0.5,
    /// 0.5, 0.5). OnFadeOut(0.25) calls SetAlpha(0.75), which gives tint alpha 0.375.
    /// </summary>
    public void SetAlpha(float a)
    {
        SetTint(new Color(0.5f, 0.5f, 0.5f, a / 2f));
    }
    public void OnFadeIn(float percent)
    {
        SetAlpha(percent);
    }
    public void OnFadeOut(float percent)
    {
        SetAlpha(1.0f - percent);
    }

    public void Mirror()
    {
        if (!active) return;

        // Negating X flips the picture horizontally, and a second call restores it.
        go.transform.localScale = new Vector3(-go.transform.localScale.x, go.transform.localScale.y, go.transform.localScale.z);
    }

    /// <summary>
    /// Replaces the whole scale, dropping both the texture-size scale from Init and any sign set by
    /// Mirror.
    /// </summary>
    public void SetScale(float s)
    {
        go.transform.localScale = Vector3.one * s;
    }
    public void SetScaleXY(float sx, float sy)
    {
        // Z carries the height, matching Init's use of Z for texture height.
        go.transform.localScale = new Vector3(sx, sy, sy);
    }

    /// <summary>
    /// Write-only; it multiplies the current scale, so repeated sets compound.
    /// </summary>
    public float scale
    {
        set
        {
            float s = value;
            go.transform.localScale = go.transform.localScale * s;
        }
    }

    /// <summary>
    /// Returns 0 once Destroy has cleared go.
    /// </summary>
    public int height
    {
        get
        {
            if (go == null || go.GetComponent<Renderer>().material.mainTexture == null) 
                return 0;
            return go.GetComponent<Renderer>().material.mainTexture.height;
        }
    }

    public int width
    {
        get
        {
            if (go == null || go.GetComponent<Renderer>().material.mainTexture == null) 
                return 0;
            return go.GetComponent<Renderer>().material.mainTexture.width;
        }
    }

    public DynamicPicture(string picture_name)
    {
        Init(picture_name, string.Empty, false, Vector2.zero);
    }
    public DynamicPicture(string picture_name, string shader_name)
    {
        Init(picture_name, shader_name, false, Vector2.zero);
    }
    public DynamicPicture(string picture_name, string shader_name, bool is_binary, Vector2 resolution)
    {
        Init(picture_name, shader_name, is_binary, resolution);
    }

    public DynamicPicture(string picture_name, string shader_name, bool is_binary)
    {
        Init(picture_name, shader_name, is_binary, Vector2.zero);
    }

    /// <summary>
    /// GameObject.Destroy defers removal to the end of the frame, so go still tests non-null below
    /// and its material can still be cleaned up. After the textures are freed, they are replaced
    /// with empty_texture so the material no longer holds them. The fields are then cleared and a
    /// full garbage collection is forced.
    /// </summary>
    public void Destroy()
    {
        Debug.Log("DynamicPicture.Destroy()");

        GameObject.Destroy(go);

        active = false;

        if (go != null && go.GetComponent<Renderer>() != null && go.GetComponent<Renderer>().material != null)
        {
            try
            {
                // Textures made with new Texture2D are destroyed, as unloading them throws;
                // any other exception is swallowed.
                if (loaded_res == null && controller != null)
                    UnityEngine.Object.Destroy(go.GetComponent<Renderer>().material.mainTexture);
                else
                    Resources.UnloadAsset(go.GetComponent<Renderer>().material.mainTexture);

                if (second_texture != null)
                {
                    UnityEngine.Object.Destroy(second_texture);
                }

                // Asks Unity to release assets that nothing references any more.
                Resources.UnloadUnusedAssets();
            }
            catch (System.Exception)
            { }
            go.GetComponent<Renderer>().material.SetTexture("_MainTex", empty_texture);
            go.GetComponent<Renderer>().material.mainTexture = empty_texture;

            if (second_texture != null)
            {
                go.GetComponent<Renderer>().material.SetTexture("_MainTex2", empty_texture);
                second_texture = null;
            }
        }       

        go = null;
        loaded_res = null;
        mesh = null;

        GC.Collect();
    }
}
