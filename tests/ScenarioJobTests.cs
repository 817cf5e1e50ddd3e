/*
 * Drives a step start from the top screen for 結衣 and checks what follows: the popup type picked
 * from the diamonds and the reached step, the diamond spent, the story title scene, message and
 * choice play, and the return through toBeContinued and loading to top. AtStep writes a save and
 * boots to top, and PlayStep taps a step to its end. Popup type 1 spends a normal diamond, 2 a
 * premium one when no normal one is left, 3 has nothing to spend, and 4 is free.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Starting a step, the story title, scenario play and the way back to top.</summary>
public class ScenarioJobTests : GameTest
{
	/// <summary>A save at the given step of 結衣, with the given diamonds; the top screen open.</summary>
	void AtStep(int capter, int step, int normal, int premium, int reachCapter = 0, int reachStep = 0)
	{
		_Global g = _Global.Instance;
		g.LOAD();
		g._firstPlay = false;
		g.CURRENT_ACTOR_NAME = "結衣";
		g.SET_CAPTER("結衣", capter);
		g.SET_SCRIPT_NUMBER("結衣", step);
		g.SET_REACH_CAPTER("結衣", reachCapter);
		g.SET_REACH_SCRIPT_NUMBER("結衣", reachStep);
		// The timer is set to now so the daily refill, which brings normal diamonds back to 5 once
		// a day has passed, does not overwrite the count set next.
		g._normalDiamondTimer = Utility.currentTimeSeconds();
		g.SET_NORMAL_DIAMOND(normal);
		g.SET_PURCHASE_DIAMOND(premium);
		g.SAVE(true);
		// With _AdCount at 1 this top visit skips the interstitial, as the title test asserts.
		rootTop._AdCount = 1;
		Play("wait 3", "call rootTitleScript.normalStart", "wait 3");
	}

	/// <summary>Taps through the step, taking choice <paramref name="choice"/>, until toBeContinued.</summary>
	void PlayStep(int choice)
	{
		// At most forty taps are made, so a step that never ends fails the assert instead of
		// looping. A shown SelectCanvas is answered with the given choice button.
		for (int i = 0; i < 40 && !Loaded("toBeContinued"); i++)
		{
			if (GameObject.Find("SelectCanvas") != null) Play("click selectButton" + choice, "wait 0.1");
			else Play("tap 600 300", "wait 0.1");
		}
		Assert.True(Loaded("toBeContinued"));
	}

	[Fact]
	public void NewSaveStartsThePrologueFreeAndPlaysItBackToTop()
	{
		ToTop();
		_Global.Instance._heroineFamilyName = "山田";
		_Global.Instance._heroineName = "花子";
		Play("call rootTopDiamond.openPopupUI");
		Assert.True(Open("PopupUIType4"));
		// The prologue is free on a new save. The story scene with the capter_0 title is still up
		// at 1.5 seconds and gives way to MainGame by 4, leaving normal diamonds at 5.
		Play("call rootTop.gotoGame", "wait 3");
		Assert.True(Loaded("story"));
		Assert.Equal("bg_prologue.png", Get<Image>("Background").sprite.name);
		Assert.Equal("capter_0", Get<Image>("Title").sprite.name);
		Assert.Equal("「出会い」", Text("SubTitle"));
		Play("wait 1.5");
		Assert.True(Loaded("story"));
		Play("wait 2.5");
		Assert.True(Loaded("MainGame"));
		Assert.Equal(5, _Global.Instance.GET_NORMAL_DIAMOND());
		Assert.Contains("[Audio] BGM play bgm_school", Log);
		Assert.Equal("春、桜の舞う校門の前。", Text("MessageText"));
		// The opening narration has no name plate. The heroine names set above show up inside
		// later lines.
		Assert.False(Get<Image>("NamePlate").enabled);

		Play("tap 600 300", "wait 0.5");
		Assert.Equal("結衣", Text("Name"));
		Assert.StartsWith("花子、", Text("MessageText"));
		Assert.Equal("face_yui.png", Get<Image>("FacePlate").sprite.name);
		Assert.Equal("yui_body_01.png", Get<Image>("Actor1Body").sprite.name);
		Assert.True(Get<RawImage>("Actor1").color.a > 0.5f);

		Play("tap 600 300", "wait 0.5");
		Assert.StartsWith("山田さん、", Text("MessageText"));
		Assert.Equal("kotone_body_01.png", Get<Image>("Actor2Body").sprite.name);
		Assert.Equal(new Vector3(300f, 0f, 0f).ToString(), GameObject.Find("Actor2").transform.localPosition.ToString());
		Assert.Contains("play se_chime", Log);

		// The choice texts are filled one tap before SelectCanvas appears.
		Play("tap 600 300", "wait 0.1");
		Assert.Equal("一緒に行く", Text("selectText1"));
		Play("tap 600 300", "wait 0.1");
		Assert.NotNull(GameObject.Find("SelectCanvas"));
		Assert.Equal("後で行く", Text("selectText3"));
		Play("click selectButton3", "wait 0.1");
		Assert.Equal("じゃあ、教室で待ってるね！", Text("MessageText"));
		// Choice 3 at item 4 is recorded, and choice 1 is not.
		Assert.True(_SenarioPlayer.Instance.isSelectedItem(4, 3));
		Assert.False(_SenarioPlayer.Instance.isSelectedItem(4, 1));

		Play("tap 600 300", "wait 0.1");
		Assert.Equal("still_yui_01.png", Get<Image>("Background").sprite.name);
		Play("tap 600 300", "wait 0.5");
		Assert.True(Loaded("toBeContinued"));
		Assert.Equal("bg_end.png", Get<Image>("Background").sprite.name);
		Assert.Equal("結衣", _Global.Instance.CURRENT_ACTOR_NAME);
		// The end of the prologue sets capter 1, the first-clear flag and the still list in
		// PlayerPrefs. Loading follows after 2.5 seconds and top after 5.
		Assert.Equal(1, _Global.Instance.GET_CAPTER("結衣"));
		Assert.Equal(1, _Global.Instance._clearFirst);
		Assert.Contains("still_yui_01.png", UnityEngine.PlayerPrefs.GetString("still"));

		Play("wait 2.5");
		Assert.True(Loaded("loading"));
		Play("wait 2.5");
		Assert.True(Loaded("top"));
		Assert.Equal("btn_continue", Get<Image>("Button2").sprite.name);
		Assert.True(Open("PopupHowToPlay"));
		Assert.StartsWith("yui_body", Get<Image>("ActorBody").sprite.name);
	}

	[Fact]
	public void ANormalDiamondStartsTheNextStepThroughStory()
	{
		AtStep(1, 1, 5, 0);
		Play("call rootTopDiamond.openPopupUI");
		Assert.True(Open("PopupUIType1"));
		Assert.Contains("放課後の約束", Text("Text1"));
		// Spending a normal diamond takes the count from 5 to 4 and moves the reached mark up to
		// this step, capter 1 step 1.
		Play("call rootTop.gotoGame", "wait 2");
		Assert.Equal(4, _Global.Instance.GET_NORMAL_DIAMOND());
		Assert.Equal(1, _Global.Instance.GET_REACH_CAPTER("結衣"));
		Assert.Equal(1, _Global.Instance.GET_REACH_SCRIPT_NUMBER("結衣"));
		Play("wait 1");
		Assert.True(Loaded("story"));
		Assert.Equal("capter_1", Get<Image>("Title").sprite.name);
		Assert.Equal("bg_school.png", Get<Image>("Background").sprite.name);
	}

	[Fact]
	public void APremiumDiamondIsUsedWhenNoNormalOneIsLeftAndAStepWithoutFirstSceneSkipsStory()
	{
		// Reached 1-1 lies before step 1-2, so the start costs a diamond. With no normal one left
		// a premium one is spent, 3 to 2, and a step without a first scene goes straight to
		// MainGame.
		AtStep(1, 2, 0, 3, 1, 1);
		Play("call rootTopDiamond.openPopupUI");
		Assert.True(Open("PopupUIType2"));
		Play("call rootTop.gotoGame", "wait 3");
		Assert.Equal(2, _Global.Instance.GET_PURCHASE_DIAMOND());
		Assert.True(Loaded("MainGame"));
		Assert.False(Loaded("story"));
	}

	[Fact]
	public void NoDiamondLeftShowsTypeThreeAndDoesNotStart()
	{
		// With no diamond of either kind, gotoGame leaves the top screen in place.
		AtStep(1, 2, 0, 0, 1, 1);
		Play("call rootTopDiamond.openPopupUI");
		Assert.True(Open("PopupUIType3"));
		Play("call rootTop.gotoGame", "wait 3");
		Assert.True(Loaded("top"));
	}

	[Fact]
	public void AReachedStepIsReplayedFree()
	{
		// Reached 1-2 lies beyond step 1-1, so the replay is free and the reached mark stays at 2.
		AtStep(1, 1, 0, 0, 1, 2);
		Play("call rootTopDiamond.openPopupUI");
		Assert.True(Open("PopupUIType4"));
		Play("call rootTop.gotoGame", "wait 3");
		Assert.True(Loaded("story"));
		Assert.Equal(2, _Global.Instance.GET_REACH_SCRIPT_NUMBER("結衣"));
	}

	[Fact]
	public void TheLastStepOfCapterOneSetsTheReviewAndLuckyFlags()
	{
		AtStep(1, 2, 5, 0, 1, 1);
		Play("call rootTopDiamond.openPopupUI", "call rootTop.gotoGame", "wait 3");
		// Finishing step 1-2 sets the capter-one review and lucky flags and moves the save to
		// capter 2 step 1. Five seconds later the top screen shows PopupReviewOne.
		PlayStep(1);
		Assert.Equal(1, _Global.Instance._clear1ReviewStep);
		Assert.Equal(1, _Global.Instance.GET_CLEAR1_LUCKY_STEP("結衣"));
		Assert.Equal(0, _Global.Instance._clearAllReviewStep);
		Assert.Equal(2, _Global.Instance.GET_CAPTER("結衣"));
		Assert.Equal(1, _Global.Instance.GET_SCRIPT_NUMBER("結衣"));
		Play("wait 5");
		Assert.True(Open("PopupReviewOne"));
	}

	[Fact]
	public void TheHappyEndSetsTheReviewAllFlagAndShowsTheLastScene()
	{
		AtStep(2, 2, 5, 0, 2, 1);
		Play("call rootTopDiamond.openPopupUI", "call rootTop.gotoGame", "wait 3");
		// The happy end opens on the last background and needs 3.5 seconds before taps register.
		// Its end sets the all-clear review flag rather than the capter-one flag and leaves step 2
		// in place.
		Assert.Equal("bg_last.png", Get<Image>("Background").sprite.name);
		Play("wait 3.5");
		PlayStep(1);
		Assert.Equal(1, _Global.Instance._clearAllReviewStep);
		Assert.Equal(0, _Global.Instance._clear1ReviewStep);
		Assert.Equal(2, _Global.Instance.GET_SCRIPT_NUMBER("結衣"));
		Play("wait 5");
		Assert.NotNull(GameObject.Find("PopupReviewAll"));
	}
}
