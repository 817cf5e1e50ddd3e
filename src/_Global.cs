/*
 * Holds the save data in a singleton kept across scene loads, mirroring one PlayerPrefs key per
 * field. LOAD reads every key with a default and then sets the loaded flag; SAVE writes every key
 * back and flushes to disk only when forced. Per-actor values live in one dictionary keyed
 * "kind:actor" and are stored as "key=value" lines, and stills are stored newline-joined. Timers
 * are stored as strings because PlayerPrefs has no long type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// セーブデータ（PlayerPrefs）
/// </summary>
public class _Global : MonoBehaviour
{
	private static _Global _instance = null;

	public static _Global Instance
	{
		get
		{
			if( null == _instance )
			{
				GameObject g = Utility.GameobjectFindOrNew( "_global" );
				_instance = Utility.ComponentFindOrNew<_Global>( g );
				DontDestroyOnLoad( g );
			}
			return _instance;
		}
	}

	/// <summary>
	/// Stays false until LOAD finishes, so callers can check isLoad before reading fields.
	/// </summary>
	private bool _isLoad = false;

	/// <summary>
	/// Stored as 1 or 0; the default of 1 means a save with no entry counts as a first play.
	/// </summary>
	public bool _firstPlay = true;
	public int _clearFirst = 0;
	public int _clear1ReviewStep = 0;
	public int _clearAllReviewStep = 0;
	/// <summary>
	/// The timers hold seconds as returned by Utility.currentTimeSeconds.
	/// </summary>
	public long _normalDiamondTimer = 0;
	public long _lastMovieTimer = 0;
	public long _lastLuckyTimer = 0;
	public int _moviePlayCountInDay = 0;
	public int _luckyCount = 0;
	public string _heroineFamilyName = string.Empty;
	public string _heroineName = string.Empty;

	private string _currentActorName = string.Empty;
	private int _normalDiamond = 0;
	private int _purchaseDiamond = 0;
	private float _bgmVolume = 100f;
	private float _seVolume = 100f;
	private string _purchaseLog = string.Empty;
	// キャラクターごとの値（"種類:キャラクター名" → 値）
	private Dictionary<string, int> _actorValue = new Dictionary<string, int>();
	private List<string> _still = new List<string>();

	public string CURRENT_ACTOR_NAME
	{
		get { return _currentActorName; }
		set { _currentActorName = value; }
	}

	public bool isLoad()
	{
		return _isLoad;
	}

	public void LOAD()
	{
		_firstPlay = PlayerPrefs.GetInt( "firstPlay", 1 ) == 1;
		_clearFirst = PlayerPrefs.GetInt( "clearFirst", 0 );
		_clear1ReviewStep = PlayerPrefs.GetInt( "clear1ReviewStep", 0 );
		_clearAllReviewStep = PlayerPrefs.GetInt( "clearAllReviewStep", 0 );
		// The key "normalDiamodTimer" is spelled the same way in LOAD and SAVE, and changing only
		// one side loses the saved timer; an unparsable value leaves 0.
		long.TryParse( PlayerPrefs.GetString( "normalDiamodTimer", "0" ), out _normalDiamondTimer );
		long.TryParse( PlayerPrefs.GetString( "lastMovieTimer", "0" ), out _lastMovieTimer );
		long.TryParse( PlayerPrefs.GetString( "lastLuckyTimer", "0" ), out _lastLuckyTimer );
		_moviePlayCountInDay = PlayerPrefs.GetInt( "moviePlayCountInDay", 0 );
		_luckyCount = PlayerPrefs.GetInt( "luckyCount", 0 );
		_heroineFamilyName = PlayerPrefs.GetString( "heroineFamilyName", string.Empty );
		_heroineName = PlayerPrefs.GetString( "heroineName", string.Empty );
		_currentActorName = PlayerPrefs.GetString( "currentActorName", string.Empty );
		_normalDiamond = PlayerPrefs.GetInt( "normalDiamond", 0 );
		_purchaseDiamond = PlayerPrefs.GetInt( "purchaseDiamond", 0 );
		_bgmVolume = PlayerPrefs.GetFloat( "bgmVolume", 100f );
		_seVolume = PlayerPrefs.GetFloat( "seVolume", 100f );
		_purchaseLog = PlayerPrefs.GetString( "purchaseLog", string.Empty );
		_actorValue.Clear();
		// Each line is split at its last '='; for example "CAPTER:A=3" gives key "CAPTER:A" and
		// value 3. Lines with no '=' or a non-integer value are skipped, including the empty line
		// after the final newline.
		foreach( string line in PlayerPrefs.GetString( "actorValue", string.Empty ).Split( '\n' ) )
		{
			int sep = line.LastIndexOf( '=' );
			int value;
			if( sep < 0 || !int.TryParse( line.Substring( sep + 1 ), out value ) ) continue;
			_actorValue[ line.Substring( 0, sep ) ] = value;
		}
		_still.Clear();
		foreach( string s in PlayerPrefs.GetString( "still", string.Empty ).Split( '\n' ) )
		{
			// Empty entries are skipped, so an empty saved string gives an empty list instead of
			// one blank still.
			if( 0 < s.Length ) _still.Add( s );
		}
		_isLoad = true;
	}

	/// <summary>
	/// 保存（forceならファイルまで書き出す）
	/// </summary>
	public void SAVE( bool force )
	{
		// Every key here must match the one read in LOAD, or the value resets to its default on
		// the next load.
		PlayerPrefs.SetInt( "firstPlay", _firstPlay ? 1 : 0 );
		PlayerPrefs.SetInt( "clearFirst", _clearFirst );
		PlayerPrefs.SetInt( "clear1ReviewStep", _clear1ReviewStep );
		PlayerPrefs.SetInt( "clearAllReviewStep", _clearAllReviewStep );
		PlayerPrefs.SetString( "normalDiamodTimer", _normalDiamondTimer.ToString() );
		PlayerPrefs.SetString( "lastMovieTimer", _lastMovieTimer.ToString() );
		PlayerPrefs.SetString( "lastLuckyTimer", _lastLuckyTimer.ToString() );
		PlayerPrefs.SetInt( "moviePlayCountInDay", _moviePlayCountInDay );
		PlayerPrefs.SetInt( "luckyCount", _luckyCount );
		PlayerPrefs.SetString( "heroineFamilyName", _heroineFamilyName );
		PlayerPrefs.SetString( "heroineName", _heroineName );
		PlayerPrefs.SetString( "currentActorName", _currentActorName );
		PlayerPrefs.SetInt( "normalDiamond", _normalDiamond );
		PlayerPrefs.SetInt( "purchaseDiamond", _purchaseDiamond );
		PlayerPrefs.SetFloat( "bgmVolume", _bgmVolume );
		PlayerPrefs.SetFloat( "seVolume", _seVolume );
		PlayerPrefs.SetString( "purchaseLog", _purchaseLog );
		StringBuilder sb = new StringBuilder();
		foreach( KeyValuePair<string, int> kv in _actorValue )
		{
			// Each entry ends with '\n', so the stored string has a trailing empty line, which
			// LOAD skips.
			sb.Append( kv.Key ).Append( '=' ).Append( kv.Value ).Append( '\n' );
		}
		PlayerPrefs.SetString( "actorValue", sb.ToString() );
		PlayerPrefs.SetString( "still", string.Join( "\n", _still.ToArray() ) );
		if( force )
		{
			// Without force, PlayerPrefs holds the new values but this call does not write them to
			// disk.
			PlayerPrefs.Save();
		}
	}

	private int getActorValue( string kind, string actorName )
	{
		int value;
		// A kind/actor pair never set reads as 0; for example, GET_CAPTER("A") with no "CAPTER:A"
		// entry returns 0.
		return _actorValue.TryGetValue( kind + ":" + actorName, out value ) ? value : 0;
	}

	private void setActorValue( string kind, string actorName, int value )
	{
		_actorValue[ kind + ":" + actorName ] = value;
	}

	// 現在位置
	public int GET_CAPTER( string actorName ) { return getActorValue( "CAPTER", actorName ); }
	public void SET_CAPTER( string actorName, int value ) { setActorValue( "CAPTER", actorName, value ); }
	public int GET_SCRIPT_NUMBER( string actorName ) { return getActorValue( "SCRIPT_NUMBER", actorName ); }
	public void SET_SCRIPT_NUMBER( string actorName, int value ) { setActorValue( "SCRIPT_NUMBER", actorName, value ); }

	// 到達位置
	public int GET_REACH_CAPTER( string actorName ) { return getActorValue( "REACH_CAPTER", actorName ); }
	public void SET_REACH_CAPTER( string actorName, int value ) { setActorValue( "REACH_CAPTER", actorName, value ); }
	public int GET_REACH_SCRIPT_NUMBER( string actorName ) { return getActorValue( "REACH_SCRIPT_NUMBER", actorName ); }
	public void SET_REACH_SCRIPT_NUMBER( string actorName, int value ) { setActorValue( "REACH_SCRIPT_NUMBER", actorName, value ); }

	// 1章クリア後のラッキーダイヤ
	public int GET_CLEAR1_LUCKY_STEP( string actorName ) { return getActorValue( "CLEAR1_LUCKY_STEP", actorName ); }
	public void SET_CLEAR1_LUCKY_STEP( string actorName, int value ) { setActorValue( "CLEAR1_LUCKY_STEP", actorName, value ); }

	// ダイヤ
	public int GET_NORMAL_DIAMOND() { return _normalDiamond; }
	public void SET_NORMAL_DIAMOND( int value ) { _normalDiamond = value; }
	public int GET_PURCHASE_DIAMOND() { return _purchaseDiamond; }
	public void SET_PURCHASE_DIAMOND( int value ) { _purchaseDiamond = value; }

	// スチル
	public void SET_STILL( string name )
	{
		// Empty names and duplicates are ignored, so the list keeps each still once, in the order
		// first set.
		if( 0 < name.Length && !_still.Contains( name ) ) _still.Add( name );
	}

	// 音量
	public float getBgmVolume() { return _bgmVolume; }
	public void setBgmVolume( float value ) { _bgmVolume = value; }
	public float getSeVolume() { return _seVolume; }
	public void setSeVolume( float value ) { _seVolume = value; }

	// 購入ログ
	public void ADD_PURCHASE_LOG( string data )
	{
		// Empty data is ignored; a newline is added when missing, so "buy" is stored as "buy\n"
		// and entries stay one per line.
		if( data.Length <= 0 ) return;
		_purchaseLog += data.EndsWith( "\n" ) ? data : data + "\n";
		// SAVE(false) updates PlayerPrefs without flushing to disk.
		SAVE( false );
	}
	public string GET_PURCHASE_LOG() { return _purchaseLog; }
	public void CLEAR_PURCHASE_LOG()
	{
		_purchaseLog = string.Empty;
		SAVE( false );
	}

	/// <summary>
	/// gzip圧縮してbase64にする
	/// </summary>
	public string ZIP_STRING( string data )
	{
		// The text is encoded as UTF-8, gzip-compressed, then base64-encoded.
		byte[] src = Encoding.UTF8.GetBytes( data );
		using( MemoryStream ms = new MemoryStream() )
		{
			using( GZipStream gz = new GZipStream( ms, CompressionMode.Compress ) )
			{
				gz.Write( src, 0, src.Length );
			}
			// This runs after the inner using block has closed the GZipStream, which writes the
			// final compressed block; reading ms before that would give incomplete data.
			return Convert.ToBase64String( ms.ToArray() );
		}
	}
}
