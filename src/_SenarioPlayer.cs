/*
 * Reads the scenario list once into memory and keeps a cursor on one row, whose fields (actor,
 * chapter, episode, flag, subtitle, script file) the getters return. Instance puts the component
 * on an object kept across scene loads, so the cursor and the chosen options survive scene
 * changes. initSenarioNumber sets the cursor from a saved position. Without that call the cursor
 * stays at row 0.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// シナリオの進行（シナリオリスト: キャラクター名,章,話,フラグ,サブタイトル,スクリプトファイル）
/// </summary>
public class _SenarioPlayer : MonoBehaviour
{
	private static _SenarioPlayer _instance = null;

	public static _SenarioPlayer Instance
	{
		get
		{
			if( null == _instance )
			{
				GameObject g = Utility.GameobjectFindOrNew( "_senarioPlayer" );
				_instance = Utility.ComponentFindOrNew<_SenarioPlayer>( g );
				DontDestroyOnLoad( g );
			}
			return _instance;
		}
	}

	private List<string[]> _rows = null;
	/// <summary>
	/// May point past the last row, in which case row() returns an empty six-field array.
	/// </summary>
	private int _index = 0;
	private HashSet<string> _selected = new HashSet<string>();

	private List<string[]> rows()
	{
		if( null == _rows )
		{
			_rows = new List<string[]>();
			foreach( string line in Utility.LOAD( localizeText.FILENAME_senarioList ).Split( '\n' ) )
			{
				string[] d = line.Split( ',' );
				if( d.Length < 6 || line.StartsWith( "#" ) ) continue;
				_rows.Add( d );
			}
		}
		return _rows;
	}

	private string[] row()
	{
		List<string[]> r = rows();
		return ( _index < r.Count ) ? r[ _index ] : new string[6];
	}

	/// <summary>
	/// 保存位置の行を選ぶ（見つからなければ最初の行）
	/// </summary>
	public void initSenarioNumber( string actorName, int capter, int scriptNumber )
	{
		// Reset first so that a position with no matching row falls back to row 0. Matching
		// compares text, so chapter 2 matches "2" but not "02".
		_index = 0;
		List<string[]> r = rows();
		for( int i = 0; i < r.Count; i++ )
		{
			if( r[i][0].Equals( actorName ) && r[i][1].Equals( capter.ToString() ) && r[i][2].Equals( scriptNumber.ToString() ) )
			{
				_index = i;
				return;
			}
		}
	}

	public SenarioStepInfo getSenarioStepInfo()
	{
		string[] d = row();
		SenarioStepInfo SSI = new SenarioStepInfo();
		SSI.actorName = Utility.LIST_ITEM( d, 0 );
		// A field that is not a number leaves 0.
		int.TryParse( Utility.LIST_ITEM( d, 1 ), out SSI.capterNumber );
		int.TryParse( Utility.LIST_ITEM( d, 2 ), out SSI.scriptNumber );
		return SSI;
	}

	/// <summary>
	/// 次の行（なければnull）
	/// </summary>
	public SenarioStepInfo getNextSenarioStepInfo()
	{
		// With 5 rows and the cursor at 4 this returns null. Otherwise the cursor moves forward
		// only to reuse getSenarioStepInfo, and is then put back where it was.
		if( rows().Count <= _index + 1 ) return null;
		_index++;
		SenarioStepInfo SSI = getSenarioStepInfo();
		_index--;
		return SSI;
	}

	/// <summary>
	/// この話のスクリプト（ScriptUnitの31列の行）
	/// </summary>
	public List<string> getScript()
	{
		List<string> lines = new List<string>();
		foreach( string line in Utility.LOAD( Utility.LIST_ITEM( row(), 5 ) ).Split( '\n' ) )
		{
			// Keeps only lines with at least 31 comma fields, which drops blank and short lines.
			if( 31 <= line.Split( ',' ).Length ) lines.Add( line );
		}
		return lines;
	}

	public string getSenarioFlg()
	{
		return Utility.LIST_ITEM( row(), 3 );
	}

	public string getSubtitle()
	{
		return Utility.LIST_ITEM( row(), 4 );
	}

	/// <summary>
	/// ダイヤ消費ポップアップに出す話の情報
	/// </summary>
	public string getSenarioInfo()
	{
		SenarioStepInfo SSI = getSenarioStepInfo();
		return localizeText.SENARIO_INFO
			.Replace( "[A]", SSI.actorName )
			.Replace( "[C]", SSI.capterNumber.ToString() )
			.Replace( "[S]", SSI.scriptNumber.ToString() )
			.Replace( "[T]", getSubtitle() )
			.Replace( "[R]", "\n" ).Trim();
	}

	// 選んだ選択肢
	public void selectItem( int lineNumber, int item )
	{
		_selected.Add( _index + ":" + lineNumber + ":" + item );
	}

	public bool isSelectedItem( int lineNumber, int item )
	{
		return _selected.Contains( _index + ":" + lineNumber + ":" + item );
	}
}
