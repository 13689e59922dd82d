/// <summary>
/// Seagulls flying over the town: the birds' flight with the seagull frames
/// ("seagull_r_00NN", "seagull_up_r_00NN", "seagull_down_r_00NN") of the flying objects atlas.
/// </summary>
[System.Serializable]
public class Seagulls : Birds
{
	public Seagulls()
	{
	}

	public new static void Create()
	{
		new Seagulls();
	}

	protected override string GetSpriteName(int dir, int nn)
	{
		return "seagull" + base.GetSpriteName(dir, nn).Substring("bird".Length);
	}
}
