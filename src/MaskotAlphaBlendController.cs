using UnityEngine;

/// <summary>
/// Sets the transparency of a mascot picture (DynamicPicture): the alpha of its material's tint.
/// </summary>
public class MaskotAlphaBlendController : MonoBehaviour
{
	private Renderer target;
	public float alpha = 1;

	public void Init(Renderer r)
	{
		target = r;
		SetAlpha(alpha);
	}

	public void SetAlpha(float a)
	{
		alpha = a;
		if (target == null)
			return;
		Color c = target.material.color;
		c.a = a;
		target.material.color = c;
	}
}
