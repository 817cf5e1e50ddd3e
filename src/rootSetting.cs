/*
 * Settings screen with paged panels, the _textFAQ, _textKIYAKU and _textASOBIKATA texts, a sound
 * toggle, name input and a support mail button. Awake fills the texts, and Update resizes their
 * layout cells for a short time after start or a page switch. Mail results arrive through a
 * callback flag, which Update turns into a popup after a 2-second wait.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityEngine.Events;

public class rootSetting : MonoBehaviour {

    public GameObject[] _page;

    public GameObject _textFAQ;
    public GameObject _textKIYAKU;
    public GameObject _textASOBIKATA;

    public GameObject _scrollViewFAQ;
    public GameObject _scrollViewKIYAKU;
    public GameObject _scrollViewASOBIKATA;

    public GameObject _bgmOnButton;
    public GameObject _bgmOffButton;

    public GameObject _blackPanel;
    public GameObject _mailPopup;
    public Text _mailPopupText;

    private int _checkSwResult = 0;
    private SWorker.SocialWorkerResult _SwResult;
    private float _SwTimer = 0;

    /// <summary>
    /// Sizes the grid cell holding the text to the text's preferred height at a fixed 1000 width,
    /// then scrolls back to the top (normalized position 1).
    /// </summary>
    void calc( GameObject textbox, GameObject scrollView )
    {
        Text textboxTextComponent = textbox.GetComponent<Text>();
        Transform componentParent = textbox.transform.parent;
        GridLayoutGroup gridlayoutGroup  = componentParent.GetComponent<GridLayoutGroup>();
        gridlayoutGroup.cellSize = new Vector2( 1000f, textboxTextComponent.preferredHeight );
        ScrollRect verticalScrollRect = scrollView.GetComponent<ScrollRect>();
        verticalScrollRect.verticalNormalizedPosition = 1.0f;
    }
    
	void Awake() {
        closeAll();
        // Every comma in the loaded file is removed, then the -*-COMMA-*- placeholder becomes a
        // real comma. The order matters: reversing it would strip the restored commas too.
        Utility.setComponentText( _textFAQ, Utility.LOAD( localizeText.FILENAME_xlsx_FAQ ).Replace( ",", "" ).Replace( "-*-COMMA-*-", "," ) );
        Utility.setComponentText( _textKIYAKU, Utility.LOAD( localizeText.FILENAME_xlsx_KIYAKU ).Replace( ",", "" ).Replace( "-*-COMMA-*-", "," ) );
        Utility.setComponentText( _textASOBIKATA, Utility.LOAD( localizeText.FILENAME_xlsx_HOWTO ).Replace( ",", "" ).Replace( "-*-COMMA-*-", "," ) );
	}
    
	void Start () {
        openPage(2);
        updateButtonState();
	}

    private float _chkTimer = 0f;

	void Update () {
        // Layout is recalculated every frame while _chkTimer is at most 1. That covers about one
        // second after load, and about 0.2 s after openPage sets it to 0.8.
        if( _chkTimer <= 1 )
        {
            _chkTimer += Time.deltaTime;
            calc( _textFAQ, _scrollViewFAQ );
            calc( _textKIYAKU, _scrollViewKIYAKU );
            calc( _textASOBIKATA, _scrollViewASOBIKATA );
            GetComponent<NameInputCore>().resetInputField();
        }
        // Set by the mail callback. After 2 s the black panel is hidden and a failure or success
        // popup is shown; Cancel only closes the panel.
        if( _checkSwResult == 0x07 )
        {
            _SwTimer += Time.deltaTime;
            if( 2.0f <= _SwTimer )
            {
                _blackPanel.SetActive( false );
                _checkSwResult = 0;
                if( _SwResult == SWorker.SocialWorkerResult.Error )
                {
                    _mailPopupText.text = localizeText.MAIL_SEND_FAILED;
                    UI( _mailPopup, true );
                }
                if( _SwResult == SWorker.SocialWorkerResult.NotAvailable )
                {
                    _mailPopupText.text = localizeText.MAIL_SEND_FAILED;
                    UI( _mailPopup, true );
                }
                if( _SwResult == SWorker.SocialWorkerResult.Success )
                {
                    _mailPopupText.text = localizeText.MAIL_SEND_SUCCESS.Replace( "[R]", "\n" );
                    UI( _mailPopup, true );
                }
            }
        }
	}

    public Sprite _bgmON_yes;
    public Sprite _bgmON_no;
    public Sprite _bgmOFF_yes;
    public Sprite _bgmOFF_no;

    private void updateButtonState()
    {
        // Sound counts as on whenever the BGM volume is above 0; the two buttons always get
        // opposite sprites.
        bool isOn = 0f<_Global.Instance.getBgmVolume() ;
        Utility.setComponentImage( _bgmOnButton, isOn ? _bgmON_yes : _bgmON_no );
		Utility.setComponentImage( _bgmOffButton, isOn ? _bgmOFF_no : _bgmOFF_yes );
    }

    public void bgmOn()
    {
        // The toggle sets BGM and SE volume together, to 100 or to 0.
        _Global.Instance.setBgmVolume( 100f );
        _Global.Instance.setSeVolume( 100f );
        updateButtonState();
    }

    public void bgmOff()
    {
        _Global.Instance.setBgmVolume( 0f );
        _Global.Instance.setSeVolume( 0f );
        updateButtonState();
    }

    private void closeAll()
    {
        foreach( GameObject i in _page )
        {
            // Null slots in _page are skipped.
            if( null == i ) continue;
            i.SetActive(false);
        }
    }

    public void openPage( int page )
    {
        closeAll();
        _page[ page ].SetActive( true );
        // Gives the new page about 0.2 s of layout recalculation in Update.
        _chkTimer = 0.8f;
    }

    private void UI( GameObject obj, bool flg )
    {
        Animator ani = obj.GetComponent<Animator>();
        ani.SetBool( "open", flg );
    }
    
    public void mailSend()
    {
        _blackPanel.SetActive( true );
        PotalScript.Instance.mailSend( string.Empty, delegate(SWorker.SocialWorkerResult result ) {
            // Runs in the mail callback; Update reacts to this state instead of the callback
            // opening the popup itself.
            _checkSwResult |= 0x07;
            _SwResult = result;
            _SwTimer = 0f;
        } );
    }

    public void nameDecide()
    {
        GetComponent<NameInputCore>().decideName();
        GetComponent<NameInputCore>().closeSuccessPopup();
    }

    public void closeCanvasMailPopup()
    {
        UI( _mailPopup, false );
    }
}
