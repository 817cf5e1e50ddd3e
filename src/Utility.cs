/*
 * Static helpers for time, paths, find-or-create objects, a recursive search by name, setters for
 * text, image and button components, and reading comma-separated data files from resources.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 共通ユーティリティ
/// </summary>
public class Utility
{
	/// <summary>
	/// 一日の秒数
	/// </summary>
	public const int DAYSEC = 24 * 60 * 60;
	/// <summary>
	/// 動画回復のクールタイム
	/// </summary>
	public const int CURE_SEC = 30 * 60;
	/// <summary>
	/// ラッキーダイヤの間隔
	/// </summary>
	public const int LUCKY_SEC = 3 * 60 * 60;

	public static void LOG( string str )
	{
		Debug.Log( str );
	}

	public static long currentTimeSeconds()
	{
		// Whole seconds since the Unix epoch in UTC, the same unit as the constants above.
		return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	public static string persistentDataPath()
	{
		// The trailing slash lets callers append a file name directly.
		return Application.persistentDataPath + "/";
	}

	public static GameObject GameobjectFindOrNew( string name )
	{
		// GameObject.Find only finds active objects, so an inactive object with this name leads to
		// a second one being created.
		GameObject g = GameObject.Find( name );
		if( null == g )
		{
			g = new GameObject( name );
		}
		return g;
	}

	public static T ComponentFindOrNew<T>( GameObject g ) where T : Component
	{
		T c = g.GetComponent<T>();
		if( null == c )
		{
			c = g.AddComponent<T>();
		}
		return c;
	}

	/// <summary>
	/// 子オブジェクトを名前で探す（parentがnullならシーン全体）
	/// </summary>
	public static GameObject findChild( GameObject parent, string name )
	{
		// The search is depth-first in child order and the first match wins; through Transform it
		// also reaches inactive children, such as the Yes, No and panel children of the inactive
		// AppEndPopup, which the null-parent path through GameObject.Find would miss.
		if( null == parent ) return GameObject.Find( name );
		foreach( Transform t in childrenOf( parent.transform ) )
		{
			if( t.gameObject.name == name ) return t.gameObject;
			GameObject g = findChild( t.gameObject, name );
			if( null != g ) return g;
		}
		return null;
	}

	static System.Collections.Generic.IEnumerable<Transform> childrenOf( Transform t )
	{
		for( int i = 0; i < t.childCount; i++ ) yield return t.GetChild( i );
	}

	public static T getChildComponent<T>( GameObject parent, string name )
	{
		GameObject g = findChild( parent, name );
		// A missing child gives default(T), and the setters below use the result directly, so they
		// throw NullReferenceException when the child is missing.
		return null == g ? default(T) : g.GetComponent<T>();
	}

	public static void setComponentText( GameObject g, string str )
	{
		g.GetComponent<Text>().text = str;
	}

	public static void setChildComponentText( GameObject parent, string name, string str )
	{
		getChildComponent<Text>( parent, name ).text = str;
	}

	public static void setComponentImage( GameObject g, Sprite sprite )
	{
		g.GetComponent<Image>().sprite = sprite;
	}

	public static void setChildComponentImage( GameObject parent, string name, Sprite sprite )
	{
		getChildComponent<Image>( parent, name ).sprite = sprite;
	}

	public static void setComponentButtonListener( GameObject g, UnityAction action )
	{
		Button b = g.GetComponent<Button>();
		// Clearing first means repeated calls replace the handler instead of adding another.
		b.onClick.RemoveAllListeners();
		b.onClick.AddListener( action );
	}

	public static void setChildComponentButtonListener( GameObject parent, string name, UnityAction action )
	{
		setComponentButtonListener( findChild( parent, name ), action );
	}

	/// <summary>
	/// データファイルのテキスト（改行はLF）
	/// </summary>
	public static string LOAD( string filename )
	{
		TextAsset t = ResourceUtility.Instance.LoadResource( filename ) as TextAsset;
		if( null == t ) return string.Empty;
		// Carriage returns are removed so CRLF files split cleanly on '\n'.
		return t.text.Replace( "\r", string.Empty );
	}

	/// <summary>
	/// データファイルの指定行をカンマで分けたもの
	/// </summary>
	public static string[] LOAD_LINE( string filename, int line )
	{
		string[] lines = LOAD( filename ).Split( '\n' );
		if( line < 0 || lines.Length <= line ) return new string[0];
		return lines[line].Split( ',' );
	}

	public static string LIST_ITEM( string[] list, int index )
	{
		if( null == list || index < 0 || list.Length <= index ) return string.Empty;
		// Items hold commas as "-*-COMMA-*-" because the line was already split on ','; an
		// out-of-range index or a null list gives "".
		return list[index].Replace( "-*-COMMA-*-", "," );
	}
}
