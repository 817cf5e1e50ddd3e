/*
 * Wraps text by estimating widths: characters below 0x80 count as half the font size and all
 * others as a full one. For example, at width 100 and size 20, a sixth full-width character would
 * reach 120, so a newline goes before it, unless it is in NOT_HEAD.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// 禁則処理：テキストの幅で改行し、閉じ括弧・句読点は行頭に置かない
/// </summary>
public class KINSOKU
{
	private const string NOT_HEAD = "、。，．・：；？！）」』】〕〉》’”ーぁぃぅぇぉっゃゅょゎァィゥェォッャュョヮ…‥,.:;!?)]}";

	public static string chk( string text, GameObject textObject )
	{
		Text t = textObject.GetComponent<Text>();
		float width = textObject.GetComponent<RectTransform>().sizeDelta.x;
		float size = t.fontSize;
		StringBuilder sb = new StringBuilder();
		float x = 0f;
		foreach( char c in text )
		{
			if( c == '\n' )
			{
				sb.Append( c );
				x = 0f;
				continue;
			}
			float w = ( c < 0x80 ) ? size * 0.5f : size;
			// The 0 < x test stops a newline from being put before the first character of a line.
			if( width < x + w && 0f < x && NOT_HEAD.IndexOf( c ) < 0 )
			{
				sb.Append( '\n' );
				x = 0f;
			}
			sb.Append( c );
			x += w;
		}
		return sb.ToString();
	}
}
