using UnityEngine;

/// <summary>
/// もっと遊ぶボタン
/// </summary>
public class AppButton : MonoBehaviour
{
    ///<summary>
    ///  アプリカタログのURLをひらく
    ///</summary>
    public void openSeldeliaGamelistUrl()
    {
        Application.OpenURL(localizeText.QUALEREX_GAMELIST_URL);
    }
}
