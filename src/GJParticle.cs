/*
 * Wraps one instantiated GameObject as a screen particle with a cached position, a per-update
 * velocity and free parameter slots for the owning system. Position setters keep the cached
 * coordinates and the transform in step. Move adds the velocity and MoveBy an arbitrary offset,
 * and both then wrap the particle across when it leaves the screen area grown by a padding. The
 * sprite component, when present, carries colour, scale and the sprite frame.
 */
using UnityEngine;

[System.Serializable]
public class GJParticle
{
    public exSprite spr;
    public GameObject go;
    public Transform transform;

    public float vx, vy;
    public int param1, param2;
    public string param_str = string.Empty;

    protected float _x, _y, _z;

    private float scale_x = 1f;
    private float scale_y = 1f;

    public GJParticle(GameObject prefab, string sprite_name, float x, float y, float z)
    {
        // On a null prefab nothing is instantiated, so go, transform and spr remain null.
        if (prefab == null)
        {
            Debug.LogError("Trying to create particle with null prefab!");
            return;
        }
        go = Object.Instantiate(prefab, new Vector3(x, y, z), Quaternion.Euler(Vector3.zero)) as GameObject;
        transform = go.transform;
        _x = x;
        _y = y;
        _z = z;

        spr = go.GetComponent("exSprite") as exSprite;

        // An empty name keeps whatever sprite the prefab already shows.
        if (spr != null && sprite_name != string.Empty)
        {
            int index = spr.atlas.GetIndexByName(sprite_name);
            spr.SetSprite(spr.atlas, index, false);
        }
    }

    public float x
    {
        get { return _x; }
        set
        {
            _x = value;
            transform.position = new Vector3(value, transform.position.y, transform.position.z);
        }
    }

    public float y
    {
        get { return _y; }
        set
        {
            _y = value;
            transform.position = new Vector3(transform.position.x, value, transform.position.z);
        }
    }


    public void SetXY(float x, float y)
    {
        // Keeps the cached z, so x and y moves never change depth.
        transform.position = new Vector3(x, y, _z);
        _x = x;
        _y = y;
    }

    public float alpha
    {
        set { spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, value); }
    }

    /// <summary>
    /// Converts radians to degrees measured from pi: pi gives 0 and 0 gives 180. Transform.Rotate
    /// adds to the current rotation rather than replacing it.
    /// </summary>
    public float rotation
    {
        set
        {
            float iro = value;
            iro = -(iro - Mathf.PI) / Mathf.PI * 180;
            transform.Rotate(0, 0, iro);
        }
    }

    public void SetRandomPos(float padding)
    {
        x = Random.Range(-GJParticleSystem.scr_w2 - padding, GJParticleSystem.scr_w2 + padding);
        y = Random.Range(-GJParticleSystem.scr_h2 - padding, GJParticleSystem.scr_h2 + padding);
    }

    public void SetRandomPos()
    {
        SetRandomPos(0f);
    }

    /// <summary>
    /// Each axis is checked on its own and shifted toward the opposite side by screen size plus
    /// padding2, so both axes can wrap in one call. Returns true if any shift happened, which
    /// callers read as a wrap.
    /// </summary>
    public bool FixCoordinates(float padding2)
    {
        bool fixed_coords = false;
        if (_x > GJParticleSystem.scr_w2 + padding2)
        {
            x -= (float) (GlobalPrefs.screen_width + padding2);
            fixed_coords = true;
        }

        if (_y > GJParticleSystem.scr_h2 + padding2)
        {
            y -= (float) (GlobalPrefs.screen_height + padding2);
            fixed_coords = true;
        }

        if (_x < -GJParticleSystem.scr_w2 - padding2)
        {
            x += (float) (GlobalPrefs.screen_width + padding2);
            fixed_coords = true;
        }

        if (_y < -GJParticleSystem.scr_h2 - padding2)
        {
            y += (float) (GlobalPrefs.screen_height + padding2);
            fixed_coords = true;
        }
        return fixed_coords;
    }

    public void FixCoordinates()
    {
        FixCoordinates(0f);
    }

    public void MoveBy(float dx, float dy)
    {
        MoveBy(dx, dy, 0f);
    }

    public void MoveBy(float dx, float dy, float padding2)
    {
        SetXY(_x + dx, _y + dy);
        FixCoordinates(padding2);
    }


    public bool Move()
    {
        return Move(0f);
    }

    /// <summary>
    /// Advances by vx and vy, then wraps; the result tells the caller the particle crossed an edge.
    /// </summary>
    public bool Move(float padding2)
    {
        SetXY(_x + vx, _y + vy);
        return FixCoordinates(padding2);
    }

    /// <summary>
    /// Sets sprite scale equally on both axes; reading returns the x value.
    /// </summary>
    public float scale
    {
        get { return scale_x; }
        set
        {
            scale_x = scale_y = value;
            spr.scale = new Vector2(value, value);
        }
    }
}
