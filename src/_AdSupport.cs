using UnityEngine;

/// <summary>
/// 広告の表示補助
/// </summary>
public class _AdSupport {
	/// <summary>
	/// 基準画面(1334x750)に対する画面の倍率
	/// </summary>
	public static float getScreenScale() {
		return Mathf.Min(Screen.width / 1334f, Screen.height / 750f);
	}
}
