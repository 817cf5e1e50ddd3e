/*
 * Loads a native AppLovin ad straight from its HTTP ad endpoint and shows it as a UI element under
 * the scene object named "panel". The constructor has the nested AppLovinNativeAsync component
 * fetch the ad XML, splits it with xmlParse and requests the impression tracker. It then downloads
 * either a video (type 1) or an image and sizes it to fit half the screen. Outcomes are reported
 * through the success and error callbacks given to the constructor. The created GameObject is kept
 * in _AppLovinNativeGameObject, so getWidth, getHeight and destroyAd can act on it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Video;

using System;
using System.IO;
using System.Xml;

public class AppLovinNative : _Ad_Interface {
    /// <summary>
    /// Static, so every instance shares it: it makes the video prepare, error and timeout handlers
    /// read and change the failed flag and the event subscriptions one at a time.
    /// </summary>
    private static System.Object sync = new System.Object ();
    private GameObject _AppLovinNativeGameObject;
    /// <summary>
    /// Default size for getWidth and getHeight until the ad object exists; MediumRectangle is the
    /// 300x250 size, multiplied by the screen scale.
    /// </summary>
    private GoogleMobileAds.Api.AdSize AS = GoogleMobileAds.Api.AdSize.MediumRectangle;
    /// <summary>
    /// Runs the coroutines, since the outer class is not a MonoBehaviour. The constructor attaches
    /// it to the "_ApplovinNative" object and sets parent and both callbacks before calling it; the
    /// callbacks receive parent, not this component.
    /// </summary>
    public class AppLovinNativeAsync : MonoBehaviour {
        public _Ad_Interface parent;

        public UnityEngine.Events.UnityAction<_Ad_Interface> _success;
        public UnityEngine.Events.UnityAction<_Ad_Interface> _error;

        public void getXML(UnityEngine.Events.UnityAction<string> onResult) {
            StartCoroutine (_getXML (onResult));
        }
        /// <summary>
        /// Builds the request URL from fixed query parts plus the escaped device model and
        /// localizeText.BUNDLE_ID. On a network error it calls _error and never calls onResult, so
        /// the parsing step is skipped; otherwise onResult gets the raw response body.
        /// </summary>
        private System.Collections.IEnumerator _getXML(UnityEngine.Events.UnityAction<string> onResult) {

			string model = WWW.EscapeURL (SystemInfo.deviceModel);
			string host = "https://a.applovin.com/ad";
			string sdkKey = "sdk_key=YOUR_APPLOVIN_SDK_KEY";
			string bundle = "package_name=" + localizeText.BUNDLE_ID;
			string def = "format=nast&size=NATIVE&network=mobile&dnt=0";
			string os = "android";
            string device = "platform=android&model="+model+"&brand=apple&os="+os;
			string url = host + "?" + sdkKey + "&" + bundle + "&" + def + "&" + device + "&accept=video&orientation_lock=portrait"; 
            Debug.Log("applovin _getXML:" + host);
            using (WWW www = new WWW(url)) {
                yield return www;

                if (!string.IsNullOrEmpty(www.error)) {
                    _error(parent);
                    yield break;
                }

                onResult(www.text);
            }
        }
        public void accessUrl (string url)
        {
            StartCoroutine (_accessUrl (url));
        }
        /// <summary>
        /// The response and any error are discarded, so a failed request here affects nothing else.
        /// </summary>
        private System.Collections.IEnumerator _accessUrl(string url) {
            using (WWW www = new WWW(url)) {
                yield return www;
            }
        }
        public void getImageFromURL(GameObject appLovinNativeGameObject, string imageUrl, string actionUrl) {
            StartCoroutine (_getImageFromURL (appLovinNativeGameObject, imageUrl, actionUrl));
        }
        /// <summary>
        /// After the texture arrives, the object is activated, scaled to fit inside half the screen
        /// with its aspect ratio kept, and centred. Example: on a 1080x1920 screen a 300x250 image
        /// gives sx = 540/300 = 1.8 and sy = 960/250 = 3.84; the smaller, 1.8, wins, so the size
        /// becomes 540x450.
        /// </summary>
        private System.Collections.IEnumerator _getImageFromURL(GameObject appLovinNativeGameObject, string imageUrl, string actionUrl) {
            using (WWW www = new WWW(imageUrl)) {
                yield return www;
                if (!string.IsNullOrEmpty(www.error)) {
                    _error(parent);
                    yield break;
                }
                Texture2D tex = www.texture;
                Debug.Log (tex.name);
                appLovinNativeGameObject.SetActive(true);

                float sw = Screen.width * 0.5f;
                float sh = Screen.height * 0.5f;
                float sx = sw / tex.width;
                float sy = sh / tex.height;
                float ss = (sx < sy) ? sx : sy;

                RectTransform rt = appLovinNativeGameObject.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(tex.width * ss, tex.height * ss);
                rt.localPosition = Vector3.zero;

                Image image = appLovinNativeGameObject.GetComponent<Image> ();
                image.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));

                Button button = appLovinNativeGameObject.GetComponent<Button>();
                button.onClick.AddListener(() => {
                    Application.OpenURL(actionUrl);
                });
                _success(parent);
            }
        }
		public void getVideoFromURL(GameObject appLovinNativeGameObject, string videoUrl, string actionUrl) {
			StartCoroutine (_getVideoFromURL (appLovinNativeGameObject, videoUrl, actionUrl));
		}
		/// <summary>
		/// The object is activated at zero size, so nothing shows until the prepareCompleted
		/// handler gives it a real size, a RenderTexture and a click target.
		/// </summary>
		private System.Collections.IEnumerator _getVideoFromURL(GameObject appLovinNativeGameObject, string videoUrl, string actionUrl) {
			appLovinNativeGameObject.SetActive(true);

			RectTransform rt = appLovinNativeGameObject.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(0f, 0f);
			rt.localPosition = Vector3.zero;

			VideoPlayer video = appLovinNativeGameObject.GetComponent<VideoPlayer>();
            // Runs once the clip is prepared, when video.texture has the clip's dimensions. It
            // renders into a new RenderTexture of that size with no depth buffer, fits the rect
            // into half the screen as the image path does, shows it through the RawImage, starts
            // playback and reports success.
            VideoPlayer.EventHandler comp = (VideoPlayer source) => {
                lock (sync) {
                    int width = video.texture.width;
                    int height = video.texture.height;
                    video.targetTexture = new RenderTexture(width, height, 0);

                    float sw = Screen.width * 0.5f;
                    float sh = Screen.height * 0.5f;
                    float sx = sw / width;
                    float sy = sh / height;
                    float ss = (sx < sy) ? sx : sy;

                    rt.sizeDelta = new Vector2(width * ss, height * ss);
                    rt.localPosition = Vector3.zero;

                    Button button = appLovinNativeGameObject.GetComponent<Button>();
                    button.onClick.AddListener(() => {
                        Application.OpenURL(actionUrl);
                    });

                    RawImage image = appLovinNativeGameObject.GetComponent<RawImage>();
                    image.texture = video.targetTexture;
                    video.Play();
                    _success(parent);
                }
            };
            // Set by the error handler and read by the timeout check, so an error already reported
            // is not reported twice.
            bool failed = false;
            VideoPlayer.ErrorEventHandler error = (VideoPlayer source, string message) => {
                lock (sync) {
                    failed = true;
                    _error(parent);
                }
            };

            // Handlers are attached before url is set and Prepare is called, so no event from this
            // preparation is missed.
            lock (sync) {
                video.prepareCompleted += comp;
                video.errorReceived += error;
            }

			video.renderMode = VideoRenderMode.RenderTexture;
			video.url = videoUrl;
			video.audioOutputMode = VideoAudioOutputMode.Direct;
			// Track 0 is muted when the background music volume is zero or below.
			video.SetDirectAudioMute(0, (_Global.Instance.getBgmVolume() <= 0f));
			video.isLooping = true;
			video.aspectRatio = VideoAspectRatio.NoScaling;

            // A player that is already prepared gets the handler called directly instead of
            // waiting for the event.
            if (video.isPrepared) {
                comp(video);
            } else {
			    video.Prepare();
            }
            // If playback hasn't started within 2 seconds, the handlers are detached and the
            // player stopped before reporting an error (unless errorReceived has reported one),
            // so a late prepareCompleted can't still report success.
            yield return new WaitForSeconds(2.0f);
            if (!video.isPlaying) {
                lock (sync) {
                    video.prepareCompleted -= comp;
                    video.errorReceived -= error;
                    video.Stop();
                    if (!failed) {
                        _error(parent);
                    }
                }
            }
			yield return 0;
		}
	}

    /// <summary>
    /// If no object named "panel" exists, the constructor returns at once and neither callback is
    /// ever called. Otherwise the XML callback indexes the xmlParse result: [2] is the impression
    /// tracker, requested before the creative loads, [1] the action URL, [5] the video URL for type
    /// 1 and [0] the image URL for any other type. A parse failure or any other exception here
    /// becomes one _error call.
    /// </summary>
    public AppLovinNative (GameObject parent, UnityEngine.Events.UnityAction<_Ad_Interface> success, UnityEngine.Events.UnityAction<_Ad_Interface> error, int type) {
        GameObject panel = GameObject.Find("panel");
        if (null == panel) {
            return;
        }
        GameObject adIconGameObject = Utility.GameobjectFindOrNew("_ApplovinNative");
        AppLovinNativeAsync appLovinNativeAsync = Utility.ComponentFindOrNew<AppLovinNativeAsync> (adIconGameObject);
        appLovinNativeAsync.parent = this;
        appLovinNativeAsync._success = success;
        appLovinNativeAsync._error = error;
        appLovinNativeAsync.getXML ((string xml)=>{
            try {
				string[] nodeList = xmlParse(xml);
                appLovinNativeAsync.accessUrl(nodeList[2]);
				if (type == 1) {
					GameObject appLovinNativeGameObject = Utility.GameobjectFindOrNew("_AppLovinNativeGameObject");
					Utility.ComponentFindOrNew<Button>(appLovinNativeGameObject);
					Utility.ComponentFindOrNew<RawImage>(appLovinNativeGameObject);
					Utility.ComponentFindOrNew<VideoPlayer>(appLovinNativeGameObject);
					appLovinNativeGameObject.transform.SetParent(panel.transform);
					appLovinNativeGameObject.SetActive(false);
					_AppLovinNativeGameObject = appLovinNativeGameObject;
					appLovinNativeAsync.getVideoFromURL(_AppLovinNativeGameObject, nodeList[5], nodeList[1]);
                } else {
					GameObject appLovinNativeGameObject = Utility.GameobjectFindOrNew("_AppLovinNativeGameObject");
					Utility.ComponentFindOrNew<Button>(appLovinNativeGameObject);
					Utility.ComponentFindOrNew<Image>(appLovinNativeGameObject);
					appLovinNativeGameObject.transform.SetParent(panel.transform);
					appLovinNativeGameObject.SetActive(false);
					_AppLovinNativeGameObject = appLovinNativeGameObject;
					appLovinNativeAsync.getImageFromURL(_AppLovinNativeGameObject, nodeList[0], nodeList[1]);
                }
			} catch (System.Exception) {
				appLovinNativeAsync._error(appLovinNativeAsync.parent);
			}
        });
    }

    public static void init() {
	}
    /// <summary>
    /// The RenderTexture from the video path is released before the object is destroyed; image ads
    /// have no VideoPlayer, so that step is skipped. Clearing the field makes a second call do
    /// nothing and returns getWidth and getHeight to the default size.
    /// </summary>
    public override void destroyAd() {
        if (null != _AppLovinNativeGameObject) {
            VideoPlayer video = _AppLovinNativeGameObject.GetComponent<VideoPlayer>();
            if (null != video && null != video.targetTexture) {
                video.targetTexture.Release();
            }
            UnityEngine.Object.Destroy(_AppLovinNativeGameObject);
            _AppLovinNativeGameObject = null;
        }
    }
    /// <summary>
    /// Returns the scaled default width until the ad object exists, then the rect's current width;
    /// on the video path that is 0 until preparation completes.
    /// </summary>
    public override int getWidth() {
        float scale = _AdSupport.getScreenScale();
        int width = (int)(AS.Width * scale);
        if (null == _AppLovinNativeGameObject) {
            return width;
        }
        Button button = _AppLovinNativeGameObject.GetComponent<Button>();
        if (null == button) {
            return width;
        }
        RectTransform rt = button.GetComponent<RectTransform>();
        if (null == rt) {
            return width;
        }
        return (int)rt.sizeDelta.x;
    }
    public override int getHeight() {
        float scale = _AdSupport.getScreenScale();
        int height = (int)(AS.Height * scale);
        if (null == _AppLovinNativeGameObject) {
            return height;
        }
        Button button = _AppLovinNativeGameObject.GetComponent<Button>();
        if (null == button) {
            return height;
        }
        RectTransform rt = button.GetComponent<RectTransform>();
        if (null == rt) {
            return height;
        }
        return (int)rt.sizeDelta.y;
    }

	/// <summary>
	/// Returns six strings in the fixed order the constructor indexes: image, action, impression,
	/// completion, optout, video. Video, Image and Action must all be present: a missing one, a
	/// tracker without a type attribute or malformed text throws "not xml", for image ads too.
	/// Other tracker types are ignored, and a later tracker of the same type replaces an earlier
	/// one.
	/// </summary>
	public string[] xmlParse(string text) {
		string image = string.Empty;
		string action = string.Empty;
		string impression = string.Empty;
		string completion = string.Empty;
		string optout = string.Empty;
		string video = string.Empty;
		try {
			XmlDocument xml = new XmlDocument ();
			// With no resolver, external DTDs and entities named in the response are not fetched.
			xml.XmlResolver = null;
			xml.Load (new StringReader (text));
			XmlElement root = xml.DocumentElement;
			video = root.SelectSingleNode ("Ad/Assets/Video").InnerText;
			image = root.SelectSingleNode ("Ad/Assets/Image").InnerText;
			action = root.SelectSingleNode ("Ad/Actions/Action").InnerText;
			XmlNodeList nodeList = root.SelectNodes ("Ad/Trackers/Tracker");
			for (int i = 0; i < nodeList.Count; i++) {
				XmlNode node = nodeList.Item (i);
				string type = node.Attributes.GetNamedItem ("type").Value;
				if (type.Equals ("impression")) {
					impression = node.InnerText;
				}
				if (type.Equals ("completion")) {
					completion = node.InnerText;
				}
				if (type.Equals ("optout")) {
					optout = node.InnerText;
				}
			}
		} catch (System.Exception) {
			throw new System.Exception ("not xml");
		}
		return new string[] {
			image, action, impression, completion, optout, video
		};
	}
}
