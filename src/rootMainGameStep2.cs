/*
 * Waits a little over one second, then once records scenario progress, deducts diamonds queued in
 * the static USE_* fields, saves, and moves on to "story" or "MainGame".
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class rootMainGameStep2 : MonoBehaviour
{
	public static int USE_PURCHASE_DIAMOND;
	public static int USE_NORMAL_DIAMOND = 0;
	
	float _timer = 0f;
    bool _flg = true;
    
    void Update()
    {
        _timer += Time.deltaTime;
        if (_timer <= 1f) return;
        if (_flg)
        {
            _flg = false;
            PotalScript ps = PotalScript.Instance;
            _Global G = _Global.Instance;
            _SenarioPlayer SI = _SenarioPlayer.Instance;
            SenarioStepInfo SSI = SI.getSenarioStepInfo();
            // A higher chapter resets the reached script number to 0 before the comparison. For
            // example, reached chapter 2 script 5, now at chapter 3 script 1, ends as chapter 3
            // script 1.
            if (G.GET_REACH_CAPTER(SSI.actorName) < SSI.capterNumber)
            {
                G.SET_REACH_CAPTER( SSI.actorName, SSI.capterNumber );
                G.SET_REACH_SCRIPT_NUMBER( SSI.actorName, 0 );
            }
            if (G.GET_REACH_SCRIPT_NUMBER(SSI.actorName) < SSI.scriptNumber)
            {
                G.SET_REACH_SCRIPT_NUMBER( SSI.actorName, SSI.scriptNumber );
            }
			if( 0 < USE_NORMAL_DIAMOND )
			{
				int release = USE_NORMAL_DIAMOND;
				// The static amount is cleared before deducting, so a later run does not deduct it
				// again.
				USE_NORMAL_DIAMOND = 0;
				int current = _Global.Instance.GET_NORMAL_DIAMOND();
				_Global.Instance.SET_NORMAL_DIAMOND( current - release );
			}
			if( 0 < USE_PURCHASE_DIAMOND )
			{
				int release = USE_PURCHASE_DIAMOND;
				USE_PURCHASE_DIAMOND = 0;
				int current = _Global.Instance.GET_PURCHASE_DIAMOND();
				_Global.Instance.SET_PURCHASE_DIAMOND( current - release );
			}
			_Global.Instance.SAVE(true);
			

            string flg = _SenarioPlayer.Instance.getSenarioFlg();
            // Any scenario flag containing "firstScene" leads to the story scene.
            if (flg.IndexOf("firstScene") != -1)
            {
                ps.changeScene("story");
            } else
            {
                ps.changeScene("MainGame");
            }
        }
    }
}
