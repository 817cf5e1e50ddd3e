/*
 * Plays the start screens through script commands and checks scene objects, save values and log
 * lines. Covered are the boot fade, title to name input or top, the names, the top guide line and
 * popups, the ad and diamond rules, settings, the back key, pause and resume, the tap effect, the
 * game list and the test scene. Most tests begin with ToTop, and _AdCount decides whether a top
 * visit shows an interstitial.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs of the start, title, name, top, settings and system screens, played through the example.</summary>
public class StartJobTests : GameTest
{
	[Fact]
	public void BootFadesIntoTitleAfterTwoSeconds()
	{
		// Title loads between 1.5 and 3 seconds. A black fade back to start then unloads title and
		// removes FadePanel within 2 seconds.
		Play("wait 1.5");
		Assert.False(Loaded("title"));
		Play("wait 1.5");
		Assert.True(Loaded("title"));
		Assert.True(Loaded("start"));
		Assert.Contains("[Adjust] start", Log);
		Assert.Contains("[Facebook] ActivateApp", Log);

		PotalScript.Instance.changeScene("start", Color.black, string.Empty, true);
		Play("wait 2");
		Assert.False(Loaded("title"));
		Assert.Null(GameObject.Find("FadePanel"));
	}

	[Fact]
	public void TitleStartGoesToNameInputFirstThenToTopWithoutAd()
	{
		// A first play goes to nameInput. Once a save with _firstPlay false exists and _AdCount is
		// 1, top loads with the NO_AD param and no interstitial.
		Play("wait 3", "call rootTitleScript.normalStart", "wait 2");
		Assert.True(Loaded("nameInput"));

		EngineHost.Reset(Save);
		_Global.Instance._firstPlay = false;
		_Global.Instance.SAVE(true);
		rootTop._AdCount = 1;
		Play("wait 3", "call rootTitleScript.normalStart", "wait 3");
		Assert.True(Loaded("top"));
		Assert.Equal("NO_AD", PotalScript.Instance.getParam());
		Assert.DoesNotContain("interstitial", Log);
	}

	[Fact]
	public void NamesAreStoredSavedAndChangedInSettings()
	{
		Play("wait 3", "call rootTitleScript.normalStart", "wait 2",
			"call NameInputCore.inputFamilyName 山田", "call NameInputCore.inputName 花子", "call NameInputCore.decideName", "wait 3");
		Assert.True(Loaded("top"));
		// Settings page 1 shows the saved given name. nameDecide stores a new one while staying in
		// the setting scene, and both names survive a reset.
		Play("call CommonMenuScript.gotoSetting", "wait 3", "call rootSetting.openPage 1");
		Assert.Equal("花子", Get<InputField>("NameField").text);
		Play("call NameInputCore.inputName 愛", "call rootSetting.nameDecide");
		Assert.True(Loaded("setting"));
		EngineHost.Reset(Save);
		_Global.Instance.LOAD();
		Assert.Equal("山田", _Global.Instance._heroineFamilyName);
		Assert.Equal("愛", _Global.Instance._heroineName);
	}

	[Fact]
	public void TopShowsKotonesGuideLineAndPrologueButton()
	{
		ToTop();
		// The guide line comes from the top file with breaks added, each line at most 21
		// characters. A new save shows the prologue button and no how-to popup.
		string line = Text("MesBoxText");
		Assert.Equal("kotone_body_01.png", Get<Image>("ActorBody").sprite.name);
		Assert.Contains(line.Replace("\n", ""), Utility.LOAD(localizeText.FILENAME_xlsx_top));
		Assert.Contains("\n", line);
		foreach (string l in line.Split('\n')) Assert.True(l.Length <= 20 + 1, l);
		Assert.Equal("btn_prologue", Get<Image>("Button2").sprite.name);
		Assert.Equal("face_kotone.png", Get<Image>("FacePanel1").sprite.name);
		Assert.False(Open("PopupHowToPlay"));
	}

	[Fact]
	public void TopOpensTheReviewOrHowToPopupOfItsFlagAndSkipsTheAd()
	{
		_Global.Instance.LOAD();
		_Global.Instance._firstPlay = false;
		// A review flag of 1 opens PopupReviewOne instead of the how-to popup and sets the flag to
		// -1, so the next top visit shows how-to. Neither visit logs an interstitial.
		_Global.Instance._clearFirst = 1;
		_Global.Instance._clear1ReviewStep = 1;
		_Global.Instance.SAVE(true);
		rootTop._AdCount = 1;
		Play("wait 3", "call rootTitleScript.normalStart", "wait 3");
		Assert.True(Open("PopupReviewOne"));
		Assert.False(Open("PopupHowToPlay"));
		Assert.Equal(-1, _Global.Instance._clear1ReviewStep);
		Assert.Equal(1, _Global.Instance._clearFirst);
		Play("call CommonMenuScript.gotoSetting", "wait 2", "call CommonMenuScript.gotoTop", "wait 3");
		Assert.True(Open("PopupHowToPlay"));
		Assert.DoesNotContain("interstitial", Log);
	}

	[Fact]
	public void InterstitialOnEverySecondVisitOfTop()
	{
		// Starting from _AdCount 0, the second top visit logs an interstitial, and afterwards no
		// ad reports as playing.
		rootTop._AdCount = 0;
		ToTop();
		Play("call CommonMenuScript.gotoSetting", "wait 2", "call CommonMenuScript.gotoTop", "wait 3");
		Assert.Contains("[AdMob] interstitial", Log);
		Assert.False(_AdSelectManager.Instance.isPlay());
	}

	[Fact]
	public void DiamondsRefillOnANewDayAndTheButtonFollowsCountVideosAndCooldown()
	{
		ToTop();
		// A new save starts full at 5, which grays the recover button, with three videos left.
		Assert.Equal(5, _Global.Instance.GET_NORMAL_DIAMOND());
		Assert.Equal("diamond_on", Get<Image>("frame1Icon5").sprite.name);
		Assert.Equal("btn_recover_gray", Get<Image>("frame1Button").sprite.name);
		Assert.Equal("movie_count_3", Get<Image>("MovieCount").sprite.name);

		_Global.Instance.SET_NORMAL_DIAMOND(2);
		_Global.Instance.SET_PURCHASE_DIAMOND(7);
		Play("wait 0.1");
		Assert.Equal("diamond_off", Get<Image>("frame1Icon3").sprite.name);
		Assert.Equal("7", Text("frame2Text"));
		Assert.Equal("btn_recover_video", Get<Image>("frame1Button").sprite.name);
		Assert.True(Get<Button>("PopupUIType3VideoButton").interactable);

		// A video watched 60 seconds ago replaces the button with a countdown of 28 or 29 minutes,
		// pointing to a 30-minute wait, and leaves one video fewer.
		_Global.Instance._lastMovieTimer = Utility.currentTimeSeconds() - 60;
		_Global.Instance._moviePlayCountInDay = 1;
		Play("wait 0.1");
		Assert.Null(GameObject.Find("frame1Button"));
		Assert.Matches("^00:(28|29):..$", Text("frame1Text"));
		Assert.Equal("movie_count_2", Get<Image>("MovieCount").sprite.name);

		// Three plays in a day use up the videos: the button turns gray and the count disappears.
		_Global.Instance._moviePlayCountInDay = 3;
		Play("wait 0.1");
		Assert.Equal("btn_recover_gray", Get<Image>("frame1Button").sprite.name);
		Assert.Null(GameObject.Find("MovieCount"));

		// Moving the timer back one day refills normal diamonds to 5 and clears the day's video
		// count.
		_Global.Instance._normalDiamondTimer -= Utility.DAYSEC;
		Play("wait 0.1");
		Assert.Equal(5, _Global.Instance.GET_NORMAL_DIAMOND());
		Assert.Equal(0, _Global.Instance._moviePlayCountInDay);
	}

	[Fact]
	public void SettingsShowPagesSwitchSoundAndReportMail()
	{
		ToTop();
		Play("call CommonMenuScript.gotoSetting", "wait 2");
		Assert.Contains("1個回復します,1日3回", Text("TextFAQ"));
		Play("call rootSetting.openPage 4");
		Assert.StartsWith("遊び方", Text("TextASOBIKATA"));
		Play("call rootSetting.openPage 0", "call rootSetting.bgmOff");
		// bgmOff also sets the SE volume to 0, while bgmOn sets the BGM volume to 100.
		Assert.Equal(0f, _Global.Instance.getSeVolume());
		Assert.Equal("bgm_on_no", Get<Image>("BgmOnButton").sprite.name);
		Assert.Equal("bgm_off_yes", Get<Image>("BgmOffButton").sprite.name);
		Play("call rootSetting.bgmOn");
		Assert.Equal(100f, _Global.Instance.getBgmVolume());
		Assert.Equal("bgm_on_yes", Get<Image>("BgmOnButton").sprite.name);

		// The mail popup appears later than 1.5 seconds and no later than 2.5.
		Play("call rootSetting.mailSend", "wait 1.5");
		Assert.False(Open("MailPopup"));
		Play("wait 1");
		Assert.True(Open("MailPopup"));
		Assert.StartsWith("メールを送信しました。\n", Text("MailPopupText"));
		// Answer is static, so finally sets it back to Success to keep later tests from seeing
		// failed mail.
		SWorker.SocialWorker.Answer = SWorker.SocialWorkerResult.Error;
		try { Play("call rootSetting.mailSend", "wait 2.5"); }
		finally { SWorker.SocialWorker.Answer = SWorker.SocialWorkerResult.Success; }
		Assert.Equal(localizeText.MAIL_SEND_FAILED, Text("MailPopupText"));
	}

	[Fact]
	public void BackKeyOpensTheEndPopupWithABannerAndYesQuits()
	{
		ToTop();
		// After 0.5 seconds the back key opens the end popup with a banner. No closes the popup
		// and hides the banner, while Yes quits, writes playerprefs.json and logs
		// sendNotification.
		Play("key Escape", "wait 0.5");
		Assert.NotNull(GameObject.Find("AppEndPopup"));
		Assert.Contains("banner:AdBannerADMOB", Log);
		Play("click No");
		Assert.Null(GameObject.Find("AppEndPopup"));
		Assert.Contains("[AdMob] banner ca-app-pub-0000000000000000/2222222222 hide", Log);
		Play("key Escape", "wait 0.5", "click Yes");
		Assert.True(EngineHost.HasQuit);
		Assert.True(File.Exists(Path.Combine(Save, "playerprefs.json")));
		Assert.Contains("sendNotification", Log);
	}

	[Fact]
	public void BackKeyIsIgnoredWhileAnAdPlays()
	{
		ToTop();
		// While an interstitial is open, the back key opens no end popup.
		_AdSelectManager.Instance.openInterstitial(null);
		Play("key Escape");
		Assert.Null(GameObject.Find("AppEndPopup"));
	}

	[Fact]
	public void PauseSchedulesFiveNoticesAndResumeReloadsTheSave()
	{
		ToTop();
		_Global.Instance._lastMovieTimer = Utility.currentTimeSeconds();
		// The log is cleared so only the pause's Java lines count: one clears notice 0, then five
		// notices follow, the first two for diamond and video recovery.
		ClearLog();
		Play("pause");
		string[] lines = Array.FindAll(Log.Split('\n'), l => l.StartsWith("[Java]"));
		Assert.Contains("clearNotification(0)", lines[0]);
		Assert.Equal(6, lines.Length);
		Assert.Contains("ダイヤが回復しました", lines[1]);
		Assert.Contains("動画でダイヤを回復できる", lines[2]);
		// Resume reloads the save, so the 0 set after the pause reads back as 5.
		_Global.Instance.SET_NORMAL_DIAMOND(0);
		Play("resume");
		Assert.Equal(5, _Global.Instance.GET_NORMAL_DIAMOND());
	}

	[Fact]
	public void TapMovesTheTouchEffectAndPlaysATapAnimation()
	{
		// A tap at 767,475 moves TouchEffect to world position 100,100 and starts one of three tap
		// animations on track 0.
		Play("wait 0.2", "tap 767 475");
		Assert.Equal(new Vector3(100f, 100f, 0f).ToString(), GameObject.Find("TouchEffect").transform.position.ToString());
		Assert.Matches("\\[Spine\\] track 0 tap_animation_[123]\n", Log);
	}

	[Fact]
	public void MoreGamesOpensTheGameList()
	{
		ToTop();
		// The game list link goes to OpenURL with the localized URL.
		Play("call AppButton.openSeldeliaGamelistUrl");
		Assert.Contains("[OpenURL] " + localizeText.QUALEREX_GAMELIST_URL, Log);
	}

	[Fact]
	public void TestSceneTurnsTheActorAndItsButtonAsksForTest()
	{
		// Booting with Test loads the test scene. Within 0.5 seconds the actor has turned past 10
		// degrees, and its button logs its message.
		Program.Boot(new[] { "Test" });
		Play("wait 0.5");
		Assert.Equal("test", Get<Image>("Actor").sprite.name);
		Assert.True(GameObject.Find("Actor").transform.localRotation.eulerAngles.z > 10f);
		Play("click Button");
		Assert.Contains("ボタン押した", Log);
	}
}
