/*
 * Shows the scene-end background for the current actor, or for the no-select actor during the
 * prologue. After 2 seconds it returns once to "top" through the loading scene.
 */
using UnityEngine;
using System.Collections;

public class rootToBeContinued : MonoBehaviour
{
    public GameObject _background;
    float timer = 0f;
    bool end = false;
    IEnumerator init( string actorName )
    {
        _MyCache MI = _MyCache.Instance;
        viewImageListUnit U = viewImageList.Instance.getSceneImage(actorName, localizeText.VIEWIMAGELIST_SCENE_END);
        if( U == null ) yield break;

        // 画像登録
        MI.registTextureFromResourceBytesAsync( U.backImage );
        MI.registTextureFromResourceBytesAsync( U.frontImage );
        while( !MI.checkFinishAllRoutine() ) yield return null;
        // The background is shown only when a back image name exists, after all cache loads have
        // finished.
        if( 1 <= U.backImage.Length )
        {
            _background.SetActive( true );
            MI.setImage( _background, U.backImage );
        }else
        {
            _background.SetActive( false );
        }
    }

    void Start()
    {
        _SenarioPlayer SI = _SenarioPlayer.Instance;
        SenarioStepInfo SSI = SI.getSenarioStepInfo();
        string senarioFlg = SI.getSenarioFlg();
        string actorName = SSI.actorName;
        if( senarioFlg.IndexOf( "prologue" ) != -1 )
        {
            actorName = localizeText.VIEWIMAGELIST_NO_SELECT;
        }
        //背景のセット
        StartCoroutine( init( actorName ) );

    }

    void Update ()
    {
        if( !end )
        {
            timer += Time.deltaTime;
            if( 2 <= timer )
            {
                end = true;
                // setViaLoading makes this one change queue the loading scene instead of going to
                // top directly.
                PotalScript.Instance.setViaLoading( true );
                PotalScript.Instance.changeScene("top");
            }
        }
    }
}
