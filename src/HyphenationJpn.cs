using System.Text;
using UnityEngine;
using UnityEngine.UI;

// Breaks Japanese text into lines that fit the Text's width, keeping Latin words whole and
// never starting a line with closing punctuation or small kana.
[RequireComponent(typeof(Text))]
public class HyphenationJpn : MonoBehaviour
{
	const string noLineStart = "、。，．,.・：；:;？！?!ー～…）」』】〕〉》］｝)]}ぁぃぅぇぉっゃゅょゎァィゥェォッャュョヮヵヶ";

	public string text
	{
		set
		{
			Text ui = GetComponent<Text>();
			ui.text = Wrap(value ?? "", ui.rectTransform.rect.width, ui.fontSize);
		}
	}

	// Width estimate: full-width characters take fontSize, half-width ones half of it.
	static float CharWidth(char c, int fontSize)
	{
		return c < 0x80 || (c >= 0xFF61 && c <= 0xFF9F) ? fontSize * 0.5f : fontSize;
	}

	static string Wrap(string source, float width, int fontSize)
	{
		if (width <= 0f || fontSize <= 0)
			return source;
		StringBuilder result = new StringBuilder();
		float lineWidth = 0f;
		int i = 0;
		while (i < source.Length)
		{
			if (source[i] == '\n')
			{
				result.Append('\n');
				lineWidth = 0f;
				i++;
				continue;
			}
			// A unit is a Latin word or one character, with any following no-line-start characters.
			int end = i + 1;
			if (char.IsLetterOrDigit(source[i]) && source[i] < 0x80)
				while (end < source.Length && char.IsLetterOrDigit(source[end]) && source[end] < 0x80)
					end++;
			while (end < source.Length && noLineStart.IndexOf(source[end]) >= 0)
				end++;
			float unitWidth = 0f;
			for (int j = i; j < end; j++)
				unitWidth += CharWidth(source[j], fontSize);
			if (lineWidth > 0f && lineWidth + unitWidth > width)
			{
				result.Append('\n');
				lineWidth = 0f;
				if (source[i] == ' ')
				{
					i++;
					continue;
				}
			}
			result.Append(source, i, end - i);
			lineWidth += unitWidth;
			i = end;
		}
		return result.ToString();
	}
}
