/*
 * Flags that the attached camera has rendered since the last reset; Unity calls OnPostRender after
 * each render.
 */
using UnityEngine;

/// <summary>
/// カメラが描画したかどうか
/// </summary>
public class chkOnPostRender : MonoBehaviour {
	private bool _onPostRender = false;

	void OnPostRender() {
		_onPostRender = true;
	}

	public void resetOnPostRenderFlg() {
		_onPostRender = false;
	}

	public bool getOnPostRenderFlg() {
		return _onPostRender;
	}
}
