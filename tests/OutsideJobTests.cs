/*
 * Drives the game through GameTest's Play commands against an in-process StandInServer, so
 * ad-description fetches and purchase-log uploads go over real loopback HTTP. The constructor runs
 * after GameTest's and replaces its port-9 values of WWW_REDIRECT and SENDLOG_URL with the new
 * server's address. TestStore stands in for the store controller and answers through the store
 * manager's own callbacks on a later frame. Tests check globals, UI texts, the popups' "open"
 * animator flags and the captured console, and Dispose resets every static switch the tests flip.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GoogleMobileAds.Api;
using SWorker;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Shop, purchase-log upload, share, rewarded video and ads, against the stand-ins and the server stand-in.</summary>
public class OutsideJobTests : GameTest
{
	readonly StandInServer _server;
	readonly string _url, _logFile;
	/// <summary>
	/// This is captured before any test swaps the controller. The store manager instance is static
	/// and shared by every test, so Dispose puts this controller back.
	/// </summary>
	readonly IStoreController _store = IAPButton.IAPButtonStoreManager.Instance.StoreController;

	public OutsideJobTests()
	{
		// Binding port 0 lets the system choose a free loopback port, and the listener is released
		// at once so the server's HttpListener can take that port.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		_url = "http://127.0.0.1:" + port;
		_logFile = Path.Combine(Path.GetTempPath(), "purchase-log-" + port + ".txt");
		_server = new StandInServer(port, _logFile);
		_server.Start();
		// Ad requests to the AppLovin host are rewritten to this server, whose GET /ad returns the
		// ad description XML.
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "https://a.applovin.com=" + _url);
		Environment.SetEnvironmentVariable("SENDLOG_URL", _url);
	}

	public override void Dispose()
	{
		_server.Stop();
		File.Delete(_logFile);
		// These statics outlive a test, so they are reset here before the base class restores the
		// console and deletes the save folder.
		SocialWorker.Answer = SocialWorkerResult.Success;
		IAPButton.IAPButtonStoreManager.Instance.StoreController = _store;
		MobileAds.NoFill = FiveAdBase.NoFill = AppLovin.NoFill = false;
		base.Dispose();
	}

	/// <summary>A store that takes payment and hands back a receipt for <see cref="PackageName"/>, or declines.</summary>
	class TestStore : IStoreController
	{
		public string PackageName = localizeText.BUNDLE_ID;
		public bool Decline;
		/// <summary>
		/// Answering through EngineHost.Later makes the callback arrive on a later frame rather
		/// than inside the click. The receipt carries PackageName, and a foreign one is rejected as
		/// an invalid receipt.
		/// </summary>
		public void InitiatePurchase(Product p)
		{
			string receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"T1\",\"ProductId\":\"" + p.definition.id + "\",\"PackageName\":\"" + PackageName + "\",\"PurchaseDate\":\"2026-12-18\"}";
			if (Decline) EngineHost.Later(() => IAPButton.IAPButtonStoreManager.Instance.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined));
			else EngineHost.Later(() => IAPButton.IAPButtonStoreManager.Instance.ProcessPurchase(p, receipt, "T1"));
		}
	}

	void ToShop() { ToTop(); Play("call rootTop.gotoShop", "wait 2"); }
	const string Diamond50 = localizeText.BUNDLE_ID + ".diamond50";

	static string UnitText(string productId, string child) { return Utility.getChildComponent<Text>(GameObject.Find("frame_" + productId), child).text; }

	[Fact]
	public void ShopListsTheCatalogAndTheUnpaidStoreEndsInTheCancelPopup()
	{
		ToShop();
		Assert.Equal("ダイヤ50個", UnitText(Diamond50, "title"));
		Assert.Equal("¥490", UnitText(Diamond50, "price"));
		Assert.Equal("お得！\n少しおまけ", UnitText(Diamond50, "desc"));
		Assert.False(GameObject.Find("frame_" + localizeText.BUNDLE_ID + ".diamond10").transform.Find("otoku").gameObject.activeSelf);
		Assert.True(Get<Button>(Diamond50).interactable);
		Play("click " + Diamond50, "wait 0.2");
		Assert.True(Open("Popup"));
		Assert.Equal(localizeText.PURCHASE_CANCEL_MESSAGE, Text("PopupText"));
		Assert.Equal(0, _Global.Instance.GET_PURCHASE_DIAMOND());
		Play("call rootShop.openTOKUSYO");
		Assert.True(Open("PopupTOKUSYO"));
		Assert.StartsWith("特定商取引法に基づく表記\n", Text("TextTOKUSYO"));
	}

	[Fact]
	public void APaidPurchaseIsValidatedAddedSavedAndReported()
	{
		IAPButton.IAPButtonStoreManager.Instance.StoreController = new TestStore();
		ToShop();
		Play("click " + Diamond50, "wait 0.2");
		Assert.Equal(50, _Global.Instance.GET_PURCHASE_DIAMOND());
		Assert.Equal("ダイヤを50個購入しました。\nありがとうございます。", Text("PopupText"));
		Assert.Contains("[Analytics] Transaction " + Diamond50 + " 490 JPY", Log);
		Assert.Contains("[Facebook] LogPurchase 490 JPY", Log);
		Assert.Contains("[Adjust] event " + _ADspotID.AdjustEventToken + " 490 JPY", Log);
		Play("wait 0.1");
		Assert.Equal("×50", Text("Diamond"));
		// Resetting the engine on the same save folder and loading again shows that the 50
		// diamonds and the validation entry reached the save.
		EngineHost.Reset(Save);
		_Global.Instance.LOAD();
		Assert.Equal(50, _Global.Instance.GET_PURCHASE_DIAMOND());
		Assert.Contains("validate1:androidOK", _Global.Instance.GET_PURCHASE_LOG());
	}

	[Fact]
	public void AReceiptOfAnotherAppAddsNothingAndADeclinedPaymentShowsTheError()
	{
		TestStore store = new TestStore { PackageName = "com.other.app" };
		IAPButton.IAPButtonStoreManager.Instance.StoreController = store;
		ToShop();
		Play("click " + Diamond50, "wait 0.2");
		Assert.Equal(0, _Global.Instance.GET_PURCHASE_DIAMOND());
		Assert.Contains("Invalid receipt", _Global.Instance.GET_PURCHASE_LOG());
		// The same store is still installed, so the next click goes through OnPurchaseFailed with
		// PaymentDeclined and shows the error message.
		store.Decline = true;
		Play("click " + Diamond50, "wait 0.2");
		Assert.Equal(localizeText.PURCHASE_ERROR_MESSAGE, Text("PopupText"));
	}

	[Fact]
	public void ShopButtonsAreOffPastAThousandPremiumDiamondsOrWithoutAStore()
	{
		// With 960 premium diamonds, diamond25 would reach 985 and stays enabled, while diamond50
		// would reach 1010, past the thousand, and is disabled.
		_Global.Instance.SET_PURCHASE_DIAMOND(960);
		_Global.Instance.SAVE(true);
		ToShop();
		Assert.True(Get<Button>(localizeText.BUNDLE_ID + ".diamond25").interactable);
		Assert.False(Get<Button>(Diamond50).interactable);
		IAPButton.IAPButtonStoreManager.Instance.StoreController = null;
		Play("wait 0.1");
		Assert.False(Get<Button>(localizeText.BUNDLE_ID + ".diamond10").interactable);
	}

	[Fact]
	public void BackToTopUploadsThePurchaseLogAndAFailedUploadKeepsIt()
	{
		ToShop();
		Play("click " + Diamond50, "wait 0.2", "call rootShop.gotoTop", "wait 2");
		// Returning to top uploads the log: the server appends the decoded entries to its file,
		// and a successful upload empties the in-game log.
		Assert.Contains("start-purcahse:" + Diamond50 + "\nonFailed:REASON:PurchasingUnavailable", File.ReadAllText(_logFile));
		Assert.Contains("SendLog:[success]", Log);
		Assert.Equal(string.Empty, _Global.Instance.GET_PURCHASE_LOG());

		// Nothing is expected to answer on loopback port 9, so this upload fails and the entry
		// stays as "kept\n".
		Environment.SetEnvironmentVariable("SENDLOG_URL", "http://127.0.0.1:9");
		_Global.Instance.ADD_PURCHASE_LOG("kept");
		SendLog.Instance.Upload(5);
		Play("wait 0.2");
		Assert.Contains("SendLog:[error]", Log);
		Assert.Equal("kept\n", _Global.Instance.GET_PURCHASE_LOG());
	}

	[Fact]
	public void ReviewShareShowsNoPopupOnSuccessAndOneForCancelOrError()
	{
		ToTop();
		Play("call rootTop.reviewShare Facebook", "wait 2.5");
		Assert.Contains("[Facebook] ShareLink " + _ADspotID.storeURL, Log);
		Assert.False(Open("PopupMessage"));
		Assert.Null(GameObject.Find("BlackPanel"));
		// A cancelled share shows its popup only after a delay: it is still closed 1.5 s after the
		// call and open one second later.
		SocialWorker.Answer = SocialWorkerResult.Cancel;
		Play("call rootTop.reviewShare Twitter", "wait 1.5");
		Assert.False(Open("PopupMessage"));
		Play("wait 1");
		Assert.Equal(localizeText.SNS_CANCEL, Text("PopupMessageText"));
		Play("call rootTop.reviewShare other", "wait 2.5");
		Assert.Equal("otherでシェアできませんでした。", Text("PopupMessageText"));
		Play("call rootTop.reviewOpenURL");
		Assert.Contains("[OpenURL] " + _ADspotID.storeURL, Log);
	}

	[Fact]
	public void AWatchedVideoGivesOneDiamondAndStartsTheCooldown()
	{
		ToTop();
		_Global.Instance.SET_NORMAL_DIAMOND(2);
		Play("wait 0.1", "click frame1Button");
		Assert.True(Open("PopupDiamondRecover"));
		Play("call rootTopDiamond.callPlayVideo");
		Assert.True(_AdSelectManager.Instance.isPlay());
		Play("wait 0.5");
		Assert.Equal(3, _Global.Instance.GET_NORMAL_DIAMOND());
		Assert.Equal(1, _Global.Instance._moviePlayCountInDay);
		Assert.True(Open("PopupDiamondRecoverSuccess"));
		Assert.False(_AdSelectManager.Instance.isPlay());
		// The cooldown counts down from 30:00. The pattern accepts 30:00 or any 29:xx because the
		// clock may cross a second boundary during the test.
		Assert.Matches("^00:(29:..|30:00)$", Text("frame1Text"));

		AppLovin.NoFill = true;
		Play("call rootTopDiamond.callPlayVideo", "wait 0.5");
		Assert.Equal(3, _Global.Instance.GET_NORMAL_DIAMOND());
		Assert.Equal(localizeText.INCENTIVE_ERROR, Text("PopupMessageText"));
	}

	[Fact]
	public void TheLuckyDiamondShowsUnderItsConditionsAndAShareGivesOneAfterTwoSeconds()
	{
		ToTop();
		Assert.Null(GameObject.Find("LuckyDiamondItem"));
		_Global.Instance.SET_NORMAL_DIAMOND(1);
		// One normal diamond and a movie timer set to now make the item appear after a frame.
		_Global.Instance._lastMovieTimer = Utility.currentTimeSeconds();
		Play("wait 0.1");
		Assert.NotNull(GameObject.Find("LuckyDiamondItem"));
		Play("call rootTopDiamond.openShaerUI");
		Assert.True(Open("PopupLuckyDiamond"));
		// The reward lands about two seconds after the share: there is still 1 diamond at 1.5 s
		// and 2 at 2.5 s, and the item is then hidden.
		Play("call rootTopDiamond.luckyShare Line", "wait 1.5");
		Assert.Equal(1, _Global.Instance.GET_NORMAL_DIAMOND());
		Play("wait 1");
		Assert.Equal(2, _Global.Instance.GET_NORMAL_DIAMOND());
		Assert.Equal(1, _Global.Instance._luckyCount);
		Assert.Null(GameObject.Find("LuckyDiamondItem"));

		SocialWorker.Answer = SocialWorkerResult.Error;
		Play("call rootTopDiamond.luckyShare Twitter", "wait 2.5");
		Assert.Equal(2, _Global.Instance.GET_NORMAL_DIAMOND());
		Assert.Equal("Twitterでシェアできませんでした。", Text("PopupMessageText"));
	}

	[Fact]
	public void TheLuckyDiamondShowsOnceAfterCapterOne()
	{
		ToTop();
		_Global.Instance.SET_NORMAL_DIAMOND(4);
		_Global.Instance.SET_CLEAR1_LUCKY_STEP(string.Empty, 1);
		// A lucky step of 1 shows the item even with 4 diamonds. The step then reads -1, so the
		// item is shown once.
		Play("wait 0.034");
		Assert.NotNull(GameObject.Find("LuckyDiamondItem"));
		Assert.Equal(-1, _Global.Instance.GET_CLEAR1_LUCKY_STEP(string.Empty));
	}

	[Fact]
	public void InterstitialFallsBackFromAdmobToFiveToAppLovin()
	{
		ToTop();
		MobileAds.NoFill = true;
		_AdSelectManager.Instance.openInterstitial(null);
		Play("wait 0.3");
		Assert.Contains("[Java] five.FiveAdBridge.addInFeed", Log);
		Assert.DoesNotContain("HIDDENINTER", Log);
		Assert.False(_AdSelectManager.Instance.isPlay());
		Play("wait 1");
		Assert.DoesNotContain("five.FiveAdBridge.dispose", Log);
		FiveAdBase.NoFill = true;
		_AdSelectManager.Instance.openInterstitial(null);
		// The next request disposes the previous Five ad at once, before any frame runs. With Five
		// now empty, the chain reaches AppLovin.
		Assert.Contains("five.FiveAdBridge.dispose", Log);
		Play("wait 0.3");
		Assert.Contains("[AppLovin] HIDDENINTER", Log);
		Assert.False(_AdSelectManager.Instance.isPlay());
	}

	[Fact]
	public void TheEndPopupBannerIsANativeImageThenAVideoFromTheServer()
	{
		ToTop();
		Play("key Escape", "wait 0.3");
		Assert.Contains("server: GET /track/impression", Log);
		RectTransform image = GameObject.Find("_AppLovinNativeGameObject").GetComponent<RectTransform>();
		Assert.Equal("image.png", image.GetComponent<Image>().sprite.name);
		// The 1200×628 image is scaled to 667 wide, so its height is 628 × 667 / 1200 ≈ 349.06.
		Assert.Equal(667f, image.sizeDelta.x, 0.01f);
		Assert.Equal(628f * 667f / 1200f, image.sizeDelta.y, 0.01f);
		Play("click No");
		Assert.Null(GameObject.Find("_AppLovinNativeGameObject"));
		Play("key Escape", "wait 0.3");
		GameObject video = GameObject.Find("_AppLovinNativeGameObject");
		Assert.Equal(1280, video.GetComponent<RawImage>().texture.width);
		// The 1280×720 video is fitted to 375 high instead, so its width is 1280 × 375 / 720 ≈
		// 666.67.
		Assert.Equal(666.67f, video.GetComponent<RectTransform>().sizeDelta.x, 0.01f);
		Assert.Equal(375f, video.GetComponent<RectTransform>().sizeDelta.y, 0.01f);
		Assert.Contains("[Video] play " + _url + "/video.mp4 loop into 1280x720", Log);
		Play("click No", "key Escape", "wait 0.3");
		// Loading the image from port 9 fails, and the banner falls back to AdMob.
		Get<AppLovinNative.AppLovinNativeAsync>("_ApplovinNative").getImageFromURL(GameObject.Find("_AppLovinNativeGameObject"), "http://127.0.0.1:9/image.png", _url + "/click");
		Play("wait 0.3");
		Assert.Contains("banner:AdBannerADMOB", Log);
	}

	[Fact]
	public void ABadAdDescriptionFallsBackToTheAdmobBannerThenFive()
	{
		// This is set before booting. The path /other/ad gets the server's plain "OK", which is no
		// ad description, so the native ad falls back to the AdMob banner.
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "https://a.applovin.com=" + _url + "/other");
		ToTop();
		Play("key Escape", "wait 0.3");
		Assert.Contains("banner:AdBannerADMOB", Log);
		MobileAds.NoFill = true;
		Play("click No", "key Escape", "wait 0.3");
		Assert.Contains("banner:AdBannerFIVE", Log);
		Play("click No");
		Assert.Contains("five.FiveAdBridge.removeW320H180", Log);
		Assert.Throws<Exception>(() => new AppLovinNative(null, null, null, 0).xmlParse("<Response><Ad/></Response>"));
	}
}
