/*
 * Plays one episode. Start builds a ScriptUnit for each script line from _SenarioPlayer and shows
 * the first one, and each frame the current unit is updated. A mouse release moves on to the
 * unit's jumpTo line, or to the next unit, unless the unit has a selection open. Choices come back
 * through jump. Stepping outside the unit range calls finish, which sets clear flags in _Global,
 * moves the saved position to the next scenario row, saves, and opens "toBeContinued".
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// MainGameシーンコントローラー（ScriptUnitで1話を再生する）
/// </summary>
public class rootMainGame : MonoBehaviour
{
	/// <summary>
	/// 選択肢のキャンバス
	/// </summary>
	public GameObject _selectCanvas;
	/// <summary>
	/// メッセージのテキスト
	/// </summary>
	public GameObject _messageText;

	private List<ScriptUnit> _units = new List<ScriptUnit>();
	private Dictionary<string, ActorData> _actorBuf = new Dictionary<string, ActorData>();
	/// <summary>
	/// Stays -1 until Start shows a unit; Update does nothing while it is negative.
	/// </summary>
	private int _current = -1;
	/// <summary>
	/// Handed to the next unit's setCurrentScene as the previous unit.
	/// </summary>
	private ScriptUnit _last = null;
	private bool _end = false;

	void Start()
	{
		foreach( string line in _SenarioPlayer.Instance.getScript() )
		{
			_units.Add( new ScriptUnit( line ) );
		}
		show( 0 );
	}

	private int indexOf( int lineNumber )
	{
		// Gives -1 when no unit has that line, and show treats -1 as the end of the episode.
		return _units.FindIndex( U => U._lineNumber == lineNumber );
	}

	private void show( int index )
	{
		if( index < 0 || _units.Count <= index )
		{
			finish();
			return;
		}
		_current = index;
		ScriptUnit U = _units[ index ];
		U.setCurrentScene( _selectCanvas, _messageText, jump, _last );
		Utility.setComponentText( _messageText, U.bodyText );
		_last = U;
	}

	// 選択肢のジャンプ
	private void jump( int lineNumber, int hyouka )
	{
		show( indexOf( lineNumber ) );
	}

	void Update()
	{
		if( _end || _current < 0 ) return;
		ScriptUnit U = _units[ _current ];
		U.update( _actorBuf );
		if( Input.GetMouseButtonUp( 0 ) && !U.haveSelection() )
		{
			// A jumpTo of 0 means the next unit in list order. Moving past the last unit ends the
			// episode through show.
			show( 0 != U.jumpTo ? indexOf( U.jumpTo ) : _current + 1 );
		}
	}

	/// <summary>
	/// 話の終わり：保存位置を次の行へ、TOPが読むフラグを立てる
	/// </summary>
	private void finish()
	{
		if( _end ) return;
		_end = true;
		_Global G = _Global.Instance;
		_SenarioPlayer S = _SenarioPlayer.Instance;
		SenarioStepInfo now = S.getSenarioStepInfo();
		SenarioStepInfo next = S.getNextSenarioStepInfo();
		string flg = S.getSenarioFlg();
		if( flg.IndexOf( "prologue" ) != -1 )
		{
			G._clearFirst = 1;
		}
		// Chapter 1 counts as cleared when there is no next row, or the next row is another
		// chapter or another actor. For example, X chapter 1 followed by X chapter 2 sets the
		// flags.
		if( now.capterNumber == 1 && ( null == next || next.capterNumber != 1 || !next.actorName.Equals( now.actorName ) ) )
		{
			G._clear1ReviewStep = 1;
			G.SET_CLEAR1_LUCKY_STEP( now.actorName, 1 );
		}
		if( flg.IndexOf( "happyEnd" ) != -1 || flg.IndexOf( "normalEnd" ) != -1 )
		{
			G._clearAllReviewStep = 1;
		}
		if( null != next )
		{
			G.CURRENT_ACTOR_NAME = next.actorName;
			G.SET_CAPTER( next.actorName, next.capterNumber );
			G.SET_SCRIPT_NUMBER( next.actorName, next.scriptNumber );
		}
		G.SAVE( true );
		PotalScript.Instance.changeScene( "toBeContinued" );
	}
}
