/*
 * Waits at least one second and until _MyCache reports all its routines finished, then changes
 * scene once, to the scene, fade colour and parameter stored by setNextScene (by default "top"
 * with black).
 */
using UnityEngine;

/// <summary>
/// LOADINGシーンコントローラー
/// </summary>
public class rootLoading : MonoBehaviour
{
	private static string _nextScene = "top";
	private static Color _fadeColor = Color.black;
	private static string _param = string.Empty;

	private float _timer = 0f;
	private bool _flg = false;

	public static void setNextScene( string name, Color fadeColor, string param )
	{
		_nextScene = name;
		_fadeColor = fadeColor;
		_param = param;
	}

	void Update()
	{
		if( _flg ) return;
		_timer += Time.deltaTime;
		if( _timer < 1f || !_MyCache.Instance.checkFinishAllRoutine() ) return;
		_flg = true;
		PotalScript.Instance.changeScene( _nextScene, _fadeColor, _param, false );
	}
}
