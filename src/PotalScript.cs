/*
 * Keeps one persistent object that switches scenes through a queue with a fade. It also starts
 * Adjust and the Facebook SDK, schedules Android local notifications on pause or quit, and routes
 * share and mail requests. changeScene appends SceneFlowData entries to _newScene. Each Update,
 * fadeUpdate advances an eight-step machine in _step: it fades the panel in, unloads the scene
 * named in _last, additively loads the queued one, waits for _MyCache routines, then fades out. A
 * scene must supply _fadePanel, as POTAL_MARK_SCRIPT does, before a queued change can get past the
 * first step. The Escape key drives _endStep, which endUpdate turns into an app-end confirmation
 * popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System;
using UnityEngine.Security;
using Facebook.Unity;
using Spine.Unity;
using com.adjust.sdk;

/// <summary>
/// Scene Management Script.
/// </summary>
public class PotalScript : MonoBehaviour
{
    /// <summary>
    /// Fraction of the remaining alpha gap closed per 1/60 s of frame time in both fades; it also
    /// sets the end thresholds, e.g. at 30 fps a fade ends once alpha is within 0.2 of its target.
    /// </summary>
    private const float fadeSpeed = 0.1f;

    /// <summary>
    /// Instance of this class.
    /// </summary>
    private static PotalScript _instance = null;

    /// <summary>
    /// FadeOutPanel Object
    /// </summary>
    public GameObject _fadePanel;


    /// <summary>
    /// Frame countdown used in step 6; it is reset to 10 whenever cache routines are still running.
    /// </summary>
    private float _waitFrame = 0;

    public GameObject _AppEndPopup;
    /// <summary>
    /// Quit-popup state: 0 idle, 1 requested by Escape, 2 popup open; endUpdate and the popup
    /// callbacks set it back to 0.
    /// </summary>
    public int _endStep = 0;
    /// <summary>
    /// Current step of the scene-change machine in fadeUpdate; 0 means idle and waiting for a
    /// queued entry.
    /// </summary>
    private int _step = 0;
    /// <summary>
    /// Pending unload or load operation; null when nothing is in flight, which steps 4 and 5 treat
    /// the same as finished.
    /// </summary>
    private AsyncOperation _async;
    /// <summary>
    /// Name of the scene last made active; while it is empty, step 3 unloads nothing.
    /// </summary>
    private string _last = string.Empty;
    /// <summary>
    /// FIFO of requested changes; only the head is examined, and it stays queued until step 4
    /// removes it.
    /// </summary>
    private List<SceneFlowData> _newScene = new List<SceneFlowData>();
    /// <summary>
    /// Entry most recently taken off the queue; its param is what getParam returns.
    /// </summary>
    private SceneFlowData _current = new SceneFlowData();

    /// <summary>
    /// Instance of this class.
    /// </summary>
    public static PotalScript Instance
    {
        get
        {
            // Created lazily on first access: the root object comes from
            // Utility.GameobjectFindOrNew("_potalRoot") and is marked DontDestroyOnLoad, so the
            // instance outlives the additive loads and unloads it performs.
            if (null == _instance)
            {
                GameObject g = Utility.GameobjectFindOrNew( "_potalRoot" );
                _instance = Utility.ComponentFindOrNew<PotalScript>( g );
                DontDestroyOnLoad( g );
            }
            return _instance;
        }
    }
    
    [RuntimeInitializeOnLoadMethod( RuntimeInitializeLoadType.AfterSceneLoad )]
    static void bootCheck()
    {
    }
    
    /// <summary>
    /// Via Loading
    /// </summary>
    private bool _viaLoading = false;

    /// <summary>
    /// Sets the via loading.
    /// </summary>
    /// <param name="val">Value.</param>
    public void setViaLoading( bool val )
    {
        // One-shot flag: changeScene clears it as soon as it reroutes a single request through the
        // loading scene.
        _viaLoading = val;
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        _Global.Instance.LOAD();
        // fadeUpdate measures frame time in 1/60 s units, so at this 30 fps target each frame
        // counts as about 2 units.
        Application.targetFrameRate = 30;
    }

    private void InitCallback()
    {
        // Callback for FB.Init; ActivateApp is called only once the SDK reports it is initialized,
        // otherwise the failure is just logged.
        if( FB.IsInitialized )
        {
            FB.ActivateApp();
        }else
        {
            Utility.LOG("Failed to Initialize the Facebook SDK");
        }
        
    }

    private void OnHideUnity( bool isGameShown )
    {
        // Freezes game time while the Facebook SDK hides the game and restores normal speed when
        // it is shown again.
        if( !isGameShown )
        {
            Time.timeScale = 0;    
        }else
        {
            Time.timeScale = 1;
        }
    }


    public void FBLogPurchase( float logPurchase, string currency = null, Dictionary<string, object> parameters = null )
    {
        // Any exception from the SDK is caught and only its stack trace is logged, so a failed
        // purchase log never reaches the caller.
        try{
            FB.LogPurchase( logPurchase, currency, parameters );
        }catch ( Exception e){
            UnityEngine.Debug.Log( e.StackTrace.ToString() );
        }
    }

    /// <summary>
    /// Use this for initialization.
    /// </summary>
    void Start()
    {
        // アドジャスト起動
        AdjustConfig config = new AdjustConfig(_ADspotID.AdjustAppToken, _ADspotID.AdjustAppEnvironment);
        
        // Adjust is configured for verbose logging, sending in the background, event buffering and
        // launching deferred deep links, then started and enabled.
        config.setLogLevel(AdjustLogLevel.Verbose);
        config.setSendInBackground(true);
        config.setEventBufferingEnabled(true);
        config.setLaunchDeferredDeeplink(true);
        Adjust.start(config);
        Adjust.setEnabled(true);
        
        // If the SDK is already initialized, only ActivateApp is called instead of a second Init.
        if( !FB.IsInitialized )
        {
            FB.Init( this.InitCallback, this.OnHideUnity );
        }else
        {
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="isPause">If set to <c>true</c> is pause.</param>
    void OnApplicationPause( bool isPause )
    {
        // On pause, notifications are rescheduled and data is saved through closeAction; on
        // resume, _Global reloads its data.
        if (isPause)
        {
            closeAction();
        } else
        {
            _Global.Instance.LOAD();
        }
    }

    void OnApplicationQuit()
    {
        closeAction();
    }
    
    private void closeAction()
    {
        // Shared by pause, quit and the app-end popup: notifications are rescheduled first, then
        // data is saved with SAVE(true).
        callPushNotification();
        _Global.Instance.SAVE( true );
    }

    private void callPushNotification()
    {
        // Existing notifications are cleared through the plugin before the new set is scheduled.
        cancelPushNotification();

        long now = Utility.currentTimeSeconds();
        // startTime is the next whole multiple of Utility.DAYSEC after now. For example, now = 2.5
        // DAYSEC gives startTime = 3 DAYSEC and isecond = 0.5 DAYSEC. When now sits exactly on a
        // boundary, isecond is a full DAYSEC.
        long startTime = (now / Utility.DAYSEC + 1) * Utility.DAYSEC;
        int isecond = (int)(startTime - now);

        // Seconds left until Utility.CURE_SEC has passed since _lastMovieTimer; zero or negative
        // means that period is over and its notification is skipped.
        long secpassed = now - _Global.Instance._lastMovieTimer;
        int diffsecond = (int)(Utility.CURE_SEC - secpassed);

        int second_3d = 3 * Utility.DAYSEC;                                     // 3日後
        int second_1w = 1 * 7 * Utility.DAYSEC;                            // 1週間後
        int second_2w = 2 * 7 * Utility.DAYSEC;                         // 2週間後
        // The cure-time notification is sent only when the day's movie play count is at most 2.
        bool flg = (_Global.Instance._moviePlayCountInDay <= 2);

        // Each line of the push text is split on commas and the item at index 2 is kept via
        // Utility.LIST_ITEM. Lines where that item is empty are dropped, so notifyString indices
        // count only non-empty entries.
        string text = Utility.LOAD(localizeText.FILENAME_xlsx_push);
        string[] textBox = text.Split('\n');
        List<string> notifyString = new List<string>();
        foreach (string str in textBox)
        {
            string[] item = str.Split(',');
            string notify = Utility.LIST_ITEM(item, 2);
            if (notify.Length <= 0) continue;
            notifyString.Add(notify);
        }
        // Random.value lies in [0,1], so (int)(value*3) is 0 to 3, and % 3 folds 3 back to 0. The
        // three ids therefore pick from entries 2-4, 5-7 and 8-10.
        int serifuId3d = 2 + (int)(UnityEngine.Random.value * 3) % 3;
        int serifuIdW1 = 5 + (int)(UnityEngine.Random.value * 3) % 3;
        int serifuIdW2 = 8 + (int)(UnityEngine.Random.value * 3) % 3;

        string AppName = Application.productName;
        var AndroidJC = new AndroidJavaClass("com.whomor.localnotifyplugin.localNotification");
        if (AndroidJC != null)
        {
            // Entry 0 is scheduled for the next DAYSEC boundary with an empty last argument; the
            // other calls pass the product name before their entry text.
            AndroidJC.CallStatic("sendNotification", isecond, 0, notifyString[0], "");
            if (0 < diffsecond && flg)
            {
                AndroidJC.CallStatic("sendNotification", diffsecond, 0, AppName, notifyString[1]);
            }
            AndroidJC.CallStatic("sendNotification", second_3d, 0, AppName, notifyString[serifuId3d]);
            AndroidJC.CallStatic("sendNotification", second_1w, 0, AppName, notifyString[serifuIdW1]);
            AndroidJC.CallStatic("sendNotification", second_2w, 0, AppName, notifyString[serifuIdW2]);
            AndroidJC.Dispose();
        }
    }

    private void cancelPushNotification()
    {
        var AndroidJC = new AndroidJavaClass("com.whomor.localnotifyplugin.localNotification");
        if (AndroidJC != null)
        {
            AndroidJC.CallStatic("clearNotification", 0);
            AndroidJC.Dispose();
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        // Escape only raises the request; endUpdate decides whether the popup is shown.
        if( Input.GetKey( KeyCode.Escape ) ) _endStep = 1;
        fadeUpdate();
        endUpdate();
    }



    void fadeUpdate()
    {
        // Frame time in 1/60 s units: 1.0 at 60 fps and about 2.0 at 30 fps, so a fade takes
        // roughly the same time at different frame rates.
        float deltaTime = (Time.deltaTime / (1.0f / 60.0f));
        if (_step == 0)
        {
            // An empty queue returns before the panel is touched. A head that names the
            // already-active scene is dropped unless forced; otherwise the change starts.
            if( _newScene.Count <= 0 ) return;
            SceneFlowData sfd = _newScene[0];
            if ( sfd.force || !_last.Equals(sfd.name) )
            {
                _step = 1;
            }
            else
            {
                _newScene.RemoveAt(0);
            }
        }
        // Without a fade panel no step past 1 runs, so queued changes wait until a scene supplies
        // one.
        if (null == _fadePanel)
        {
            return;
        }
        Image img = _fadePanel.GetComponent<Image>();
        Color col = img.color;

        // The steps are tested in sequence within one call, so several can advance in the same
        // frame, e.g. 1 into 2, or 3 through 5 when nothing has to be unloaded or loaded.
        if (_step == 1)
        {
            _fadePanel.SetActive( true );
            col.a = 0f;
            _step = 2;
        }
        if (_step == 2)
        {
            _fadePanel.SetActive( true );
			// Alpha eases toward 1 by closing a fixed fraction of the gap. At deltaTime 2 it goes
			// 0, 0.2, 0.36, 0.488 and so on. The fade-in ends once alpha exceeds 1 - 0.2 = 0.8,
			// after 8 frames.
			col.a += (1.0f - col.a) * fadeSpeed * deltaTime;
			if ((1.0f - fadeSpeed * deltaTime) < col.a)
			{
                _step = 3;
            }
        }
        if (_step == 3)
        {
            col.a = 1.0f;
            // With the screen fully covered, the cache registrations are reset and the previous
            // scene is unloaded before anything new is loaded.
            if( 1 <= _newScene.Count )
            {
                if( !_last.Equals( string.Empty ) )
                {
                    _MyCache.Instance.resetRegistData();
                    _async = SceneManager.UnloadSceneAsync( _last );
                }
                _step = 4;
            }
        }
        if( _step == 4 )
        {
            // Waits for the unload to finish. The head entry is removed only here, and a scene
            // that is already loaded is made current without a new load.
            if( _async == null || _async.isDone )
            {
                _current = _newScene[0];
                _newScene.RemoveAt(0);
                if( !SceneManager.GetSceneByName( _current.name ).isLoaded )
                {
                    _async = SceneManager.LoadSceneAsync( _current.name, LoadSceneMode.Additive );
                }
                _step = 5;
            }
        }
        // Once loading is done, the scene is activated and recorded in _last. Unused assets and
        // garbage are then collected, and global data is saved with SAVE(false).
        if( _step == 5 && ( _async == null || _async.isDone ) )
        {
            Scene s = SceneManager.GetSceneByName(_current.name );
            SceneManager.SetActiveScene( s );
            _last = _current.name;
            _async = null;
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            _Global.Instance.SAVE( false );
            _waitFrame = 10;
            _step = 6;
        }
        if( _step == 6 )
        {
            // Every _MyCache routine must be finished for 11 consecutive frames, counting 10 down
            // past 0; any frame with unfinished work restarts the count.
            if( _MyCache.Instance.checkFinishAllRoutine() )
            {
                if( (_waitFrame -= 1f ) < 0 )
                {
                    _step = 7;
                }
            } else
            {
                _waitFrame = 10;
            }
        }
        if (_step == 7)
        {
			// The fade-out mirrors the fade-in: at 30 fps alpha shrinks by 20% per frame (1, 0.8,
			// 0.64, ...), and the step ends once alpha drops below 0.2, after 8 frames.
			col.a -= col.a * fadeSpeed * deltaTime;
			if (col.a < (fadeSpeed * deltaTime))
			{
                _step = 8;
            }
        }
        if( _step == 8 )
        {
            // The panel is hidden and the machine returns to idle; the next queued entry is picked
            // up on the following call.
            col.a = 0f;
            _fadePanel.SetActive( false );
            _step = 0;
        }
        // All steps work on the local copy col, which is written back to the image only here.
        img.color = col;
    }

    void endUpdate()
    {
        if (_endStep == 1 )
        {
            // Moving to 2 first makes the popup open once per request; while an ad is playing, the
            // request is discarded.
            _endStep = 2;
            if( _AdSelectManager.Instance.isPlay() )
            {
                _endStep = 0;
                return;
            }
            // Confirming saves through closeAction and quits; cancelling only re-enables the next
            // request.
            CommonMenuScript.openAppEndPopup( _AppEndPopup, () => {
                _endStep = 0;
                closeAction();
                Application.Quit();
            }, () => {
                _endStep = 0;
            } );
        }
    }

    public void changeScene( string newSceneName )
    {
        // Defaults are a black fade, an empty param and no force.
        changeScene( newSceneName, Color.black, string.Empty, false );
    }


    public void changeScene( string newSceneName, Color fadeColor, string param, bool force )
    {
        // A request for the active scene is ignored unless forced; fadeUpdate repeats this check
        // when the entry reaches the head of the queue.
        if ( !force && _last.Equals( newSceneName ) ) return;
        // The fade colour is applied at request time, including its alpha, which fadeUpdate then
        // overwrites from step 1 on.
        if (null != _fadePanel)
        {
            Image img = _fadePanel.GetComponent<Image>();
            img.color = fadeColor;
        }

        // The real target and param go to rootLoading.setNextScene, and the queue receives the
        // "loading" scene with an empty param instead.
        if (_viaLoading)
        {
            _viaLoading = false;
            rootLoading.setNextScene(newSceneName, fadeColor, param);
            SceneFlowData sfd1 = new SceneFlowData();
            sfd1.name = "loading";
            sfd1.param = string.Empty;
            sfd1.force = force;
            _newScene.Add( sfd1 );
            return;
        }
        SceneFlowData sfd2 = new SceneFlowData();
        sfd2.name = newSceneName;
        sfd2.param = param;
        sfd2.force = force;
        _newScene.Add( sfd2 );
    }

    /// <summary>
    /// Gets the parameter.
    /// </summary>
    /// <returns>The parameter.</returns>
    public string getParam()
    {
        // Returns the param of the entry most recently taken from the queue; it is empty before
        // any change.
        return _current.param;
    }
    
    /// <summary>
    /// Gets the fade alpha.
    /// </summary>
    /// <returns>The fade alpha.</returns>
    public float getFadeAlpha()
    {
        // Returns 0 when there is no panel or Image; otherwise returns the current fade alpha,
        // which is 1 while the screen is fully covered.
        if (null == _fadePanel)
        {
            return 0;
        }
        Image img = _fadePanel.GetComponent<Image>();
        if (null == img)
        {
            return 0;
        }
        return img.color.a;
    }


    /// <summary>
    /// シェア画像
    /// </summary>
    /// <param name="serviceType">Service type.</param>
    /// <param name="text">Text.</param>
    /// <param name="url">URL.</param>
    /// <param name="imagePath">Image path.</param>
    /// <param name="listener">Listener.</param>
    public void shareWithScreenShot(
        string serviceType,
        string text,
        string url,
        string imagePath,
        Action<SWorker.SocialWorkerResult> listener)
    {
        // Facebook shares a link through the native dialog, titled with localizeText.RECOMMEND,
        // and imagePath is not passed there. new Uri(url) throws for a null or malformed url.
        if (serviceType.Equals("Facebook"))
        {
            FacebookDelegate<IShareResult> shareDialog = delegate(IShareResult result)
            {
                // Maps the share result in order: a missing result is NotAvailable, then Cancel,
                // then Error for any error text, otherwise Success.
                if (null == result)
                {
                    listener(SWorker.SocialWorkerResult.NotAvailable);
                    return;
                }

                if (result.Cancelled)
                {
                    listener(SWorker.SocialWorkerResult.Cancel);
                    return;
                }

                if (!string.IsNullOrEmpty(result.Error))
                {
                    listener(SWorker.SocialWorkerResult.Error);
                    return;
                }

                listener(SWorker.SocialWorkerResult.Success);
            };
			Utility.LOG( string.Format("FacebookDelegate:OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'", FB.IsLoggedIn,FB.IsInitialized) );
            FB.Mobile.ShareDialogMode = ShareDialogMode.NATIVE;
            var contentURL = new Uri(url);
            System.Uri photoURL = null;
            var contentTitle = localizeText.RECOMMEND;
            FB.ShareLink( contentURL, contentTitle, text, photoURL, shareDialog );
            return;
        }
        
        if (serviceType.Equals("Twitter"))
        {
            // Twitter and Line receive the text and url joined by a newline, together with the
            // image path.
            SWorker.SocialWorker.PostTwitter(text + "\n" + url, imagePath, listener);
            return;
        }
        
        if (serviceType.Equals("Line"))
        {
            SWorker.SocialWorker.PostLine(text + "\n" + url, imagePath, listener);
            return;
        }
        
        // Any other service name reports Error at once.
        listener(SWorker.SocialWorkerResult.Error);
        return;
    }

    public void mailSend( string mailBody, UnityAction<SWorker.SocialWorkerResult> callback )
    {
        // Builds the support mail body: the user text and a blank line, then the localized
        // device-info label, the OS and device model separated by slashes, and the closing
        // localized text.
        string[] to = new string[]{ localizeText.SUPPORT_MAIL };
        string[] bcc = new string[]{};
        string[] cc = new string[]{};
        string subject = localizeText.OTOIAWASE;
        string body = mailBody + "\n\n";
        body += localizeText.TANMATUJOHO + "\n";
        body += SystemInfo.operatingSystem + " / ";
        body += SystemInfo.deviceModel + " / ";
        body += localizeText.MAILBODY;

        SWorker.SocialWorker.PostMail(to, bcc, cc, subject, body, "", ( SWorker.SocialWorkerResult result ) => {
            callback(result);
        } );
    }

    public void openStoreURL()
    {
        Application.OpenURL(_ADspotID.storeURL);
    }
}




/// <summary>
/// One queued scene request: name is the scene to load, param is read by the new scene through
/// getParam, and force bypasses the same-scene skip.
/// </summary>
public class SceneFlowData
{
    public bool force = false;
    public string name = string.Empty;
    public string param = string.Empty;
}
