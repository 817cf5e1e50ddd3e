/*
 * Controls the title scene: Start reads the sound, IAP store and ad manager singletons and logs
 * the last two, and normalStart plays the button sound and picks the next scene.
 */
using UnityEngine;
using UnityEngine.Purchasing;
/// <summary>
/// TITLEシーンコントローラー
/// </summary>
public class rootTitleScript : MonoBehaviour
{
    /// <summary>
    /// 最初に開始するシーン名
    /// </summary>
    public string firstScene = "nameInput";
    /// <summary>
    /// 共通シナリオで開始するシーン
    /// </summary>
    public string commonScene = "top";

    void Start ()
	{
        CommonSoundPlayer cs = CommonSoundPlayer.Instance;
        string str1 = IAPButton.IAPButtonStoreManager.Instance.ToString();
        Utility.LOG("start:"+str1);
        string str2 = _AdSelectManager.Instance.ToString();
        Utility.LOG("start:"+str2);
    }
    void Update () {
    }
    
	/// <summary>
	/// シナリオへの移行
	/// </summary>
    public void normalStart()
    {
        CommonSoundPlayer.Instance.playSE("button", string.Empty);
        // A first play goes to firstScene; otherwise commonScene opens with the "NO_AD" parameter,
        // which rootTop reads to skip its interstitial.
        bool isFirst = _Global.Instance._firstPlay;
        if (isFirst) {
            PotalScript.Instance.changeScene(firstScene);
        } else {
            PotalScript.Instance.changeScene(commonScene, Color.black, "NO_AD", false);
        }
    }
}
