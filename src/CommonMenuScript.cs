/*
 * Buttons for going to the top and setting scenes, each playing the "button" sound first, plus a
 * static helper that opens a given exit popup with a banner in its "panel" child.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 共通メニュー（TOP・設定）とアプリ終了ポップアップ
/// </summary>
public class CommonMenuScript : MonoBehaviour
{
	public void gotoTop()
	{
		CommonSoundPlayer.Instance.playSE( "button" );
		PotalScript.Instance.changeScene( "top" );
	}

	public void gotoSetting()
	{
		CommonSoundPlayer.Instance.playSE( "button" );
		PotalScript.Instance.changeScene( "setting" );
	}

	/// <summary>
	/// アプリ終了ポップアップ（panelにバナー広告）
	/// </summary>
	public static void openAppEndPopup( GameObject popup, UnityAction yes, UnityAction no )
	{
		popup.SetActive( true );
		_AdSelectManager.Instance.openBanner( Utility.findChild( popup, "panel" ) );
		// Listeners are replaced, not added, on each open, so reopening does not stack handlers;
		// the popup closes and its banner is removed before the caller's action runs.
		Utility.setChildComponentButtonListener( popup, "Yes", () => {
			closeAppEndPopup( popup );
			yes();
		} );
		Utility.setChildComponentButtonListener( popup, "No", () => {
			closeAppEndPopup( popup );
			no();
		} );
	}

	private static void closeAppEndPopup( GameObject popup )
	{
		_AdSelectManager.Instance.closeBanner();
		popup.SetActive( false );
	}
}
