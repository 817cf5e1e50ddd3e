/*
 * Start fills both fields with the names saved in _Global. decideName plays the button sound,
 * copies the field text back, saves with a flush and changes scene only when nextScene is
 * non-empty. The confirmation popup is shown and hidden through the "open" bool of its Animator.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 名前入力（nameInputシーン・設定画面）
/// </summary>
public class NameInputCore : MonoBehaviour
{
	/// <summary>
	/// 決定後に移るシーン（空なら移らない）
	/// </summary>
	public string nextScene = string.Empty;
	public InputField _familyNameField;
	public InputField _nameField;
	public GameObject _successPopup;

	void Start()
	{
		resetInputField();
	}

	/// <summary>
	/// 入力欄を保存された名前に戻す
	/// </summary>
	public void resetInputField()
	{
		_familyNameField.text = _Global.Instance._heroineFamilyName;
		_nameField.text = _Global.Instance._heroineName;
	}

	// 入力欄の編集終了
	public void inputFamilyName( string str )
	{
		_familyNameField.text = str;
	}

	public void inputName( string str )
	{
		_nameField.text = str;
	}

	/// <summary>
	/// 確認ポップアップを開く
	/// </summary>
	public void openSuccessPopup()
	{
		_successPopup.GetComponent<Animator>().SetBool( "open", true );
	}

	public void closeSuccessPopup()
	{
		_successPopup.GetComponent<Animator>().SetBool( "open", false );
	}

	/// <summary>
	/// 名前を決定して保存
	/// </summary>
	public void decideName()
	{
		CommonSoundPlayer.Instance.playSE( "button" );
		_Global.Instance._heroineFamilyName = _familyNameField.text;
		_Global.Instance._heroineName = _nameField.text;
		// force makes SAVE call PlayerPrefs.Save, so the names are written out before any scene
		// change.
		_Global.Instance.SAVE( true );
		if( 0 < nextScene.Length )
		{
			PotalScript.Instance.changeScene( nextScene );
		}
	}
}
