/*
 * Caches sprites built from image bytes stored as TextAsset resources, keyed by name in a
 * singleton kept across scene loads. The async path starts a coroutine and tracks the name in
 * _loading until it ends; the immediate path loads synchronously. The setters read the cache,
 * optionally size the object to fit a box, and put the sprite on an Image, a RawImage or both.
 * resetRegistData empties both collections when the scene changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 画像キャッシュ（アセットバンドルの画像バイトからテクスチャを作る）
/// </summary>
public class _MyCache : MonoBehaviour
{
	private static _MyCache _instance = null;

	public static _MyCache Instance
	{
		get
		{
			if( null == _instance )
			{
				GameObject g = Utility.GameobjectFindOrNew( "_myCache" );
				_instance = Utility.ComponentFindOrNew<_MyCache>( g );
				DontDestroyOnLoad( g );
			}
			return _instance;
		}
	}

	private Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
	/// <summary>
	/// Names with a load in progress; checkFinishAllRoutine reports true when this is empty.
	/// </summary>
	private List<string> _loading = new List<string>();

	private Sprite createSprite( string name, byte[] bytes )
	{
		// The 2x2 size is only initial, since LoadImage resizes the texture to the decoded image;
		// bytes it cannot decode give null.
		Texture2D tex = new Texture2D( 2, 2 );
		if( !tex.LoadImage( bytes ) ) return null;
		tex.name = name;
		Sprite sp = Sprite.Create( tex, new Rect( 0f, 0f, tex.width, tex.height ), new Vector2( 0.5f, 0.5f ) );
		sp.name = name;
		return sp;
	}

	/// <summary>
	/// 非同期で画像を登録
	/// </summary>
	public void registTextureFromResourceBytesAsync( string name )
	{
		if( null == name || name.Length <= 0 ) return;
		// A name already cached or already loading is skipped, so repeated requests start at most
		// one coroutine.
		if( _sprites.ContainsKey( name ) || _loading.Contains( name ) ) return;
		_loading.Add( name );
		StartCoroutine( regist( name ) );
	}

	private IEnumerator regist( string name )
	{
		AssetBundleRequest req = ResourceUtility.Instance.LoadResourceAsync<TextAsset>( name );
		// A null request skips the wait and goes straight to the log and removal below.
		if( null != req )
		{
			yield return req;
			TextAsset t = ResourceUtility.Instance.getAssets<TextAsset>( req );
			// If resetRegistData ran during the wait, the name is no longer in _loading and the
			// result is dropped instead of entering the new scene's cache.
			if( null != t && _loading.Contains( name ) )
			{
				Sprite sp = createSprite( name, t.bytes );
				if( null != sp ) _sprites[ name ] = sp;
			}
		}
		if( !_sprites.ContainsKey( name ) ) Utility.LOG( "_MyCache:not found " + name );
		// The name is removed on success and failure alike, so checkFinishAllRoutine can become
		// true even when an image was not found.
		_loading.Remove( name );
	}

	/// <summary>
	/// 即時に画像を登録
	/// </summary>
	private Sprite registImmediately( string name )
	{
		Sprite sp;
		if( _sprites.TryGetValue( name, out sp ) ) return sp;
		TextAsset t = ResourceUtility.Instance.LoadResource( name ) as TextAsset;
		if( null == t ) return null;
		sp = createSprite( name, t.bytes );
		if( null != sp ) _sprites[ name ] = sp;
		return sp;
	}

	public bool checkFinishAllRoutine()
	{
		return _loading.Count <= 0;
	}

	/// <summary>
	/// シーン切り替え時にキャッシュを捨てる
	/// </summary>
	public void resetRegistData()
	{
		_sprites.Clear();
		_loading.Clear();
	}

	/// <summary>
	/// A null sprite clears the Image sprite and RawImage texture; the result is true only when a
	/// sprite was applied, and false for a null object.
	/// </summary>
	private bool apply( GameObject g, Sprite sp )
	{
		if( null == g ) return false;
		Image img = g.GetComponent<Image>();
		if( null != img ) img.sprite = sp;
		RawImage raw = g.GetComponent<RawImage>();
		if( null != raw ) raw.texture = null == sp ? null : sp.texture;
		return null != sp;
	}

	/// <summary>
	/// Scales by the smaller ratio so the image fits inside w by h and keeps its aspect; for
	/// example, a 200x100 texture in a 100x100 box gives sx 0.5 and sy 1, so ss is 0.5 and the size
	/// is 100x50.
	/// </summary>
	private void fit( GameObject g, Sprite sp, float w, float h )
	{
		if( null == g || null == sp ) return;
		float sx = w / sp.texture.width;
		float sy = h / sp.texture.height;
		float ss = ( sx < sy ) ? sx : sy;
		g.GetComponent<RectTransform>().sizeDelta = new Vector2( sp.texture.width * ss, sp.texture.height * ss );
	}

	private Sprite get( string name, bool immediately )
	{
		Sprite sp;
		if( _sprites.TryGetValue( name, out sp ) ) return sp;
		// On a cache miss the result is null unless immediately is set, in which case the image is
		// loaded synchronously.
		return immediately ? registImmediately( name ) : null;
	}

	public bool setImage( GameObject g, string name )
	{
		// An image not yet registered leaves the object cleared and returns false.
		return apply( g, get( name, false ) );
	}

	public bool setImageImmediately( GameObject g, string name )
	{
		return apply( g, get( name, true ) );
	}

	public bool setImageRange( GameObject g, string name, float w, float h )
	{
		Sprite sp = get( name, false );
		fit( g, sp, w, h );
		return apply( g, sp );
	}

	public bool setChildImage( GameObject parent, string child, string name )
	{
		// Always uses the synchronous load on a cache miss.
		return apply( Utility.findChild( parent, child ), get( name, true ) );
	}

	public bool setChildImageRange( GameObject parent, string child, string name, bool immediately, float w, float h )
	{
		GameObject g = Utility.findChild( parent, child );
		Sprite sp = get( name, immediately );
		fit( g, sp, w, h );
		return apply( g, sp );
	}
}
