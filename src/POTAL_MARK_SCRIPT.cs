/*
 * Hands this scene's fade panel and app-end popup to the persistent PotalScript instance on Start.
 */
using UnityEngine;

public class POTAL_MARK_SCRIPT : MonoBehaviour {

    public GameObject _fadePanel;
    public GameObject _AppEndPopup;

	void Start () {
        PotalScript.Instance._fadePanel = _fadePanel;
        PotalScript.Instance._AppEndPopup = _AppEndPopup;
	}
}
