using System;
using UnityEngine;

/// <summary>
/// A particle effect of an iso object's rotation: the effect prefab's name (loaded from
/// Resources/RESOURCE_PATH), its offset from the object and, for smoke, the emitter settings
/// (sizes p1, energies p2, local velocity v1, size growth f1).
/// </summary>
[Serializable]
public class GJParticleEffectDescription
{
	[NonSerialized]
	public static string RESOURCE_PATH = "ParticleEffects/";

	public string name = string.Empty;
	public float x;
	public float y;
	public float p1_min;
	public float p1_max;
	public float p2_min;
	public float p2_max;
	public Vector3 v1;
	public float f1;
}
