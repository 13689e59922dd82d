using System.Text;
using UnityEngine;

/// <summary>
/// Line wrapping of a GUI text field (the other half of GJTextField is GJTextField.js.cs).
/// </summary>
public partial class GJTextField
{
	/// <summary>
	/// Breaks value into lines at spaces so that no line is wider than the element's text box
	/// (SOLRADORElement.width); a single word wider than the box keeps its own line. Line breaks
	/// already in value stay. A one-line font is not wrapped. Sets text_width to the width of the
	/// widest line, in the element's base units.
	/// </summary>
	public string WrapText(string value)
	{
		if (value == null)
			value = string.Empty;
		string result = value;
		float sx = Mathf.Abs(spr.scale.x);
		if (sx == 0)
			sx = 1;
		if (spr.useMultiline)
		{
			float box = el.width / sx;
			StringBuilder sb = new StringBuilder();
			string[] paragraphs = value.Split('\n');
			for (int p = 0; p < paragraphs.Length; p++)
			{
				if (p > 0)
					sb.Append('\n');
				string line = string.Empty;
				foreach (string word in paragraphs[p].Split(' '))
				{
					string candidate = line.Length == 0 ? word : line + " " + word;
					if (line.Length != 0 && MeasureLine(candidate) > box)
					{
						sb.Append(line);
						sb.Append('\n');
						line = word;
					}
					else
						line = candidate;
				}
				sb.Append(line);
			}
			result = sb.ToString();
		}
		spr.text = result;
		text_width = (int)(spr.width * sx / SOLRADOREngine.multiplier);
		return result;
	}

	private float MeasureLine(string line)
	{
		spr.text = line;
		return spr.width;
	}
}
