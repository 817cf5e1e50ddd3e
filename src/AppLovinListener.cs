/*
 * Turns AppLovin event strings into the callbacks stored by setListener, branching on whether the
 * wrapper's _isReward flag marks a rewarded video. Events are matched by substring, so any event
 * whose text contains a token triggers that check. setListener must run before events arrive,
 * because it sets the wrapper and clears the approval flag.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

// AppLovinからの動画余得用のコールバッククラス
public class AppLovinListener : MonoBehaviour {

	// 動画を見てくれた時の成功
	private UnityAction<_Ad_Interface> _videoSuccess;
	// 動画での失敗
	private UnityAction<_Ad_Interface> _videoError;
	private UnityAction _videoReady;
	private AppLovinWrapper applovinWrapper;
	// 報酬が承認された（閉じてもエラーにしない）
	private bool _approved;

	public void setListener(AppLovinWrapper applovinWrapper, UnityAction<_Ad_Interface> success, UnityAction<_Ad_Interface> error, UnityAction ready) {
		this.applovinWrapper = applovinWrapper;
		_videoSuccess = success;
		_videoError = error;
		_videoReady = ready;
		_approved = false;
	}

	// フルスクリーン動画広告のためのコールバックです。
	void onAppLovinEventReceived(string ev)
	{
		Debug.Log("★:"+ev);
		bool isReward = applovinWrapper._isReward;

		if (isReward) {
			if(ev.Contains("REWARDAPPROVEDINFO")) {
				_approved = true;
				_videoSuccess (this.applovinWrapper);
				return;
			}
			// 動画を見たのに進まない
			if(ev.Contains("HIDDENINTER") && !_approved) {
				_videoError (this.applovinWrapper);
			}
			if(ev.Contains("LOADREWARDEDFAILED")) {
				_videoError (this.applovinWrapper);
				return;
			}
			if(ev.Contains("LOADEDREWARDED")) {
				_videoReady();
				return;
			}
		} 
		else {
			// 閉じた
			if(ev.Contains("HIDDENINTER")) {
				_videoSuccess(this.applovinWrapper);
			}
			if(ev.Contains("LOADINTERFAILED")) {
				_videoError (this.applovinWrapper);
				return;
			}
			if(ev.Contains("LOADEDINTER")) {
				_videoReady();
				return;
			}
		}
	}
}
