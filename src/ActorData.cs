/*
 * Holds one portrait's display state: face and body names, alpha, position, scale and render
 * flags, with defaults.
 */
using UnityEngine;

/// <summary>
/// 立ち絵の表示状態
/// </summary>
public class ActorData {
	public string faceName = string.Empty;
	public string bodyName = string.Empty;
	public float alpha = 0f;
	public Vector2 pos = new Vector2(0f, 0f);
	public Vector3 scale = new Vector3(1f, 1f, 1f);
	public bool cameraRender = false;
	public bool append = false;
	public int targetBufIdx = -1;
	public bool chkFrame = false;
}
