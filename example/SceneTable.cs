// The scene table: for each scene, its scripts and the objects they use, with blank placeholder sprites.
using Spine.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Maps each scene name to a builder delegate handed to EngineHost, and the builders below create
/// the scene's objects, attach its scripts and assign their fields. Several builders point fields
/// of one script at another object they just created, and some objects get names that other code
/// looks up at run time.
/// </summary>
public static class SceneTable
{
	public static void Register()
	{
		EngineHost.RegisterScene("start", Start);
		EngineHost.RegisterScene("title", () => C<rootTitleScript>(O("rootTitle")));
		EngineHost.RegisterScene("nameInput", NameInput);
		EngineHost.RegisterScene("top", Top);
		EngineHost.RegisterScene("shop", Shop);
		EngineHost.RegisterScene("setting", Setting);
		// The scene registered as "MainGameStep1" builds an object and a component both named
		// rootMainGameStep2, so the scene name and the object name differ.
		EngineHost.RegisterScene("MainGameStep1", () => C<rootMainGameStep2>(O("rootMainGameStep2")));
		EngineHost.RegisterScene("story", Story);
		EngineHost.RegisterScene("MainGame", MainGame);
		// The assignment's value is discarded; the lambda only exists to create the root and give
		// it a Background image object with no parent.
		EngineHost.RegisterScene("toBeContinued", () => C<rootToBeContinued>(O("rootToBeContinued"))._background = Img("Background", null));
		EngineHost.RegisterScene("loading", () => C<rootLoading>(O("rootLoading")));
		EngineHost.RegisterScene("Test", Test);
	}

	/// <summary>
	/// Creates a named object, parents it when a parent is given, and sets its active flag; any
	/// children later made under an inactive object are inactive in the hierarchy too.
	/// </summary>
	static GameObject O(string name, GameObject parent = null, bool active = true)
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent.transform);
		g.SetActive(active);
		return g;
	}
	/// <summary>
	/// Returns the added component so a builder can assign its fields in the same expression.
	/// </summary>
	static T C<T>(GameObject g) where T : Component { return g.AddComponent<T>(); }
	static Sprite Sp(string name)
	{
		// Each sprite wraps its own 8x8 texture with a centre pivot, and the texture carries the
		// requested name.
		Texture2D t = new Texture2D(8, 8) { name = name };
		return Sprite.Create(t, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
	}
	/// <summary>
	/// Names run from prefix0 to prefix(n-1); for example Sps("capter_", 11) yields capter_0
	/// through capter_10.
	/// </summary>
	static Sprite[] Sps(string prefix, int n)
	{
		Sprite[] s = new Sprite[n];
		for (int i = 0; i < n; i++) s[i] = Sp(prefix + i);
		return s;
	}
	static GameObject Img(string name, GameObject parent, bool active = true) { GameObject g = O(name, parent, active); C<Image>(g); return g; }
	/// <summary>
	/// Builds on Img, so every button object also carries an Image.
	/// </summary>
	static GameObject Btn(string name, GameObject parent) { GameObject g = Img(name, parent); C<Button>(g); return g; }
	/// <summary>
	/// The width set here is the one KINSOKU.chk reads to decide where to wrap, so 560 and 1000
	/// wrap at different points than the default 600; the height is always 200.
	/// </summary>
	static GameObject Txt(string name, GameObject parent, float width = 600f)
	{
		GameObject g = O(name, parent);
		C<Text>(g);
		g.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 200f);
		return g;
	}
	/// <summary>
	/// Every popup gets an Animator, which NameInputCore drives through its "open" bool; with
	/// window set, a UIroot/Window/Text1 chain is nested under it.
	/// </summary>
	static GameObject Popup(string name, GameObject parent, bool window = false, bool active = true)
	{
		GameObject g = O(name, parent, active);
		C<Animator>(g);
		if (window) Txt("Text1", O("Window", O("UIroot", g)));
		return g;
	}
	/// <summary>
	/// Builds ScrollView&lt;name&gt; holding Grid&lt;name&gt;, which holds a 1000-wide
	/// Text&lt;name&gt;; the text object is returned and the scroll view comes back through the out
	/// parameter.
	/// </summary>
	static GameObject Scroll(string name, GameObject parent, out GameObject scroll)
	{
		scroll = O("ScrollView" + name, parent);
		C<ScrollRect>(scroll);
		GameObject grid = O("Grid" + name, scroll);
		C<GridLayoutGroup>(grid);
		return Txt("Text" + name, grid, 1000f);
	}
	static void Menu(GameObject root)
	{
		GameObject m = O("CommonMenu", root);
		C<CommonMenuScript>(m);
		C<AppButton>(m);
	}

	/// <summary>
	/// FadePanel and AppEndPopup both start inactive; AppEndPopup's Yes, No and panel children
	/// carry the names that CommonMenuScript.openAppEndPopup finds through Utility.findChild.
	/// </summary>
	static void Start()
	{
		C<rootStart>(O("rootStart"));
		C<Camera>(O("PotalCamera"));
		GameObject fade = Img("FadePanel", null, false);
		fade.GetComponent<Image>().color = Color.black;
		GameObject popup = O("AppEndPopup", null, false);
		Btn("Yes", popup);
		Btn("No", popup);
		O("panel", popup);
		POTAL_MARK_SCRIPT mark = C<POTAL_MARK_SCRIPT>(O("POTAL_MARK"));
		mark._fadePanel = fade;
		mark._AppEndPopup = popup;
		GameObject fx = O("TouchEffect");
		C<touchEffect>(fx);
		C<SkeletonAnimation>(fx);
	}

	static void NameInput()
	{
		NameInputCore n = C<NameInputCore>(O("rootNameInput"));
		// With nextScene set, decideName moves on to "top" after saving.
		n.nextScene = "top";
		n._familyNameField = C<InputField>(O("FamilyNameField"));
		n._nameField = C<InputField>(O("NameField"));
		n._successPopup = Popup("SuccessPopup", null);
	}

	static void Top()
	{
		GameObject r = O("rootTop");
		// rootTop and rootTopDiamond sit on the same object and are given references to each
		// other.
		rootTop top = C<rootTop>(r);
		rootTopDiamond dia = C<rootTopDiamond>(r);
		top._rootTopDiamond = dia;
		dia._rootTop = top;
		top._button2 = Btn("Button2", r);
		top._prologue = Sp("btn_prologue");
		top._continue = Sp("btn_continue");
		top._actorBody = Img("ActorBody", r);
		top._actorFace = Img("ActorFace", r);
		top._mesBox = Img("MesBox", r);
		top._mesBoxText = Txt("MesBoxText", top._mesBox, 560f);
		top._facePanel = new[] { Img("FacePanel1", r), Img("FacePanel2", r) };
		top._PopupReviewOne = Popup("PopupReviewOne", r);
		// This is the only popup in this scene built inactive.
		top._PopupReviewAll = Popup("PopupReviewAll", r, false, false);
		top._PopupHowToPlay = Popup("PopupHowToPlay", r);
		top._blackPanel = Img("BlackPanel", r, false);
		top._popupMessage = Popup("PopupMessage", r);
		top._popupMessageText = Txt("PopupMessageText", top._popupMessage).GetComponent<Text>();

		dia._frame1 = O("frame1", r);
		// Five icons, frame1Icon1 to frame1Icon5, are nested under frame1.
		for (int i = 1; i <= 5; i++) Img("frame1Icon" + i, dia._frame1);
		dia._frame2 = O("frame2", r);
		Txt("frame2Text", dia._frame2);
		dia._frame1Button = Btn("frame1Button", r);
		dia._frame1Text = Txt("frame1Text", r);
		dia._onDiamond = Sp("diamond_on");
		dia._offDiamond = Sp("diamond_off");
		dia._normalDiamondButton = Sp("btn_recover_video");
		dia._grayDiamondButton = Sp("btn_recover_gray");
		dia._PopupUIType1 = Popup("PopupUIType1", r, true);
		dia._PopupUIType2 = Popup("PopupUIType2", r, true);
		dia._PopupUIType3 = Popup("PopupUIType3", r);
		dia._PopupUIType4 = Popup("PopupUIType4", r, true);
		dia._PopupUIType3VideoButton = Btn("PopupUIType3VideoButton", dia._PopupUIType3);
		Img("CureText1", dia._PopupUIType3VideoButton);
		Img("CureText2", dia._PopupUIType3VideoButton);
		dia._MovieCountUI = Img("MovieCount", r);
		// Four sprites, movie_count_0 to movie_count_3.
		dia._movieCount = Sps("movie_count_", 4);
		dia._PopupDiamondRecover = Popup("PopupDiamondRecover", r);
		dia._PopupDiamondRecoverSuccess = Popup("PopupDiamondRecoverSuccess", r);
		dia._PopupLuckyDiamond = Popup("PopupLuckyDiamond", r);
		dia._luckyDiamondActorBody = Img("LuckyActorBody", dia._PopupLuckyDiamond);
		dia._luckyDiamondActorFace = Img("LuckyActorFace", dia._PopupLuckyDiamond);
		dia._luckyDiamondMesBox = Img("LuckyMesBox", dia._PopupLuckyDiamond);
		dia._luckyDiamondMesBoxText = Txt("LuckyMesBoxText", dia._luckyDiamondMesBox, 560f);
		dia._luckyDiamondItem = Btn("LuckyDiamondItem", r);
		dia._videoButton = Btn("VideoButton", r);
		Menu(r);
	}

	static void Shop()
	{
		GameObject r = O("rootShop");
		rootShop s = C<rootShop>(r);
		s._content = O("Content", r);
		GameObject unit = O("ShopUnit", O("Prefabs", r, false));
		C<IAPButton>(Btn("Button", unit));
		Txt("title", unit);
		Txt("price", unit);
		Txt("desc", O("otoku", unit));
		s._shopUnit = unit;
		s._popupTOKUSYO = Popup("PopupTOKUSYO", r);
		s._textTOKUSYO = Scroll("TOKUSYO", s._popupTOKUSYO, out s._scrollviewTOKUSYO);
		s._diamond = Txt("Diamond", r);
		s._tokusyoButton = Btn("TokusyoButton", r);
		s._popup = Popup("Popup", r);
		s._popupText = Txt("PopupText", s._popup).GetComponent<Text>();
		s._blackPanel = Img("BlackPanel", r, false);
	}

	static void Setting()
	{
		GameObject r = O("rootSetting");
		rootSetting s = C<rootSetting>(r);
		// This NameInputCore leaves nextScene empty, so deciding a name in the settings saves it
		// without changing scene.
		NameInputCore n = C<NameInputCore>(r);
		GameObject sound = O("PageSound", r), name = O("PageName", r), faq = O("PageFAQ", r), kiyaku = O("PageKIYAKU", r), howto = O("PageASOBIKATA", r);
		s._page = new[] { sound, name, faq, kiyaku, howto };
		s._textFAQ = Scroll("FAQ", faq, out s._scrollViewFAQ);
		s._textKIYAKU = Scroll("KIYAKU", kiyaku, out s._scrollViewKIYAKU);
		s._textASOBIKATA = Scroll("ASOBIKATA", howto, out s._scrollViewASOBIKATA);
		s._bgmOnButton = Btn("BgmOnButton", sound);
		s._bgmOffButton = Btn("BgmOffButton", sound);
		s._bgmON_yes = Sp("bgm_on_yes");
		s._bgmON_no = Sp("bgm_on_no");
		s._bgmOFF_yes = Sp("bgm_off_yes");
		s._bgmOFF_no = Sp("bgm_off_no");
		s._blackPanel = Img("BlackPanel", r, false);
		s._mailPopup = Popup("MailPopup", r);
		s._mailPopupText = Txt("MailPopupText", s._mailPopup).GetComponent<Text>();
		n._familyNameField = C<InputField>(O("FamilyNameField", name));
		n._nameField = C<InputField>(O("NameField", name));
		n._successPopup = Popup("NamePopup", name);
		Menu(r);
	}

	static void Story()
	{
		GameObject r = O("rootStory");
		rootStory s = C<rootStory>(r);
		GameObject canvas = O("CoreCanvas", r);
		C<Animator>(canvas).AddEvent("Start", 3f, "finishAnim");
		s._coreCanvas = canvas;
		s._coreCanvasScript = C<storyCanvasScript>(canvas);
		s._capterList = Sps("capter_", 11);
		s._background = Img("Background", canvas);
		s._title = Img("Title", canvas);
		s._subTitleText = Txt("SubTitle", canvas);
	}

	static void MainGame()
	{
		rootMainGame m = C<rootMainGame>(O("rootMainGame"));
		Img("Background", null);
		GameObject back = O("CanvasSortBack"), front = O("CanvasSortFront");
		// i = 1 puts Actor1's RawImage under CanvasSortBack and i = 2 puts Actor2's under
		// CanvasSortFront; each actor also gets its own stage with body, face and a camera
		// carrying chkOnPostRender.
		for (int i = 1; i <= 2; i++)
		{
			C<RawImage>(O("Actor" + i, i == 1 ? back : front));
			GameObject stage = O("ActorStage" + i);
			Img("Actor" + i + "Body", stage);
			Img("Actor" + i + "Face", stage);
			GameObject cam = O("ActorCamera" + i, stage);
			C<Camera>(cam);
			C<chkOnPostRender>(cam);
		}
		GameObject window = Img("MessageWindow", null);
		Img("FacePlate", window);
		Txt("Name", Img("NamePlate", window));
		m._messageText = Txt("MessageText", window, 1000f);
		// SelectCanvas starts inactive, and it holds three panels, each with its own text and
		// button.
		m._selectCanvas = O("SelectCanvas", null, false);
		for (int i = 1; i <= 3; i++)
		{
			GameObject panel = Img("selectPanel" + i, m._selectCanvas);
			Txt("selectText" + i, panel);
			Btn("selectButton" + i, panel);
		}
	}

	static void Test()
	{
		C<TestRootGame>(O("rootTest"));
		Btn("Button", null);
		Img("Actor", null);
	}
}
