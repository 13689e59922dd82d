using UnityEngine;

/// <summary>
/// Feeds the round progress shader ("GameJam/AngleShader") of a progress bar sprite: angle is the
/// part of the circle left uncovered, in radians (0 to 2 pi), passed to the material as "_Angle".
/// </summary>
public class AngleShader : MonoBehaviour
{
	private exSprite spr;
	private float _angle;

	public void OnSetSprite(exSprite s)
	{
		spr = s;
		angle = _angle;
	}

	public float angle
	{
		get { return _angle; }
		set
		{
			_angle = value;
			if (spr != null)
				spr.GetComponent<Renderer>().material.SetFloat("_Angle", value);
		}
	}
}
