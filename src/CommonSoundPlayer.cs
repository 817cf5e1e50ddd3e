/*
 * Plays music and sound effects through a lazily created singleton kept across scene loads. Music
 * uses one looping source; effects use one source per channel name, created on first use as a
 * child object. Volumes come from _Global on a 0–100 scale and are divided by 100, and Update
 * reapplies them every frame so a setting change reaches sounds already playing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// BGM・SEの再生（音量は_Globalから）
/// </summary>
public class CommonSoundPlayer : MonoBehaviour
{
	private static CommonSoundPlayer _instance = null;

	public static CommonSoundPlayer Instance
	{
		get
		{
			if( null == _instance )
			{
				GameObject g = Utility.GameobjectFindOrNew( "_commonSoundPlayer" );
				_instance = Utility.ComponentFindOrNew<CommonSoundPlayer>( g );
				DontDestroyOnLoad( g );
			}
			return _instance;
		}
	}

	private AudioSource _bgm = null;
	private Dictionary<string, AudioSource> _se = new Dictionary<string, AudioSource>();

	private AudioSource channel( string name )
	{
		GameObject g = new GameObject( name );
		g.transform.SetParent( transform );
		return g.AddComponent<AudioSource>();
	}

	public void playBGM( string name )
	{
		AudioClip clip = ResourceUtility.Instance.LoadResource( name ) as AudioClip;
		if( null == clip ) return;
		if( null == _bgm ) _bgm = channel( "BGM" );
		_bgm.Stop();
		_bgm.clip = clip;
		_bgm.loop = true;
		_bgm.volume = _Global.Instance.getBgmVolume() / 100f;
		_bgm.Play();
	}

	public void stopBGM()
	{
		if( null != _bgm ) _bgm.Stop();
	}

	/// <summary>
	/// SEの再生（同じチャンネルの音は止めて鳴らす）
	/// </summary>
	public void playSE( string name, string channelName = "" )
	{
		// An empty name or a missing clip returns before anything is stopped, so the sound already
		// on that channel keeps playing.
		if( null == name || name.Length <= 0 ) return;
		AudioClip clip = ResourceUtility.Instance.LoadResource( name ) as AudioClip;
		if( null == clip ) return;
		AudioSource se;
		// The default channel "" gets a child named "SE"; a new effect on the same channel cuts
		// the previous one off, while different channels can overlap.
		if( !_se.TryGetValue( channelName, out se ) )
		{
			se = channel( "SE" + channelName );
			_se[ channelName ] = se;
		}
		se.Stop();
		se.clip = clip;
		se.volume = _Global.Instance.getSeVolume() / 100f;
		se.Play();
	}

	void Update()
	{
		if( null != _bgm ) _bgm.volume = _Global.Instance.getBgmVolume() / 100f;
		foreach( AudioSource se in _se.Values ) se.volume = _Global.Instance.getSeVolume() / 100f;
	}
}
