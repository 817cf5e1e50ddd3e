/*
 * Turns one comma-separated scenario line into dialogue, choice, sound and two-character display
 * fields, then drives the UI from them. setCurrentScene writes text, background, choices and sound
 * to the scene and sets _nowReset. update is then called repeatedly with a shared dictionary of
 * ActorData keyed by body image name: it registers this line's characters, binds at most two
 * entries to the fixed Actor1 and Actor2 slots, eases them toward their targets, and fades out and
 * drops the rest.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class ScriptUnit {
	public int    _lineNumber     = 0;
	public string _bg             = string.Empty;
	public string _effect         = string.Empty;
	public int    jumpTo          = 0;
	public string actorName       = string.Empty;
	public string facePlate       = string.Empty;
	public string bodyText        = string.Empty;
	public bool   _haveSelect     = false;
	public string selectText1     = string.Empty;
	public string selectText2     = string.Empty;
	public string selectText3     = string.Empty;
	public int    selectjumpTo1   = 0;
	public int    selectjumpTo2   = 0;
	public int    selectjumpTo3   = 0;
	public int    hyouka1         = 0;
	public int    hyouka2         = 0;
	public int    hyouka3         = 0;
	public string face1           = string.Empty;
	public string clothe1         = string.Empty;
	public Vector2 positionBody1  = new Vector2(0, 0);
	/// <summary>
	/// One parsed scale value is copied to x, y and z, so the constructor always produces a uniform
	/// scale.
	/// </summary>
	public Vector3 posScale1      = new Vector3(1f,1f,1f);
	public string  face2          = string.Empty;
	public string  clothe2        = string.Empty;
	public Vector2 positionBody2  = new Vector2(0, 0);
	public Vector3 posScale2      = new Vector3(1f,1f,1f);
	public bool   _isStill        = false;
	public string bgmSe           = string.Empty;
	public string bgmSeEffect     = string.Empty;
	public string _other          = string.Empty;

	//最終構成
	private GameObject Actor1         = null;
	private GameObject Actor2         = null;
	private GameObject Actor1Face     = null;
	private GameObject Actor2Face     = null;
	private GameObject Actor1Body     = null;
	private GameObject Actor2Body     = null;
	private GameObject ActorCamera1   = null;
	private GameObject ActorCamera2   = null;

	/// <summary>
	/// Easing factors per 60 fps frame: position and scale close transSpeed × scaleSpeed of the
	/// remaining gap, and alpha closes fadeSpeed of it.
	/// </summary>
	private float  scaleSpeed = 1.0f;
	private float  transSpeed = 0.1f;
	private float  fadeSpeed  = 0.1f;

	/// <summary>
	/// Set by setCurrentScene; the next update uses it to register this line's characters and then
	/// clears it.
	/// </summary>
	private bool _nowReset = true;

	/// <summary>
	/// Root objects drawn during the current update, used at the end to pick the front and back
	/// sort canvases.
	/// </summary>
	private	List<GameObject> chkActorList = new List<GameObject>();

	public ScriptUnit(string scriptLine)
	{
		// Commas inside a field are written as -*-COMMA-*- and restored after the split, and [R]
		// becomes a newline. The line needs at least 31 fields because index 30 is read; fewer
		// throws IndexOutOfRangeException.
		string[] scriptBuf = scriptLine.Split(',');
		for(int i=0;i<scriptBuf.Length;i++)
		{
			scriptBuf[i] = scriptBuf[i].Replace("[R]", "\n").Replace("-*-COMMA-*-", ",");
		}

		int resultInt = 0;
		// TryParse leaves 0 in resultInt on failure, so an empty or non-numeric field reads as 0,
		// here and in the later integer fields.
		int.TryParse(scriptBuf[0], out resultInt); 
		this._lineNumber = resultInt;

		this._effect   = scriptBuf[1];// エフェクト（任意）
		this._bg       = scriptBuf[2];// 背景
		int.TryParse (scriptBuf[3], out resultInt);
		this.jumpTo = resultInt;

		this.actorName   = scriptBuf[4];// キャラ名
		this.bodyText    = scriptBuf[5];// 本文
		this.selectText1 = scriptBuf[6];// 選択肢１名
		this.selectText2 = scriptBuf[7];// 選択肢２名
		this.selectText3 = scriptBuf[8];// 選択肢３名
		int.TryParse (scriptBuf[9] , out resultInt);
		this.selectjumpTo1 = resultInt;// 選択肢１ジャンプ
		int.TryParse (scriptBuf[10], out resultInt);
		this.selectjumpTo2 = resultInt;// 選択肢２ジャンプ
		int.TryParse (scriptBuf[11], out resultInt);
		this.selectjumpTo3 = resultInt;// 選択肢３ジャンプ
		int.TryParse (scriptBuf[12], out resultInt);
		this.hyouka1 = resultInt;
		int.TryParse (scriptBuf[13], out resultInt);
		this.hyouka2 = resultInt;
		int.TryParse (scriptBuf[14], out resultInt);
		this.hyouka3 = resultInt;

		// Any non-empty choice text turns choices on, even when only the third one is filled.
		this._haveSelect = 0 != this.selectText1.Length || 0 != this.selectText2.Length || 0 != this.selectText3.Length;

		// キャラ
		this.face1      = scriptBuf[15];
		this.clothe1    = scriptBuf[16];
		float resultX;
		float resultY;
		float resultZ;
		// Float fields also become 0 on failure, so an empty scale field gives a scale of (0,0,0).
		float.TryParse (scriptBuf[17], out resultX); // X座標
		float.TryParse (scriptBuf[18], out resultY); // Y座標
		float.TryParse (scriptBuf[19], out resultZ); // scale
		this.positionBody1.x = resultX;
		this.positionBody1.y = resultY;
		this.posScale1.x = resultZ;
		this.posScale1.y = resultZ;
		this.posScale1.z = resultZ;//scale;

		
		this.face2      = scriptBuf[20];
		this.clothe2    = scriptBuf[21];
		float.TryParse (scriptBuf[22], out resultX); // X座標
		float.TryParse (scriptBuf[23], out resultY); // Y座標
		float.TryParse (scriptBuf[24], out resultZ); // scale
		this.positionBody2.x = resultX;
		this.positionBody2.y = resultY;
		this.posScale2.x = resultZ;
		this.posScale2.y = resultZ;
		this.posScale2.z = resultZ;//scale;

		//BOOL
		this._isStill      = scriptBuf[26].Equals("True");

		//String
		this.bgmSe         = scriptBuf[27];
		this.bgmSeEffect   = scriptBuf[28];
		this._other        = scriptBuf[29];
		this.facePlate     = scriptBuf[30];
	}
	
	
	/// <summary>
	/// カメラ・画面へ反映
	/// </summary>
	public void setCurrentScene(GameObject selectCanvas, GameObject bodyTextGameObject, UnityAction<int, int> jumpCallback, ScriptUnit last)
	{
		// Must run before the next update, because it sets _nowReset. last is read only for the
		// ☆same effect and must be non-null then.
		_Global G = _Global.Instance;
		_MyCache C = _MyCache.Instance;
		_SenarioPlayer S = _SenarioPlayer.Instance;

		//エフェクト要素
		if(-1 != this._effect.IndexOf("☆same"))
		{
			// ☆same reuses the previous line's faces, clothes and positions but targets scale 1.2
			// and lowers scaleSpeed to 0.05, so each 60 fps frame closes 0.1 × 0.05 = 0.5% of the
			// gap, which gives a slow zoom.
			this.scaleSpeed = 0.05f;
			this.face1 = last.face1;
			this.face2 = last.face2;
			this.clothe1 = last.clothe1;
			this.clothe2 = last.clothe2;
			this.positionBody1.x = last.positionBody1.x;
			this.positionBody1.y = last.positionBody1.y;
			this.posScale1.x = 1.2f;
			this.posScale1.y = 1.2f;
			this.posScale1.z = 1.2f;
			this.positionBody2.x = last.positionBody2.x;
			this.positionBody2.y = last.positionBody2.y;
			this.posScale2.x = 1.2f;
			this.posScale2.y = 1.2f;
			this.posScale2.z = 1.2f;
		}

		C.setChildImageRange	(null, "Background", this._bg, true, 1334f, 750f);
		C.setChildImage	(null, "FacePlate", this.facePlate);

		//ボディーテキスト
		bodyText = bodyText.Replace ("\n", string.Empty);
		// Newlines, including those made from [R], are stripped before the name placeholders are
		// filled and KINSOKU.chk runs. bodyText is overwritten here, so a second call works on the
		// already substituted text.
		bodyText = bodyText.Replace ("<%=NAME=%>", G._heroineFamilyName);
		bodyText = bodyText.Replace ("<%=HERO=%>", G._heroineName);
		bodyText = KINSOKU.chk(bodyText, bodyTextGameObject);
		
		actorName = actorName.Replace ("\n", string.Empty);
		actorName = actorName.Replace ("<%=NAME=%>", G._heroineFamilyName);
		actorName = actorName.Replace ("<%=HERO=%>", G._heroineName);
		
		Utility.setChildComponentText (null, "Name", actorName);
		Image namePlate = Utility.getChildComponent<Image>(null, "NamePlate");
		// The name plate shows only when the speaker name is non-empty after substitution.
		namePlate.enabled = 0 < actorName.Length;
		
		if (null != selectCanvas) {
			selectCanvas.SetActive(this._haveSelect);

			if(this._haveSelect)
			{
				// Panels for choices that S.isSelectedItem reports as already picked on this line
				// are tinted with selectedColor; the others are white.
				Utility.getChildComponent<Image>(selectCanvas, "selectPanel1").color = (S.isSelectedItem(this._lineNumber, 1)) ? ScriptUnit.selectedColor : Color.white;
				Utility.getChildComponent<Image>(selectCanvas, "selectPanel2").color = (S.isSelectedItem(this._lineNumber, 2)) ? ScriptUnit.selectedColor : Color.white;
				Utility.getChildComponent<Image>(selectCanvas, "selectPanel3").color = (S.isSelectedItem(this._lineNumber, 3)) ? ScriptUnit.selectedColor : Color.white;
				Utility.setChildComponentText(selectCanvas, "selectText1", this.selectText1);
				Utility.setChildComponentText(selectCanvas, "selectText2", this.selectText2);
				Utility.setChildComponentText(selectCanvas, "selectText3", this.selectText3);

				// Each button records the choice for this line through S.selectItem, then passes
				// its jump target and hyouka value to jumpCallback.
				Utility.setChildComponentButtonListener(selectCanvas, "selectButton1", delegate{S.selectItem(this._lineNumber, 1); jumpCallback(this.selectjumpTo1, this.hyouka1);});
				Utility.setChildComponentButtonListener(selectCanvas, "selectButton2", delegate{S.selectItem(this._lineNumber, 2); jumpCallback(this.selectjumpTo2, this.hyouka2);});
				Utility.setChildComponentButtonListener(selectCanvas, "selectButton3", delegate{S.selectItem(this._lineNumber, 3); jumpCallback(this.selectjumpTo3, this.hyouka3);});
			}
		}
		
		if (this._isStill)
			G.SET_STILL(this._bg);
		
		// bgm_start plays bgmSe as music and bgm_finish stops the music; any other value,
		// including empty, plays bgmSe as a sound effect with the scriptSE argument.
		if (this.bgmSeEffect.Equals("bgm_start"))
			CommonSoundPlayer.Instance.playBGM(this.bgmSe);
		else if (this.bgmSeEffect.Equals("bgm_finish"))
			CommonSoundPlayer.Instance.stopBGM();
		else {
			CommonSoundPlayer.Instance.playSE(this.bgmSe, "scriptSE");
		}
		
		_nowReset = true;
	}
	
	/// <summary>
	/// Pale yellow: RGB 255, 255, 112 scaled to 0–1.
	/// </summary>
	static Color selectedColor = new Color(255/255f, 255/255f, 112/255f);
	
	/// <summary>
	/// Advances the two-slot character display by one frame. _buf carries over between calls and
	/// holds every character that is still shown or fading.
	/// </summary>
	public void update(Dictionary<string, ActorData> _buf)
	{
		chkActorList.Clear();

		// Slot objects are looked up by name once and then cached; a lookup that finds nothing
		// stays null and is tried again on the next call.
		Actor1          = (null == Actor1   )? GameObject.Find("Actor1")  : Actor1;
		Actor2          = (null == Actor2   )? GameObject.Find("Actor2")  : Actor2;
		Actor1Face      = (null == Actor1Face)? GameObject.Find("Actor1Face")  : Actor1Face;
		Actor2Face      = (null == Actor2Face)? GameObject.Find("Actor2Face")  : Actor2Face;
		Actor1Body      = (null == Actor1Body)? GameObject.Find("Actor1Body")  : Actor1Body;
		Actor2Body      = (null == Actor2Body)? GameObject.Find("Actor2Body")  : Actor2Body;
		ActorCamera1    = (null == ActorCamera1 )? GameObject.Find("ActorCamera1")  : ActorCamera1;
		ActorCamera2    = (null == ActorCamera2 )? GameObject.Find("ActorCamera2")  : ActorCamera2;


		// Row is slot 0 or 1; the columns are the root RawImage, face, body and camera objects.
		GameObject[,] chkGameObject = {{Actor1, Actor1Face, Actor1Body, ActorCamera1}, {Actor2, Actor2Face, Actor2Body, ActorCamera2}};

		// Scales steps to a 60 fps frame: at 30 fps deltaTime is about 0.0333, so deltaRate is
		// about 2 and each easing step doubles.
		float deltaRate =  Time.deltaTime / 0.016666668f;
		int chkNum = 2;
		string[] faceName  = {face1   , face2   };
		string[] bodyName  = {clothe1 , clothe2 };
		Vector2[] bodyPos = {positionBody1 , positionBody2 };
		Vector3[] bodyScale = {posScale1 , posScale2};

		if(_nowReset)
		{
			_nowReset = false;
			for(int chkIndex = 0; chkIndex < chkNum; chkIndex++)
			{
				string     tgtFace   = faceName[chkIndex];
				string     tgtBody   = bodyName[chkIndex];

				if(tgtBody.Length <= 0)
					continue;
				
				ActorData tatie;
				// An existing entry keeps its position, scale and alpha, so it glides to the new
				// target instead of jumping.
				if(_buf.ContainsKey(tgtBody))
				{
					tatie        = _buf[tgtBody];
				}
				else
				{
					tatie        = new ActorData();
					_buf .Add(tgtBody , tatie);

					Vector2 posA = getScreenPos(bodyPos[chkIndex]);

					// New entries start invisible, already at their target position and scale, and
					// fade in only after their camera has rendered.
					tatie.alpha  = 0f;
					tatie.pos    = posA;
					tatie.scale  = bodyScale[chkIndex];
					tatie.cameraRender = false;
					tatie.append   = false;
				}

				tatie.faceName      = tgtFace;
				tatie.bodyName      = tgtBody;
			}
		}

		foreach(KeyValuePair<string, ActorData> pair in _buf)
		{
			ActorData tatie = pair.Value;
			tatie.targetBufIdx = -1;
			tatie.chkFrame     = false;
		}
		

		//カメラに登録する
		foreach(KeyValuePair<string, ActorData> pair in _buf)
		{
			ActorData tatie = pair.Value;
			int slot = -1;
			// If both slots name the same body, slot 1 wins.
			if(bodyName[0].Equals(tatie.bodyName))
				slot = 0;
			if(bodyName[1].Equals(tatie.bodyName))
				slot = 1;

			if(0<=slot)
			{
				//表示
				tatie.append = true;
				
				Vector2 posB = getScreenPos(bodyPos[slot]);
				//計算
				tatie.pos.x   += (posB.x - tatie.pos.x)* (this.transSpeed * this.scaleSpeed * deltaRate);
				tatie.pos.y   += (posB.y - tatie.pos.y)* (this.transSpeed * this.scaleSpeed * deltaRate);
				tatie.scale += (bodyScale[slot] - tatie.scale) * (this.transSpeed * this.scaleSpeed * deltaRate);

				if(tatie.cameraRender)
				{
					tatie.alpha += (1f - tatie.alpha) * (this.fadeSpeed * deltaRate);

				}
			}
			else
			{
				//非表示
				tatie.append = false;
				
				//透明化処理
				tatie.alpha += (0f - tatie.alpha) * this.fadeSpeed * deltaRate;
				// Alpha snaps to 0 once it falls below one step size (0.1 at 60 fps), so the
				// removal pass below can drop the entry.
				if(tatie.alpha < (this.fadeSpeed*deltaRate))
					tatie.alpha = 0f;
			}
		}


		//表示が確定してるのから消す
		int[] emptyNum = {0,1};
		bool[] chkOutMode = {true, false};
		foreach(bool chkAppend in chkOutMode)
		{
			foreach(KeyValuePair<string, ActorData> pair in _buf)
			{
				ActorData tatie = pair.Value;
				if(chkAppend != tatie.append)
					continue;

				for(int i = 0;i < emptyNum.Length; i++)
				{
					int emptyIdx = emptyNum[i];
					
					if(emptyIdx < 0)
						continue;
					
					GameObject tgtObj = chkGameObject[emptyIdx, 2];
					Image bodyImage = tgtObj.GetComponent<Image>();
					if(null == bodyImage)
						continue;
					if(null == bodyImage.sprite)
						continue;

					// An entry keeps the slot whose current body sprite name appears in its
					// bodyName, so a character already on screen stays in place; chkFrame records
					// that match.
					if(tatie.bodyName.Contains(bodyImage.sprite.name))
					{
						tatie.targetBufIdx = emptyIdx;
						tatie.chkFrame     = true;
						emptyNum[i] = -1;
						break;
					}

				}
			}
			
			
		}
		
		//空いてるところに入れる
		foreach(KeyValuePair<string, ActorData> pair in _buf)
		{
			ActorData tatie = pair.Value;
			
			if(0 <= tatie.targetBufIdx)
				continue;
			
			// Entries still without a slot take the first free one in order 0, 1. Once both are
			// taken, further entries get no slot and are not drawn in this call.
			for(int i = 0;i < emptyNum.Length; i++)
			{
				int emptyIdx = emptyNum[i];
				
				if(emptyIdx < 0)
					continue;
				
				tatie.targetBufIdx = emptyIdx;
				emptyNum[i] = -1;
				break;
			}
			
		}
		
		//本文の描画
		foreach(KeyValuePair<string, ActorData> pair in _buf)
		{
			ActorData tatie = pair.Value;
			if(tatie.targetBufIdx < 0)
				continue;

			int targetNumber = tatie.targetBufIdx;

			GameObject actorFaceGO     = chkGameObject[targetNumber, 1];
			GameObject actorBodyGO     = chkGameObject[targetNumber, 2];
			GameObject actorCameraGO   = chkGameObject[targetNumber, 3];
			
			//画像の決定

			_MyCache.Instance.setImageImmediately(actorFaceGO, tatie.faceName);
			_MyCache.Instance.setImageImmediately(actorBodyGO, tatie.bodyName);

			// For an entry that did not keep its slot, cameraRender is cleared and is set again
			// only when that camera's getOnPostRenderFlg returns true.
			if(false == tatie.chkFrame)
			{
				tatie.cameraRender = false;
				actorCameraGO.GetComponent<chkOnPostRender>().resetOnPostRenderFlg();
			}
			
			if(false == tatie.cameraRender && (true == actorCameraGO.GetComponent<chkOnPostRender>().getOnPostRenderFlg()))
			{
				tatie.cameraRender = true;
			}
		}

		//立ち絵の描画
		foreach(KeyValuePair<string, ActorData> pair in _buf)
		{
			ActorData tatie = pair.Value;
			if(tatie.targetBufIdx < 0)
				continue;

			int targetNumber = tatie.targetBufIdx;
			
			GameObject renderGO        = chkGameObject[targetNumber, 0];

			//位置の決定
			renderGO.transform.localScale      = tatie.scale;
			renderGO.transform.localPosition   = tatie.pos;
			// The RawImage is resized to its texture, tinted with the entry's alpha, and enabled
			// only when cameraRender is true.
			RawImage actorImage= renderGO.GetComponent<RawImage>();
			actorImage.SetNativeSize();
			actorImage.color= new Color(1f,1f,1f,tatie.alpha);

			//ソートキャンバス用
			chkActorList.Add(renderGO);
			actorImage.enabled = tatie.cameraRender;
		}

		//表示の奴を消す
		for(int i = 0;i < emptyNum.Length; i++)
		{
			// A slot left unclaimed is collapsed to zero scale at the origin.
			int emptyIdx = emptyNum[i];
			
			if(emptyIdx < 0)
				continue;
			
			GameObject renderGO     = chkGameObject[i, 0];
			
			renderGO.transform.localScale = Vector3.zero;
			renderGO.transform.localPosition = Vector3.zero;
		}

		//不要になった立ち絵をのぞく
		List <string> emptyKeyList = new List<string>(_buf.Keys);
		foreach(string keyStr in emptyKeyList)
		{
			ActorData tatie = _buf[keyStr];
			
			if(true == tatie.append || 0 < tatie.alpha)
				continue;
			
			_buf.Remove(keyStr);
		}

		if(2 <= chkActorList.Count)
		{
			GameObject tati1 = chkActorList[0];
			GameObject tati2 = chkActorList[1];
			// When two entries are drawn, the one with the larger z scale goes to CanvasSortFront;
			// on a tie, the first in chkActorList (dictionary order) goes in front.
			if(tati2.transform.localScale.z <= tati1.transform.localScale.z )
			{
				tati1.transform.SetParent(GameObject.Find("CanvasSortFront").transform);
				tati2.transform.SetParent(GameObject.Find("CanvasSortBack").transform);
			}
			else
			{
				tati1.transform.SetParent(GameObject.Find("CanvasSortBack").transform);
				tati2.transform.SetParent(GameObject.Find("CanvasSortFront").transform);
			}
		}
	}


	/// <summary>
	/// Returns the position unchanged; both initial and target positions pass through it.
	/// </summary>
	private UnityEngine.Vector2 getScreenPos(UnityEngine.Vector2 lpos)
	{
		return lpos;
	}

	public bool haveStill()
	{
		return this._isStill;
	}

	public bool haveSelection()
	{
		return this._haveSelect;
	}
}
