/*
 * Animates a fixed flock of ten bird sprites that drift across the screen in one of five headings,
 * wrap around a padded screen area and shift with camera movement for parallax. The constructor
 * places each bird at random, gives it a heading and a random animation offset, then builds a
 * lookup table from heading and frame number to atlas sprite index. Update advances a shared frame
 * counter every FRAME_LEN seconds and moves each bird by its velocity. It picks a new heading
 * whenever a bird wraps, and swaps in the sprite for that bird's heading and current frame.
 */
using UnityEngine;

[System.Serializable]
public class Birds : GJParticleSystem
{
    /// <summary>
    /// Shared animation tick, advanced in Update once per elapsed FRAME_LEN; each bird adds its own
    /// param1 offset to it.
    /// </summary>
    protected int counter;

    protected int FRAME_0 = 0;
    /// <summary>
    /// Time of the last frame advance in GJCommon.ticks_in_seconds units; seeded in the constructor
    /// so the first advance waits a full FRAME_LEN.
    /// </summary>
    protected float last_time;
    /// <summary>
    /// Margin around the screen used for random placement; wrapping and parallax use twice this
    /// value, 1000.
    /// </summary>
    protected int PADDING = 500;

    /// <summary>
    /// Highest frame number looked up per heading; the table covers frames FRAME_0 to FRAME_MAX
    /// inclusive.
    /// </summary>
    protected int FRAME_MAX = 10;
    protected float FRAME_LEN = 0.05f;
    protected float SPEED_X = 0.6f;
    protected float SPEED_Y = 0.15f;

    /// <summary>
    /// Highest heading number; headings run 0 to 4 and index the first dimension of sprite_indexes.
    /// </summary>
    protected int MAX_DIRECTION = 4;
    /// <summary>
    /// Atlas sprite index by [heading, frame]; only the first 5 by 11 entries are filled.
    /// </summary>
    protected int[,] sprite_indexes = new int[20,50];

    /// <summary>
    /// Camera offsets are multiplied by this before moving birds, so birds shift 1.4 times as far
    /// as the camera.
    /// </summary>
    public static float PARALLAX_K = 1.4f;

    protected static int MAX_BIRDS = 10;

    public Birds()
        :
            base(MAX_BIRDS, string.Empty)
    {
        last_time = GJCommon.ticks_in_seconds;
        // Virtual hook run from the constructor: an override runs after field initializers but
        // before any derived constructor body.
        OnInit();
        // All birds share one atlas and start on its first sprite. Each also gets a random
        // position inside the padded area, a random heading, and a frame offset from 0 to 6, since
        // integer Random.Range excludes its upper bound.
        exAtlas a = GJCommons.LoadResource("SpriteAtlases/flying_objects") as exAtlas;
        for (int i = particles.Count, j = 0; j < i; j++)
        {
            GJParticle p = particles[j];
            p.spr.SetSprite(a, 0, false);
            p.SetRandomPos((float) PADDING);
            RandomDirection(p);
            p.param1 = Random.Range(0, 7);
        }

        // Resolves sprite names once so Update only indexes the table; the atlas is read through
        // particles[0], so at least one particle must exist. Missing names are logged and stored
        // as -1.
        for (int i = 0; i <= MAX_DIRECTION; i++)
        {
            for (int v = FRAME_0; v <= FRAME_MAX; v++)
            {
                int j = particles[0].spr.atlas.GetIndexByName(GetSpriteName(i, v));
                
                if (j == -1)
                {
                    Debug.LogError("Couldn't find sprite for a bird dir: " + i + ", n: " + v + ", spr_name: " + GetSpriteName(i, v));
                }
                sprite_indexes[i, v] = j;
            }
        }
    }

    /// <summary>
    /// Constructs a bird system; this method keeps no reference to it.
    /// </summary>
    public static void Create()
    {
        new Birds();
    }

    protected virtual void OnInit()
    {
    }

    /// <summary>
    /// Heading 2, frame 3 gives bird_up_r_0003; heading 0, frame 10 gives bird_r_0010, since only
    /// numbers below 10 get the extra zero.
    /// </summary>
    protected virtual string GetSpriteName(int dir, int nn)
    {
        string n = "" + nn;
        if (nn < 10) n = "0" + n;

        return "bird_" + GetSpriteNameByDirection(dir) + "_00" + n;
    }


    /// <summary>
    /// Only right-facing art is named: headings 1 and 4 reuse right sprites and RandomDirection
    /// mirrors them; any other heading yields an empty segment.
    /// </summary>
    protected virtual string GetSpriteNameByDirection(int d)
    {
        string ss = string.Empty;
        switch (d)
        {
            case 0:
                ss = "r";
                break;
            case 1:
                ss = "r";
                break;
            case 2:
                ss = "up_r";
                break;
            case 3:
                ss = "down_r";
                break;
            case 4:
                ss = "up_r";
                break;
        }

        return ss;
    }


    /// <summary>
    /// Returns a heading from 0 to MAX_DIRECTION; integer Random.Range excludes its upper bound, so
    /// passing MAX_DIRECTION + 1 makes 4 reachable.
    /// </summary>
    protected int GenerateRandomDirN()
    {
        int direcrion_n;
        do {
            direcrion_n = Random.Range(0, MAX_DIRECTION + 1);
        } while (direcrion_n > MAX_DIRECTION);
        
        return direcrion_n;
    }

    /// <summary>
    /// Headings 0 and 1 move shallowly with vy of SPEED_Y, while headings 2 to 4 move diagonally
    /// with vy equal to SPEED_X. Sprites are mirrored for leftward motion so the facing matches vx.
    /// </summary>
    protected void RandomDirection(GJParticle p)
    {
        int direcrion_n = GenerateRandomDirN();
        switch (direcrion_n)
        {
            //RIGHT-DOWN
            case 0:
                if (p.spr.isHFlipped) p.spr.HFlip();
                p.vx = SPEED_X;
                p.vy = -SPEED_Y;
                break;
            //LEFT-UP
            case 1:
                if (!p.spr.isHFlipped) p.spr.HFlip();
                p.vx = -SPEED_X;
                p.vy = SPEED_Y;
                break;
            //RIGHT-UP
            case 2:
                if (p.spr.isHFlipped) p.spr.HFlip();
                p.vx = SPEED_X;
                p.vy = SPEED_X;
                break;
            //RIGHT-DOWN
            case 3:
                if (p.spr.isHFlipped) p.spr.HFlip();
                p.vx = SPEED_X;
                p.vy = -SPEED_X;
                break;
            //LEFT-UP
            case 4:
                if (!p.spr.isHFlipped) p.spr.HFlip();
                p.vx = -SPEED_X;
                p.vy = SPEED_X;
                break;
        }
        // Stored so Update takes animation frames from this heading's row.
        p.param2 = direcrion_n;
    }

    /// <summary>
    /// Each bird shifts by the camera offset scaled by PARALLAX_K and wraps within the 1000-unit
    /// margin, then the base class handles the offset.
    /// </summary>
    public override void OnSetCameraOffset(float x, float y)
    {
        int j = 0;
        float pad2 = (float) PADDING * 2;
        foreach (GJParticle p in particles)
        {
            p.MoveBy(x * PARALLAX_K, y * PARALLAX_K, pad2);
            j++;
        }
        base.OnSetCameraOffset(x, y);
    }

    protected override void Update()
    {
        float pad2 = (float) PADDING * 2;
        // A frame advances only when more than FRAME_LEN, 0.05 s, has passed, so at most once per
        // Update.
        bool change_frame = GJCommon.ticks_in_seconds - last_time > FRAME_LEN;
        if (change_frame)
        {
            counter++;
            last_time = GJCommon.ticks_in_seconds;
        }

        for (int i = particles.Count - 1; i >= 0; i--)
        {
            GJParticle p = particles[i];
            // Move returns true when the bird wrapped to the other side, and a wrapped bird gets a
            // fresh heading.
            if (p.Move(pad2)) RandomDirection(p);

            if (change_frame) {
                // The frame index cycles through 0 to 8: counter 12 with param1 5 gives 17 % 9 =
                // 8.
                int new_index = (counter + p.param1) % (FRAME_MAX - 1);
                p.spr.SetSprite(p.spr.atlas, sprite_indexes[p.param2, new_index], false);
            }
        }

        // Alpha updates run only while fading_alpha is nonzero.
        if (this.fading_alpha != 0)
        {
            UpdateAlpha();
        }
    }
}
