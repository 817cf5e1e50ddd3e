/*
 * Shows a chapter title card. It picks the scene image key from the scenario flag, loads
 * background textures through _MyCache, sets the chapter title sprite and subtitle, and starts the
 * canvas animation. When storyCanvasScript reports the animation finished, it switches to MainGame
 * once.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// シーンの画像、テキスト、voice等の入出力担当
/// </summary>
public class rootStory : MonoBehaviour {

    public GameObject _coreCanvas;
    public storyCanvasScript _coreCanvasScript;
    public Sprite[] _capterList;

    public GameObject _background;
    public GameObject _title;
    public GameObject _subTitleText;

    IEnumerator init( string actorName, string sceneText, int animationType )
    {
        // シーン情報の取得
        _SenarioPlayer SI = _SenarioPlayer.Instance;
        _MyCache MI = _MyCache.Instance;
        viewImageListUnit U = viewImageList.Instance.getSceneImage(actorName, sceneText);
        // Without an image entry the coroutine ends here, so the title, subtitle and animation are
        // never set.
        if( U == null ) yield break;

        // 画像登録
        MI.registTextureFromResourceBytesAsync( U.backImage );
        MI.registTextureFromResourceBytesAsync( U.frontImage );
        while( !MI.checkFinishAllRoutine() ) yield return null;
        // Reached only after every cache routine has finished; an empty backImage hides the
        // background.
        if( 1 <= U.backImage.Length )
        {
            _background.SetActive( true );
            MI.setImage( _background, U.backImage );
        }else
        {
            _background.SetActive( false );
        }

        SenarioStepInfo SSI = SI.getSenarioStepInfo();
        //タイトルのセット
        int CN = SSI.capterNumber;
        // Chapters above 10 share entry 10, so _capterList needs entries 0 through 10.
        CN = 10 <= CN ? 10 : CN;
        Utility.setComponentImage( _title, _capterList[CN] );
        
        //サブタイトルのセット
        string subtitle = SI.getSubtitle();
        // An empty subtitle shows nothing; otherwise the subtitle replaces the placeholder in the
        // localized template.
        subtitle = subtitle.Length <= 0 ? string.Empty : localizeText.SUBTITLE.Replace( "[サブタイトル]", subtitle );
        Utility.setComponentText( _subTitleText, subtitle );

        // アニメーション開始
        _coreCanvas.GetComponent<Animator>().SetInteger( "Start", animationType );
    }
    
	void Start ()
    {
        int animationType = 1;
        string flg = localizeText.VIEWIMAGELIST_SCENE_START;
        _SenarioPlayer SI = _SenarioPlayer.Instance;
        SenarioStepInfo SSI = SI.getSenarioStepInfo();
        string actorName = SSI.actorName;
        string senarioFlg = SI.getSenarioFlg();
        // The prologue uses the no-select actor and the prologue key; an ending flag then
        // overrides the key with the last-scene one.
        if( senarioFlg.IndexOf( "prologue" ) != -1 )
        {
            actorName = localizeText.VIEWIMAGELIST_NO_SELECT;
            flg = localizeText.VIEWIMAGELIST_PROLOGUE_START;
        }
        if( senarioFlg.IndexOf( "happyEnd" ) != -1 || senarioFlg.IndexOf( "normalEnd" ) != -1 )
        {
            flg = localizeText.VIEWIMAGELIST_LAST_SCENE;
        }
        StartCoroutine( init( actorName, flg, animationType ) );
    }
	
	void Update () {
        if( _coreCanvasScript.isFinishAnim() )
        {
            // resetEndStep sets -1, so isFinishAnim stays false and the change is requested only
            // once.
            _coreCanvasScript.resetEndStep();
            PotalScript.Instance.changeScene("MainGame");
        }
	}
}
