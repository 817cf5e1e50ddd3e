/*
 * Controls the top scene. Awake primes the scenario player with the current actor's chapter and
 * script number. Start shows the actor's face images and a random guide line and switches the
 * second button between prologue and continue. It also opens at most one pending review popup and
 * shows an interstitial ad on every second counted visit, unless a popup opened or the scene
 * parameter contains NO_AD. Social share results arrive through a callback that only stores them,
 * and Update shows the matching message two seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
/// <summary>
/// TOPシーンコントローラー
/// </summary>
public class rootTop : MonoBehaviour
{
    /// <summary>
    /// ダイアモンドコントーラー
    /// </summary>
    public rootTopDiamond _rootTopDiamond;
    /// <summary>
    /// ボタン２
    /// </summary>
    public GameObject _button2;
    /// <summary>
    /// プロローグ
    /// </summary>
    public Sprite _prologue;
    /// <summary>
    /// つづきから
    /// </summary>
    public Sprite _continue;
    /// <summary>
    /// 立ち絵
    /// </summary>
    public GameObject _actorBody;
    /// <summary>
    /// 立ち絵の表情
    /// </summary>
    public GameObject _actorFace;
    /// <summary>
    /// メッセージボックスのテキスト
    /// </summary>
    public GameObject _mesBoxText;
    /// <summary>
    /// メッセージボックスのイメージ
    /// </summary>
    public GameObject _mesBox;
    /// <summary>
    /// キノコのキャラクター表示部分
    /// </summary>
    public GameObject[] _facePanel;
    public GameObject _PopupReviewOne;
    public GameObject _PopupReviewAll;
    public GameObject _PopupHowToPlay;
    public GameObject _blackPanel;
    public GameObject _popupMessage;
    public Text _popupMessageText;
    /// <summary>
    /// Opens or closes a popup through its Animator "open" flag.
    /// </summary>
    void ReviewUI(GameObject obj, bool flg)
    {
        obj.GetComponent<Animator>().SetBool("open", flg);
    }
    /// <summary>
    /// レビュー上がり絵の表示チェック
    /// </summary>
    public bool chkOpenReviewUI()
    {
        // A flag value of 1 means pending; it is set to -1 once shown, so each popup appears once.
        // Only one opens per call, in the order all-clear, one-clear, first clear; with all three
        // at 1, only the all-clear popup shows and the other two stay pending.
        bool clear1ReviewStep = (_Global.Instance._clear1ReviewStep == 1);
        bool clearAllReviewStep = (_Global.Instance._clearAllReviewStep == 1);
        bool clearFirst = (_Global.Instance._clearFirst == 1);
        closeReviewUI();
        if (clearAllReviewStep) {
            // The all-clear popup is activated directly instead of through its Animator.
            _PopupReviewAll.SetActive(true);
            _Global.Instance._clearAllReviewStep = -1;
            return true;
        } else if (clear1ReviewStep) {
            ReviewUI(_PopupReviewOne, true);
            _Global.Instance._clear1ReviewStep = -1;
            return true;
        } else if (clearFirst)  {
            ReviewUI(_PopupHowToPlay, true);
            _Global.Instance._clearFirst = -1;
            return true;
        }
        return false;
    }
    /// <summary>
    /// レビュー上がり絵を閉じる
    /// </summary>
    public void closeReviewUI()
    {
        ReviewUI(_PopupReviewOne, false);
        ReviewUI(_PopupReviewAll, false);
        ReviewUI(_PopupHowToPlay, false);
    }
    /// <summary>
    /// SHOPに遷移ボタン
    /// </summary>
    public void gotoShop()
    {
        PotalScript.Instance.changeScene("shop");
    }

    /// <summary>
    /// ゲームスタートボタン
    /// </summary>
    public void gotoGame()
    {
        // The scene changes only when consumeDiamond reports success.
        if (_rootTopDiamond.consumeDiamond()) {
            PotalScript.Instance.changeScene("MainGameStep1");
            CommonSoundPlayer.Instance.playSE("button", string.Empty);
        }
    }
    /// <summary>
    /// 続きからボタンの表示切替
    /// </summary>
    private void updateButton2()
    {
        string nowActorName = _Global.Instance.CURRENT_ACTOR_NAME;
        int nowCapter  = _Global.Instance.GET_CAPTER(nowActorName);
        int nowScriptNumber  = _Global.Instance.GET_SCRIPT_NUMBER(nowActorName );
        // A new game means no current actor, or chapter 0 with script number 0; e.g. chapter 0
        // with script 3 shows the continue sprite.
        bool newGameFlg = (nowActorName.Equals(string.Empty) || (nowCapter == 0 && 0 == nowScriptNumber));
        Utility.setComponentImage(_button2, (newGameFlg ? _prologue : _continue));
    }
    /// <summary>
    /// キノコの上半身キャラクターの画像を非同期で画像を保持
    /// </summary>
    /// <returns>The face.</returns>
    IEnumerator loadFace()
    {
        string actorName = _Global.Instance.CURRENT_ACTOR_NAME;
        viewImageListUnit U =  viewImageList.Instance.getSceneImage(actorName, localizeText.VIEWIMAGELIST_DIAMOND_CURE);
        _MyCache.Instance.registTextureFromResourceBytesAsync(U.backImage);
        // Waits frame by frame until the cache reports all its loading routines done, then sets
        // the same image on every face panel.
        while( !_MyCache.Instance.checkFinishAllRoutine()) {
            yield return null;
        }
        foreach( GameObject item in _facePanel ) {
            _MyCache.Instance.setImage( item, U.backImage  );
        }

        yield return null;
    }
    ///<summary>
    /// 案内人キャラクターの画像を設定
    ///</summary>
    private void loadTopActor()
    {
        // The guide and message box stay hidden until setTopActor returns a line with isResult
        // set; with no matching line they stay hidden.
        _actorBody.SetActive(false);  // 非表示で
        _actorFace.SetActive(false);
        _mesBoxText.SetActive(false);
        _mesBox.SetActive(false);
        StartCoroutine(setTopActor(localizeText.FILENAME_xlsx_top, delegate(flowData F) {
            if (!F.isResult) return;

            _actorBody.SetActive(true);
            _actorFace.SetActive(true);
            _mesBoxText.SetActive(true);
            _mesBox.SetActive(true);
            _MyCache.Instance.setImageRange(_actorBody, F.image1, 700f, 700f);
            _MyCache.Instance.setImageRange(_actorFace, F.image2, 700f, 700f);
            string fixText = KINSOKU.chk(F.bodyText, _mesBoxText);
            Utility.setComponentText( _mesBoxText, fixText);
        }));
    }

    /// <summary>
    /// Static, so the count carries across loads of this scene while the app runs.
    /// </summary>
    public static int _AdCount = 0;

    void Awake()
    {
        // Runs in Awake, ahead of every Start in the scene.
        _Global global = _Global.Instance;
        string nowActorName = global.CURRENT_ACTOR_NAME;
        _SenarioPlayer.Instance.initSenarioNumber( nowActorName, global.GET_CAPTER( nowActorName), global.GET_SCRIPT_NUMBER( nowActorName ));
    }


	void Start ()
    {
        // Cleared here so later title visits go to commonScene.
        _Global.Instance._firstPlay = false;
        StartCoroutine(loadFace());
        loadTopActor();
        updateButton2();
        bool bOpenReviewUI = chkOpenReviewUI();

        bool skip_AD = false;
        string param = PotalScript.Instance.getParam();
        if (-1 < param.IndexOf("NO_AD")) {
            skip_AD = true;
        }

        // No ad is counted when a review popup opened or the parameter holds NO_AD; otherwise
        // counts 1 and 3 show none and counts 2 and 4 open the interstitial.
        if (bOpenReviewUI || skip_AD) {
        }
        else {
            _AdCount++;
            if (0 == (_AdCount % 2)) {
                _AdSelectManager.Instance.openInterstitial(this.gameObject);
            }
        }
    }

    /// <summary>
    /// 7 marks a share result waiting to be shown; the callback in reviewShare sets it together
    /// with the result and the service type.
    /// </summary>
    private int _checkSwResult = 0;
    private string _SwServiceType;
    private SWorker.SocialWorkerResult _SwResult;
    private float _SwTimer;
    void Update()
    {
        if (_checkSwResult == 7) {
            _SwTimer += Time.deltaTime;
            // After 2 seconds the black panel is hidden and the flag reset: Success shows nothing,
            // Cancel shows the cancel message, and any other result shows the share error.
            if (_SwTimer >= 2.0f) {
                _blackPanel.SetActive (false);

                _checkSwResult = 0;
                switch (_SwResult) {
                case SWorker.SocialWorkerResult.Success:
                    break;
                case SWorker.SocialWorkerResult.Cancel:
                    openPopupErrorMessage (_SwServiceType, 1);
                    break;
                default:
                    openPopupErrorMessage (_SwServiceType, 0);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// ソーシャルシェアする
    /// </summary>
    /// <param name="serviceType">Service type.</param>
    public void reviewShare(string serviceType)
    {
        this.closeReviewUI();
        string[] data = Utility.LOAD_LINE(localizeText.FILENAME_xlsx_xlsx_clear_share, 0);
        string body = Utility.LIST_ITEM(data, 1);
        // The black panel stays up until Update handles the stored result.
        this._blackPanel.SetActive(true);
        PotalScript.Instance.shareWithScreenShot
        (serviceType
            , body
            , _ADspotID.storeURL
            , string.Empty
            , delegate(SWorker.SocialWorkerResult result) {

                this._checkSwResult = 7;
                this._SwTimer = 0;
                this._SwServiceType = serviceType;
                this._SwResult = result;
            });
    }
    /// <summary>
    /// ストアURLを開く
    /// </summary>
    public void reviewOpenURL()
    {
        closeReviewUI();
        PotalScript.Instance.openStoreURL();
    }
    /// <summary>
    /// 案内人の発言を取得
    /// </summary>
    /// <returns>The top actor.</returns>
    /// <param name="filename">Filename.</param>
    /// <param name="resultCallback">Result callback.</param>
    public IEnumerator setTopActor(string filename, UnityAction<flowData> resultCallback)
    {
        // Loads a comma-separated file with [R] markers removed. It keeps lines whose field 1 is
        // the current actor, or KOTONE_NAME when no actor is set. It picks one of them at random
        // and passes it to resultCallback once its three images are cached.
        string script = Utility.LOAD(filename);

        string actorName = _Global.Instance.CURRENT_ACTOR_NAME;
        string[] data = script.Replace("[R]",string.Empty).Split('\n');
        List<string> list = new List<string>();
        foreach (string line in data) {
            string[] com = line.Split (',');
            if (com.Length < 2) continue;
            string name = com[1];
            if( name.Equals(actorName)) {
                list.Add( line );
            }
            else if ( actorName.Equals(string.Empty) && name.Equals( localizeText.KOTONE_NAME )){
                list.Add( line );
            }
        }
        // With no matching line the callback gets a new flowData, and loadTopActor does nothing
        // unless its isResult is set.
        if (list.Count <= 0) {
            resultCallback( new flowData() );	
            yield break;
        }

        int idx = ((int)(UnityEngine.Random.value * 99999f)) % list.Count;
        string[] unit = (list[idx]).Split (',');
        flowData F = new flowData ();
        F.isResult = true;
        // Fields 1 to 5 are name, body text, two images and face icon; -*-COMMA-*- stands for a
        // comma inside the name and body.
        F.actorName = unit [1].Replace ("-*-COMMA-*-", ",");
        F.bodyText = unit [2].Replace ("-*-COMMA-*-", ",");
        F.image1 = unit [3];
        F.image2 = unit [4];
        F.faceIcon = unit [5];
        _MyCache.Instance.registTextureFromResourceBytesAsync( F.image1 );
        _MyCache.Instance.registTextureFromResourceBytesAsync( F.image2 );
        _MyCache.Instance.registTextureFromResourceBytesAsync( F.faceIcon );

        while (!_MyCache.Instance.checkFinishAllRoutine()) {
            yield return new WaitForEndOfFrame ();
        }
        resultCallback.Invoke (F);
        yield return null;
    }
    /// <summary>
    /// エラーメッセージボックスを開きます
    /// </summary>
    public void openPopupErrorMessage(string serviceType, int type)
    {
        // Type 1 is a cancel; any other type shows the share error with [N] replaced by the
        // service name.
        if (type == 1) {
            this.openPopupMessage( localizeText.SNS_CANCEL );
        } else {
            string msg = localizeText.ERROR_SHARE;
            msg = msg.Replace ("[N]", serviceType);
            this.openPopupMessage( msg );
        }
    }
    /// <summary>
    /// メッセージを表示ポップアップを開きます
    /// </summary>
    public void openPopupMessage( string str )
    {
        _popupMessageText.text = str;
        ReviewUI (_popupMessage, true);
    }
    /// <summary>
    /// ポップアップを閉じます
    /// </summary>
    public void closePopupMessage()
    {
        ReviewUI (_popupMessage, false);
    }

}
