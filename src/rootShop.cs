/*
 * Runs the diamond shop scene. It builds one shop row for each product in the Unity IAP default
 * catalog. Each row gets a title and bonus text from the shop data file and a price from the
 * store. A buy button stays enabled only while purchasing is possible and the pack would not push
 * the purchased diamond total past 1000. A click starts the IAP purchase and raises a blocking
 * black panel; the purchase callbacks validate the receipt, credit diamonds through _Global, save,
 * report to analytics and show a result popup, and every step is written to the purchase log
 * through Plog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class rootShop : MonoBehaviour
{
	// POPUP_TOKUSYO
	public GameObject _content;
	public GameObject _shopUnit;
	public GameObject _popupTOKUSYO;
	public GameObject _textTOKUSYO;
	public GameObject _diamond;
	public GameObject _scrollviewTOKUSYO;
	public GameObject _tokusyoButton;
	public GameObject _popup;
	public Text _popupText;
	public GameObject _blackPanel;

	/// <summary>
	/// Time counter for the short period in which Update keeps recalculating the TOKUSYO text
	/// layout; recalculation stops once it passes 1 second.
	/// </summary>
	private float _chkTimer = 0f;
	/// <summary>
	/// True from a buy click until the purchase success or failure callback; LateUpdate copies it
	/// onto _blackPanel.
	/// </summary>
	private bool _bBlackPanel = false;
	/// <summary>
	/// Diamond count per store product ID; a product missing here gets a disabled button and is
	/// never credited.
	/// </summary>
	private Dictionary<string, int> dicDiamond = new Dictionary<string, int>()
	{
		{ localizeText.BUNDLE_ID + ".diamond10", 10 }
		,
		{ localizeText.BUNDLE_ID + ".diamond25", 25 }
		,
		{ localizeText.BUNDLE_ID + ".diamond50", 50 }
		,
		{ localizeText.BUNDLE_ID + ".diamond120", 120 }
		,
		{ localizeText.BUNDLE_ID + ".diamond270", 270 }
	};

	/// <summary>
	/// Keyed by full product ID and filled in Start from the shop data file; updateButton reads
	/// them to label each row.
	/// </summary>
	private Dictionary<string, string> titleTextDic = new Dictionary<string, string>();
	private Dictionary<string, string> otokuTextDic = new Dictionary<string, string>();

	private void Plog(string data)
	{
		_Global.Instance.ADD_PURCHASE_LOG(data);
	}
	private void UI(GameObject obj, bool flg)
	{
		obj.GetComponent<Animator>().SetBool("open", flg);
	}

	/// <summary>
	/// Sizes the grid cell holding the text to 1000 wide and as tall as the text prefers, then
	/// scrolls the view back to the top (normalized position 1).
	/// </summary>
	private void calc(GameObject textbox, GameObject scrollView)
	{
		Text text = textbox.GetComponent<Text>();
		Transform parentTransform = textbox.transform.parent;

		GridLayoutGroup layout = parentTransform.GetComponent<GridLayoutGroup>();
		layout.cellSize = new Vector2(1000.0f, text.preferredHeight);

		ScrollRect sr = scrollView.GetComponent<ScrollRect>();
		sr.verticalNormalizedPosition = 1f;
	}

	void Start ()
	{
		if (localizeText.langID == 0) {
			// The TOKUSYO text and its button are used only when langID is 0; commas are stripped
			// from the loaded text.
			Utility.setComponentText (_textTOKUSYO, Utility.LOAD(localizeText.FILENAME_xlsx_TOKUSYO).Replace(",",string.Empty));
			calc (_textTOKUSYO, _scrollviewTOKUSYO);

			_tokusyoButton.SetActive (true);
		}
		else {
			_tokusyoButton.SetActive (false);
		}
		string defaultText = Utility.LOAD(localizeText.FILENAME_xlsx_shop);
		// Each line of the shop file is one product: field 0 is the title, field 2 the bonus text,
		// and [R] marks a line break inside a field.
		string[] data = defaultText.Replace("\r",string.Empty).Split('\n');
		foreach(string line in data) {
			string[] d = line.Replace("[R]","\n").Split(',');
			// Reading stops at the first line with fewer than two fields, such as a trailing empty
			// line.
			if (d.Length < 2) break;
			int n = 0;
			// The pack size is the digits of the title, e.g. a title "Pack 120" gives 120 and the
			// ID BUNDLE_ID + ".diamond120"; a size not in dicDiamond throws, and a repeated size
			// makes Add throw.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]");
			string str = regex.Replace(d[0], "");
			Int32.TryParse(str, out n);

			string PID = localizeText.BUNDLE_ID + ".diamond" + n;
			if (!dicDiamond.ContainsKey (PID)) {
				throw new System.Exception("rootShop:Exception: invalid value");
			}
			otokuTextDic.Add (PID, d[2]);
			titleTextDic.Add(PID, d[0]);
		}

		// Rows must exist before updateButton, which finds them by the names initButton gives
		// them.
		initButton ();
		updateButton ();
	}
	private void initButton ()
	{
		ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog ();

		foreach (var product in catalog.allProducts) {

			var unitObject = Instantiate (_shopUnit);
			// The row and its button are named frame_<id> and <id> so that updateButton can find
			// them with GameObject.Find.
			unitObject.name = "frame_" + product.id;
			unitObject.transform.SetParent (_content.transform);
			// SetParent keeps the world transform by default, so the local scale is reset to 1
			// after it.
			unitObject.transform.localScale = new Vector3 (1, 1, 1);

			IAPButton iapButton = Utility.getChildComponent<IAPButton>(unitObject, "Button");
			iapButton.productId = product.id;
			// Listeners are cleared first so each callback is attached once.
			iapButton.onPurchaseComplete.RemoveAllListeners();
			iapButton.onPurchaseComplete.AddListener( onSuccess );
			iapButton.onPurchaseFailed.RemoveAllListeners();
			iapButton.onPurchaseFailed.AddListener( onFailed );


			Button btn = Utility.getChildComponent<Button>( unitObject, "Button" );
			btn.gameObject.name = product.id;
			btn.onClick.RemoveAllListeners();
			// The click logs the time and product, shows the black panel, then starts the
			// purchase; the panel is lowered again in onSuccess or onFailed.
			btn.onClick.AddListener(() => {
				Plog("DATE:" + DateTime.Now.ToString("yyyyMMddHHmmss"));
				Plog("start-purcahse:" + product.id);
				_bBlackPanel = true;

				iapButton.PurchaseProduct();
			});
		}
	}
	/// <summary>
	/// Called from Start and from every Update. bOkFlg gathers the store-wide conditions: save data
	/// loaded, the Apple configuration reporting that payments can be made, and a store controller
	/// present.
	/// </summary>
	private void updateButton()
	{
		bool bOkFlg = true;

		if (!_Global.Instance.isLoad()) {
			bOkFlg = false;
		}

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		bool bCanMake = builder.Configure<IAppleConfiguration>().canMakePayments;
		if (!bCanMake) {
			bOkFlg = false;
		}
		IStoreController controller = IAPButton.IAPButtonStoreManager.Instance.StoreController;
		if (null == controller) {
			bOkFlg = false;
		}

		ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog ();
		// Products the store manager does not return are skipped and keep their previous labels.
		foreach (var item in catalog.allProducts) {

			Product product = IAPButton.IAPButtonStoreManager.Instance.GetProduct(item.id);

			if (null == product) {
				continue;
			}

			GameObject unitObject = GameObject.Find ("frame_" + item.id);
			if (null != unitObject) {
				string titleString = string.Empty;
				string otokuString = string.Empty;
				if (titleTextDic.ContainsKey(item.id)) {
					titleString = titleTextDic[item.id];
				}
				if (otokuTextDic.ContainsKey (item.id)) {
					otokuString = otokuTextDic[item.id];
				}

				Utility.setChildComponentText (unitObject, "title", titleString);

				string priceString = product.metadata.localizedPriceString;
				Utility.setChildComponentText (unitObject, "price", priceString);

				GameObject tokuObject = unitObject.transform.Find ("otoku").gameObject;
				Utility.setChildComponentText (tokuObject, "desc", otokuString);
				// The bonus panel is shown only when the bonus text is non-empty.
				tokuObject.SetActive ((0 < otokuString.Length) );
			}
		}

		foreach (var item in catalog.allProducts) {
			GameObject buttonObject = GameObject.Find (item.id);
			if (null == buttonObject) {
				continue;
			}
			Button btn = buttonObject.GetComponent<UnityEngine.UI.Button>();
			if (null == btn) {
				continue;
			}
			if (!dicDiamond.ContainsKey (item.id)) {
				btn.interactable = false;
				continue;
			}
			int nowValue = _Global.Instance.GET_PURCHASE_DIAMOND ();
			// With 900 purchased diamonds, the 120 pack gives 1020 > 1000 and is disabled, while
			// the 50 pack gives 950 and stays enabled.
			if (1000 < nowValue + dicDiamond [item.id]) {       // ****
				btn.interactable = false;
				continue;
			}
			if (!bOkFlg) {
				btn.interactable = false;
				continue;
			}
			btn.interactable = true;
		}
	}

	/////////////////////////////////

	private void onSuccess( Product P )
	{
		// Validates the receipt locally with the Google Play and Apple tangle data and the bundle
		// ID. It then credits each validated receipt whose product ID matches the purchased
		// product, and sends analytics only when __BUY returns true. An invalid receipt raises
		// IAPSecurityException, which is logged and credits nothing; any other exception is logged
		// by the outer catch.
		try {
			Plog ("onSuccess:START");
			Plog ("onSuccess:availableToPurchase:" + P.availableToPurchase);
			Plog ("onSuccess:definition:" + P.definition);
			Plog ("onSuccess:receipt:" + P.receipt);

			// The panel is lowered before validation so it goes away even if validation fails.
			_bBlackPanel = false;  // ****

			string key = localizeText.BUNDLE_ID;
			try {
				
				var validator = new UnityEngine.Purchasing.Security.CrossPlatformValidator(
					UnityEngine.Purchasing.Security.GooglePlayTangle.Data()
					, UnityEngine.Purchasing.Security.AppleTangle.Data(), key);

				IPurchaseReceipt[] result = validator.Validate(P.receipt);
				int no_ = 0;
				foreach (IPurchaseReceipt R in result) 
				{
					no_++;
					Plog ("validate" + no_ + ":productID:" + R.productID);
					Plog ("validate" + no_ + ":purchaseDate:" + R.purchaseDate);
					UnityEngine.Purchasing.Security.GooglePlayReceipt google = R as UnityEngine.Purchasing.Security.GooglePlayReceipt;
					if (null != google && google.productID.Equals(P.definition.id)) {
						// ここはEvent Driven
						Plog("validate" + no_ + ":androidOK");
						if (__BUY(google.productID)) {
							__Analytics(P);
						}
					}
					UnityEngine.Purchasing.Security.AppleInAppPurchaseReceipt appStore =  R as UnityEngine.Purchasing.Security.AppleInAppPurchaseReceipt;
					if (null != appStore && appStore.productID.Equals(P.definition.id)) {
						// ここはEvent Driven
						Plog("validate" + no_ + ":iosOK");
						if (__BUY(appStore.productID)) {
							__Analytics(P);
						}
					}
				}
			} catch (UnityEngine.Purchasing.Security.IAPSecurityException) {
				Plog("onSuccess:transactionID:Invalid receipt, not unlocking content");
			}
		} catch (Exception ex) {
			Plog ("onSuccess:EXCEPTION:" + ex.ToString().Replace("\n","\t"));
		}
		Plog ("onSuccess:END");
	}
	/// <summary>
	/// Adds the pack's diamonds to the purchased total and saves. It then shows the purchase popup,
	/// with [R] turned into line breaks and [N] into the pack size. Returns false only for an
	/// unknown product ID; exceptions after that check are logged and it still returns true.
	/// </summary>
	private bool __BUY(string PID)
	{
		Plog ("__BUY:START:" + PID);
		try {
			if (!dicDiamond.ContainsKey (PID)) {
				Plog ("__BUY:XXXXXXXXXXXXXXXX");
				return false;
			}

			int value = dicDiamond [PID];

			Plog ("__BUY:ADD:" + value);
			int anteValue = _Global.Instance.GET_PURCHASE_DIAMOND();
			Plog ("__BUY:DIAMOND0:" + anteValue);
			_Global.Instance.SET_PURCHASE_DIAMOND(anteValue + value);
			Plog("__BUY:DIAMOND1:" + (anteValue + value));
			_Global.Instance.SAVE(true);
			Plog ("__BUY:SAVE");

			// ダイヤモンドの購入処理
			string msg = localizeText.PURCHASE_MESSAGE.Replace("[R]", "\n");
			msg = msg.Replace("[N]", value.ToString());
			openPopup(msg);
			Plog ("__BUY:popup");
		} catch (Exception ex) {
			Plog ("__BUY:EXCEPTION:" + ex.ToString().Replace("\n","\t"));
		}
		Plog ("__BUY:END");
		return true;
	}
	/// <summary>
	/// Reports the localized price and currency to Unity Analytics, to Facebook through
	/// PotalScript, and to Adjust; any exception is logged and not rethrown, so a reporting failure
	/// leaves the credit in place.
	/// </summary>
	private void __Analytics( Product P )
	{
		Plog ("__Analytics:START");
		try {
			// CC
			Decimal price = P.metadata.localizedPrice;
			string isoCurrencyCode = P.metadata.isoCurrencyCode;
			Analytics.Transaction( P.definition.id, price, isoCurrencyCode, null, null );

			// FB
			PotalScript.Instance.FBLogPurchase( (float)P.metadata.localizedPrice, P.metadata.isoCurrencyCode, null);

			// ADJUST
			double revenue = (double)P.metadata.localizedPrice;
			string currency = P.metadata.isoCurrencyCode;
			string t_id = P.transactionID;  // 取れていない

			com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent( _ADspotID.AdjustEventToken );
			adjustEvent.setRevenue (revenue, currency);
			adjustEvent.setTransactionId(t_id);
			com.adjust.sdk.Adjust.trackEvent(adjustEvent);
			Plog ("__Analytics:SEND");
		} catch (Exception ex) {
			Plog ("__Analytics:EXCEPTION:" + ex.ToString().Replace("\n","\t"));
		}
	}

	private void onFailed( Product P, PurchaseFailureReason reason )
	{
		Plog ("onFailed:REASON:" + reason);
		_bBlackPanel = false;

		// A user cancellation or unavailable purchasing shows the cancel message; every other
		// reason shows the error message.
		if (reason == PurchaseFailureReason.UserCancelled || reason == PurchaseFailureReason.PurchasingUnavailable) {
			Plog ("onFailed:CANCEL");
			openPopup(localizeText.PURCHASE_CANCEL_MESSAGE);
		}
		else {
			Plog ("onFailed:ERROR");
			openPopup(localizeText.PURCHASE_ERROR_MESSAGE);
		}
	}

	void Update()
	{
		// calc runs each frame until the timer passes 1 second; openTOKUSYO sets it to 0.8, which
		// gives about 0.2 seconds more of recalculation after the popup opens.
		if (_chkTimer <= 1.0f) {
			_chkTimer += Time.deltaTime;

			calc (_textTOKUSYO, _scrollviewTOKUSYO);
		}

		// The diamond count and the button states are refreshed every frame.
		Utility.setComponentText (_diamond, "×" + _Global.Instance.GET_PURCHASE_DIAMOND ());
		updateButton ();
	}
	private void LateUpdate()
	{
		_blackPanel.SetActive (_bBlackPanel);
	}

	public void openTOKUSYO()	{
		UI (_popupTOKUSYO, true);

		_chkTimer = 0.8f;
	}
	public void closeTOKUSYO() {
		UI (_popupTOKUSYO, false);
	}

	public void gotoTop()
	{
		// Uploads the log with the argument 30 before returning to the top scene.
		SendLog.Instance.Upload(30);
		PotalScript.Instance.changeScene ("top");
	}

	public void openPopup( string message )
	{
		_popupText.text = message;
		UI (_popup, true);
	}
	public void closePopup()
	{
		UI (_popup, false);
	}
}
