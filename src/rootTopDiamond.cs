/*
 * Runs the top screen's diamond panel. It shows daily normal diamonds and purchased diamonds,
 * picks which spend popup to open, and grants extra normal diamonds through a rewarded video or a
 * share. Update redraws every frame: updateDiamond resets the daily counters on a new day and
 * refreshes the icons, and luckyDiamondItemUpdate decides on the lucky item; both call
 * recoverDiamondButtonUpdate. openPopupUI records in _consumeFlg which diamond kind consumeDiamond
 * will later spend. A share result is only stored by its callback, and Update acts on it two
 * seconds later.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using GoogleMobileAds.Api;

// TOPダイヤ回復関係
public class rootTopDiamond : MonoBehaviour {
	// 参照
	public rootTop _rootTop;
	public AppLovinWrapper _applovin;
	public GameObject _frame1;
	public GameObject _frame2;
	public GameObject _frame1Button;
	public GameObject _frame1Text; 
	public Sprite _onDiamond;
	public Sprite _offDiamond;
	public Sprite _normalDiamondButton;
	public Sprite _grayDiamondButton;
	public GameObject _PopupUIType1;
	public GameObject _PopupUIType2;
	public GameObject _PopupUIType3;
	public GameObject _PopupUIType4;
	public GameObject _MovieCountUI;
	public Sprite[] _movieCount;
	public GameObject _PopupDiamondRecover; 
	public GameObject _PopupDiamondRecoverSuccess; 
	public GameObject _PopupLuckyDiamond;
	public GameObject _luckyDiamondActorBody;
	public GameObject _luckyDiamondActorFace;
	public GameObject _luckyDiamondMesBoxText;
	public GameObject _luckyDiamondMesBox;
	public GameObject _luckyDiamondItem;
	/// <summary>
	/// A value of 7 marks a pending share result for Update; 0 means none is pending.
	/// </summary>
	private int _checkSwResult = 0;
	private string _SwServiceType = "";
	private SWorker.SocialWorkerResult _SwResult = SWorker.SocialWorkerResult.OK;
	private float _SwTimer = 0;
	public static int DIAMOND_ADD_MESSAGE = 0;
	public GameObject _videoButton;
	public GameObject _PopupUIType3VideoButton;

	// UIを検索して、open→offを切り替える
	private void UI(GameObject obj, bool flg) {
		// Each popup is driven by an Animator bool named open, so every object passed here needs
		// an Animator.
		obj.GetComponent<Animator> ().SetBool ("open", flg);
	}

	// すべてのUIを閉じる
	private void closeUI() {
		UI(_PopupUIType1, false);
		UI(_PopupUIType2, false);
		UI(_PopupUIType3, false);
		UI(_PopupUIType4, false);
		UI(_PopupDiamondRecover, false);
		UI(_PopupDiamondRecoverSuccess, false);
		UI(_PopupLuckyDiamond, false);
	}

	// ダイヤ消費ポップアップ表示関係
	public void closePopupUI () {
		closeUI ();
	}
	
	public void closeDiamondRevocerUI () {
		closeUI ();
	}
	
	/// <summary>
	/// Set by openPopupUI and read by consumeDiamond: 0 means a free replay, 1 a normal diamond, 2
	/// a purchased diamond, and -1 that none is available.
	/// </summary>
	int _consumeFlg = -1; 
	public void openPopupUI () {
		closePopupUI ();
		closeDiamondRevocerUI ();

		CommonSoundPlayer.Instance.playSE("button");

		_Global g = _Global.Instance;
		string actorName = g.CURRENT_ACTOR_NAME;
		int capter = g.GET_CAPTER(actorName);
		int step = g.GET_SCRIPT_NUMBER(actorName);
		int reachCap = g.GET_REACH_CAPTER(actorName);
		int reachStep = g.GET_REACH_SCRIPT_NUMBER(actorName);
		// The play is free when the chapter is behind the reached chapter, when it is the reached
		// chapter at or before the reached step, or when no actor is selected. For example, capter
		// 3, step 4, reachCap 3, reachStep 5 makes replayStep true.
		bool replayCapter = capter < reachCap;
		bool replayStep = capter == reachCap && step <= reachStep;
		bool noActor = actorName.Length <= 0;
		bool free = replayCapter || replayStep || noActor; 

		// キャラクター選択もしてないので、回復は出来ません。
		if (free) {
			UI (_PopupUIType4, true);
			GameObject group = _PopupUIType4.transform.Find("UIroot").Find ("Window").gameObject;
			Utility.setChildComponentText(group, "Text1", _SenarioPlayer.Instance.getSenarioInfo());
			_consumeFlg = 0;
			return;
		}

		// ノーマルがあれば
		int normalDiamond = g.GET_NORMAL_DIAMOND ();
		// Normal diamonds are checked before purchased ones. The first match opens its popup and
		// returns.
		if(1 <= normalDiamond) {
			UI (_PopupUIType1, true);
			GameObject group = _PopupUIType1.transform.Find("UIroot").Find ("Window").gameObject;
			Utility.setChildComponentText(group, "Text1", _SenarioPlayer.Instance.getSenarioInfo());
			_consumeFlg = 1;
			return;
		}

		// プレミアムがあれば
		int premierDiamond = g.GET_PURCHASE_DIAMOND ();
		if(1 <= premierDiamond) {
			UI (_PopupUIType2, true);
			GameObject group = _PopupUIType2.transform.Find("UIroot").Find ("Window").gameObject;
			Utility.setChildComponentText(group, "Text1", _SenarioPlayer.Instance.getSenarioInfo());
			_consumeFlg = 2;
			return;
		}

		// 回復出来ません。
		UI (_PopupUIType3, true);
		_consumeFlg = -1;
	}

	public void openDiamondRecoverUI () {
		closePopupUI ();
		UI (_PopupDiamondRecover, true);
	}

	public void openDiamondRecoverSuccessUI () {
		closePopupUI ();
		UI (_PopupDiamondRecoverSuccess, true);

		// ジェムを加算
		_Global g = _Global.Instance;
		int normalDiamond = g.GET_NORMAL_DIAMOND ();
		// Adds one with no cap. Both video success and share success reach this method.
		g.SET_NORMAL_DIAMOND (normalDiamond + 1);
	}

	public void openShaerUI() {
		closePopupUI ();
		UI (_PopupLuckyDiamond, true);
		_luckyDiamondActorBody.SetActive (false);
		_luckyDiamondActorFace.SetActive (false);
		_luckyDiamondMesBoxText.SetActive (false);
		_luckyDiamondMesBox.SetActive (false);
	}

	// シェアして宝箱をゲットする
	public void luckyShare(string serviceType) {
		closePopupUI ();

		// post
		string[] datas = Utility.LOAD_LINE (
			localizeText.FILENAME_xlsx_lucky_share,
			0
		);
		string message = Utility.LIST_ITEM (datas, 1).Replace("[R]", "\n");

		// The black panel stays up until Update processes the stored share result.
		_rootTop._blackPanel.SetActive (true);

		// The callback only records the result and restarts _SwTimer. Update acts on it once more
		// than 2 seconds have passed.
		PotalScript.Instance.shareWithScreenShot(serviceType, message, _ADspotID.storeURL, "", (SWorker.SocialWorkerResult result) => {
			// はい 
			_checkSwResult = 7;
			_SwTimer = 0;
			_SwServiceType = serviceType;
			_SwResult = result;
		} );
	}

	/// <summary>
	/// Only sets rootMainGameStep2's static flags and does not lower any count here. Returns false
	/// when _consumeFlg is -1, or when the chosen kind has dropped to zero since the popup opened.
	/// </summary>
	public bool consumeDiamond() {
		_Global g = _Global.Instance;
		// 消費しない
		if (_consumeFlg == 0) {
			return true;
		}
		// ノーマルを消費
		if (_consumeFlg == 1) {
			int normalDiamond = g.GET_NORMAL_DIAMOND ();
			if (1 <= normalDiamond) {
				rootMainGameStep2.USE_NORMAL_DIAMOND = 1;
				return true;
			}
		}
		// プレミアを消費
		if (_consumeFlg == 2) {
			int premierDiamond = g.GET_PURCHASE_DIAMOND ();
			if (1 <= premierDiamond) {
				rootMainGameStep2.USE_PURCHASE_DIAMOND = 1;
				return true;
			}
		}
		// ジェムか足りない 閉じるか動画行く
		return false;
	}

	// 動画をみたあとに呼び出す
	public void callPlayVideo() {

		// On success the cooldown starts from now and the daily video count rises.
		// recoverDiamondButtonUpdate reads both values.
		UnityAction success = () => {
			_rootTop._blackPanel.SetActive (false);

			_Global g = _Global.Instance;
			g._lastMovieTimer = Utility.currentTimeSeconds ();
			g._moviePlayCountInDay++;

			// 成功
			openDiamondRecoverSuccessUI ();
		};
		UnityAction error = () => {
			_rootTop._blackPanel.SetActive (false);
			_rootTop.openPopupMessage(localizeText.INCENTIVE_ERROR);
		};
		_rootTop._blackPanel.SetActive (true);
		// The black panel stays up until either callback lowers it.
		_AdSelectManager.Instance.openReward(this.gameObject, success, error);
	}

	// ダイヤへの同期を毎フレーム実行
	private void updateDiamond() {
		_Global g = _Global.Instance;

		// 日が変わっていたら、ノーマルを5に
		long currentTimer = Utility.currentTimeSeconds ();
		// Days are buckets from integer division by Utility.DAYSEC. With a DAYSEC of 86400, the
		// times 86399 and 86400 fall in days 0 and 1, so the reset fires on the first frame of a
		// new bucket.
		long currentDay = currentTimer / Utility.DAYSEC;
		long lastDay = g._normalDiamondTimer / Utility.DAYSEC;
		if (lastDay < currentDay) {
			// Sets normal diamonds to exactly 5, even if more were held, and clears the daily
			// video and lucky counts.
			g.SET_NORMAL_DIAMOND (5);
			g._normalDiamondTimer = currentTimer;
			g._moviePlayCountInDay = 0;
			g._luckyCount = 0;
		}

		// ノーマルダイヤの更新
		int normalCount = g.GET_NORMAL_DIAMOND ();
		// Icons frame1Icon1 to frame1Icon5 are lit up to the count. For example, a count of 3
		// lights icons 1 to 3 and dims 4 and 5.
		for (int i = 1; i <= 5; i++) {
			string childName = "frame1Icon" + i;
			Sprite diamondImg = (i <= normalCount)? _onDiamond: _offDiamond;
			Utility.setChildComponentImage (_frame1, childName, diamondImg);
		}

		// プレミアムダイヤの更新
		int premierCount = g.GET_PURCHASE_DIAMOND ();
		Utility.setChildComponentText (_frame2, "frame2Text", premierCount.ToString());

		// 動画で回復した回数の更新
		int playCount = _Global.Instance._moviePlayCountInDay;
		// The play count is clamped to 0..3 and inverted: 0 plays give index 3, and 3 or more give
		// index 0, which hides the counter. _movieCount needs at least four sprites.
		playCount = (playCount <= 0)? 0: playCount;
		playCount = (3 <= playCount)? 3: playCount;
		int countIndex = 3 - playCount;
		Sprite countImg = _movieCount[countIndex];
		Utility.setComponentImage (_MovieCountUI, countImg);
		_MovieCountUI.SetActive (1 <= countIndex);

		// 回復ボタンの表示をアップデート
		recoverDiamondButtonUpdate ();
	}

	private int recoverDiamondButtonUpdate() {
		_Global g = _Global.Instance;
		int normalCount = g.GET_NORMAL_DIAMOND ();
		int buttonMode = 0;

		// 時間を取得
		long currentTimer = Utility.currentTimeSeconds ();
		long subTimer = currentTimer - g._lastMovieTimer;
		long remainingTimer = Utility.CURE_SEC - subTimer;
		// With a CURE_SEC of 600, a video watched 200 seconds ago leaves 400 seconds, so coolTime
		// is true.
		bool coolTime = 0 < remainingTimer;
		bool videoLimit = 3 <= g._moviePlayCountInDay;

		// ダイアが５以上あったら、ボタンをかえてただけ
		// 一日３回動画を見たら、ボタンをかえてただけ
		// 時間を見て、クールタイムだったらなにもできませんダイヤモードで
		// 見れそうだったら動画モードに
		// どっちもNGだったら、ダイヤモードで回復させないようにする
		if (5 <= normalCount) {
			buttonMode = 1;
		} else if (videoLimit) {
			buttonMode = 1;
		} else if (coolTime) {
			buttonMode = 3;
		} else {
			buttonMode = 2;
		}

		// ノーマル(グレーボタン)
		if (buttonMode == 1) {
			_frame1Button.SetActive (true);
			_frame1Text.SetActive (false);
			Utility.setComponentImage (_frame1Button, _grayDiamondButton);
			// The empty listener makes the gray button do nothing when pressed.
			Utility.setComponentButtonListener(_frame1Button, () => {
			} );
			Utility.getChildComponent<Image> (_PopupUIType3VideoButton, "CureText1").enabled = false;
			Utility.getChildComponent<Image> (_PopupUIType3VideoButton, "CureText2").enabled = true;
			_PopupUIType3VideoButton.GetComponent<Button> ().interactable = false;
		}

		// 動画 
		if (buttonMode == 2) {
			_frame1Button.SetActive (true);
			_frame1Text.SetActive (false);
			Utility.setComponentImage (_frame1Button, _normalDiamondButton);
			Utility.setComponentButtonListener(_frame1Button, () => {
				openDiamondRecoverUI();
			} );
			Utility.getChildComponent<Image> (_PopupUIType3VideoButton, "CureText1").enabled = false;
			Utility.getChildComponent<Image> (_PopupUIType3VideoButton, "CureText2").enabled = false;
			_PopupUIType3VideoButton.GetComponent<Button> ().interactable = true;
		}

		// タイマー
		if (buttonMode == 3) {
			_frame1Button.SetActive (false);
			_frame1Text.SetActive (true);
			// Hours wrap at 24. For example, 3725 seconds left gives H 1, M 2, S 5.
			long H = (remainingTimer / 3600) % 24;
			long M = (remainingTimer / 60) % 60;
			long S = remainingTimer % 60;
			// H, M and S are passed as format arguments 0 to 2.
			string str = string.Format (localizeText.text [0], H, M, S);
			Utility.setComponentText (_frame1Text, str);
			Utility.getChildComponent<Image> (_PopupUIType3VideoButton, "CureText1").enabled = true;
			Utility.getChildComponent<Image> (_PopupUIType3VideoButton, "CureText2").enabled = false;
			_PopupUIType3VideoButton.GetComponent<Button> ().interactable = false;
		}
		return buttonMode;
	}

	// ラッキーダイヤアイテム
	private void luckyDiamondItemUpdate() {

		// ダイヤ回復関係
		int buttonMode = recoverDiamondButtonUpdate ();

		// 時間を取得
		_Global g = _Global.Instance;
		long currentTimer = Utility.currentTimeSeconds ();
		long subTimer = currentTimer - g._lastLuckyTimer;
		long remainingTimer = Utility.LUCKY_SEC - subTimer;
		// Lucky time needs the LUCKY_SEC wait to be fully over. luckyLeft allows two shares per
		// day, since _luckyCount is cleared on a new day.
		bool luckyTime = remainingTimer < 0;
		bool luckyLeft = g._luckyCount <= 1;
		bool fewDiamonds = g.GET_NORMAL_DIAMOND() <= 2;
		bool noVideoButton = !(buttonMode == 2);

		bool notFull = g.GET_NORMAL_DIAMOND () <= 4; // 申し訳ありませんだしてるところ
		int state = 1; // 1 表示しない 2 表示する
		// Either path shows the item: a pending clear flag with fewer than five normal diamonds,
		// or all four timed conditions together.
		if (notFull && g.GET_CLEAR1_LUCKY_STEP(g.CURRENT_ACTOR_NAME) == 1) {
			state = 2;
		}
		if(luckyTime && luckyLeft && fewDiamonds && noVideoButton) {
			state = 2;
		}

		// 表示しない
		if(state == 1) {
			_luckyDiamondItem.SetActive(false);
		}

		// 表示する
		if (state == 2) {
			_luckyDiamondItem.SetActive(true);

			// フラグはクリアしてしまう
			string actorName = _SenarioPlayer.Instance.getSenarioStepInfo().actorName;
			if(g.GET_CLEAR1_LUCKY_STEP(actorName) == 1) {
				g.SET_CLEAR1_LUCKY_STEP (actorName, -1);
			}
		}
	}


	// Use this for initialization
	void Awake () {
	}

	void Start () {
		updateDiamond ();
		// ダイヤをもらった動画
		if (PotalScript.Instance.getParam ().IndexOf ("checkStart") != -1) {
			openPopupUI ();
		}
	}
	// Update is called once per frame
	void Update () {
		// ダイヤ回復関係
		updateDiamond ();
		// ラッキーダイヤの更新
		luckyDiamondItemUpdate ();
		
		if (_checkSwResult == 7) {
			_SwTimer += Time.deltaTime;
			// Acts on a stored share result only after more than 2 seconds of accumulated frame
			// time.
			if (2.0f < _SwTimer) {
				_rootTop._blackPanel.SetActive (false);
				_checkSwResult = 0;
				// OK 
				if (_SwResult == SWorker.SocialWorkerResult.OK) {
					_Global.Instance._lastLuckyTimer = Utility.currentTimeSeconds ();
					_Global.Instance._luckyCount ++;
					openDiamondRecoverSuccessUI();
				}
				// NG
				else if (_SwResult == SWorker.SocialWorkerResult.Cancel) {
					_rootTop.openPopupErrorMessage(_SwServiceType, 1);
				}
				// ほかのエラー
				else {
					_rootTop.openPopupErrorMessage(_SwServiceType, 0);
				}
			}
		}
	}
}
