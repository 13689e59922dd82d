using System.Text;

/// <summary>
/// A reusable StringBuilder segment that GJStringSplitter yields; it reads as the text it holds.
/// </summary>
public class GJStringBuilder
{
	public StringBuilder sb;

	public GJStringBuilder(StringBuilder sb)
	{
		this.sb = sb;
	}

	public int Length
	{
		get { return sb.Length; }
		set { sb.Length = value; }
	}

	public override string ToString()
	{
		return sb.ToString();
	}

	public static implicit operator string(GJStringBuilder b)
	{
		return b == null ? null : b.sb.ToString();
	}
}
