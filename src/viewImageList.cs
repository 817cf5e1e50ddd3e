/*
 * Singleton on an object kept across scene loads. The first lookup loads the image list file, and
 * each lookup returns the first row whose actor and scene text match exactly, or null.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラクター・場面ごとの画像リスト（データ: キャラクター名,場面,背景,前景）
/// </summary>
public class viewImageList : MonoBehaviour
{
	private static viewImageList _instance = null;

	public static viewImageList Instance
	{
		get
		{
			if( null == _instance )
			{
				GameObject g = Utility.GameobjectFindOrNew( "_viewImageList" );
				_instance = Utility.ComponentFindOrNew<viewImageList>( g );
				DontDestroyOnLoad( g );
			}
			return _instance;
		}
	}

	private List<viewImageListUnit> _list = null;

	private void load()
	{
		_list = new List<viewImageListUnit>();
		foreach( string line in Utility.LOAD( localizeText.FILENAME_viewImageList ).Split( '\n' ) )
		{
			string[] d = line.Split( ',' );
			// Lines with fewer than four comma fields are skipped; fields beyond the fourth are
			// ignored.
			if( d.Length < 4 ) continue;
			viewImageListUnit U = new viewImageListUnit();
			U.actorName = d[0];
			U.sceneText = d[1];
			U.backImage = d[2];
			U.frontImage = d[3];
			_list.Add( U );
		}
	}

	/// <summary>
	/// キャラクターと場面の画像（なければnull）
	/// </summary>
	public viewImageListUnit getSceneImage( string actorName, string sceneText )
	{
		// The list is loaded only once and is never reloaded.
		if( null == _list ) load();
		foreach( viewImageListUnit U in _list )
		{
			if( U.actorName.Equals( actorName ) && U.sceneText.Equals( sceneText ) ) return U;
		}
		return null;
	}
}
