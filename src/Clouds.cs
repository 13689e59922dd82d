/*
 * Creates and drifts a small set of cloud prefabs, each wrapping around a padded screen area and
 * shifting with the camera at two parallax rates. Create loads the prefab and material only when
 * GlobalPrefs.clouds is set and builds one particle per entry summed from MAX_CLOUDS, five in all.
 * The constructor gives every child particle renderer the shared material and a drift velocity.
 * Update then moves each cloud by that velocity.
 */
using UnityEngine;

[System.Serializable]
public class Clouds : GJParticleSystem
{
    public static Material material;
    private static GameObject cloud_prefab;

    /// <summary>
    /// Group sizes; the sum sets the cloud count and the first entry splits speed and parallax
    /// rate.
    /// </summary>
    protected static int[] MAX_CLOUDS = new int[]{2, 0, 0, 3};
    private static int PADDING = 500;

    /// <summary>
    /// Holds the most recently constructed instance.
    /// </summary>
    protected static Clouds me;

    public Clouds(int max_part, GameObject pf) : base(max_part, pf)
    {
        for (int i = 0; i < particles.Count; i++)
        {
            GJParticle p = particles[i];
            Component[] ps = p.go.GetComponentsInChildren(typeof(ParticleSystem));
            for (int j = ps.Length - 1; j >= 0; j--)
            {
                ps[j].GetComponent<Renderer>().sharedMaterial = material;
            }

            p.vx = 0.25f;
            p.vy = -0.1f;
            // Clouds at index 2 and above drift at half speed, 0.125 and -0.05 per update.
            if (i >= MAX_CLOUDS[0]) {
                p.vx /= 2f;
                p.vy /= 2f;
            }

            p.SetRandomPos((float) PADDING);
        }
        me = this;
    }

    public static void Create()
    {
        if (!GlobalPrefs.clouds) return;
        cloud_prefab = UnityEngine.Resources.Load("Clouds/FK_cloud_1") as GameObject;
        material = UnityEngine.Resources.Load("Clouds/cloud_material") as Material;

        new Clouds(MAX_CLOUDS[0] + MAX_CLOUDS[1] + MAX_CLOUDS[2] + MAX_CLOUDS[3],
            cloud_prefab);
    }

    public static void SetAlpha(float alpha)
    {
    }

    public override void OnSetCameraOffset(float x, float y)
    {
        int j = 0;
        float pad2 = (float) PADDING * 2;
        foreach (GJParticle p in particles)
        {
            // Indexes 0 to MAX_CLOUDS[0] inclusive move twice as far as later ones: with x 10 and
            // retina_factor 1, index 0 moves 40 and index 3 moves 20.
            float rate = j > MAX_CLOUDS[0] ? 1 : 2;
            p.MoveBy(x * rate * 2f / GlobalPrefs.retina_factor, y * rate * 2f / GlobalPrefs.retina_factor, pad2);
            j++;
        }
        base.OnSetCameraOffset(x, y);
    }


    protected override void Update()
    {
        float pad2 = (float) PADDING * 2;
        for (int i = particles.Count - 1; i >= 0; i--)
        {
            particles[i].Move(pad2);
        }

        if (fading_alpha != 0)
        {
            UpdateAlpha();
        }
    }
}
