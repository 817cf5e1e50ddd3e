/*
 * Holds two flags that other scripts poll: 0 idle, 1 signalled, -1 consumed.
 */
using UnityEngine;

public class storyCanvasScript : MonoBehaviour {

    private int _endStep = 0;
    private int _spriteStep = 0;

    public void Awake()
    {
        _endStep = 0;
        _spriteStep = 0;
    }

    public void finishAnim()
    {
        // Only 0 can become 1, so after resetEndStep further calls are ignored until Awake clears
        // the state.
        if( _endStep == 0 )
        {
            _endStep = 1;
        }
    }

    public bool isFinishAnim()
    {
        return _endStep == 1;
    }

    public void resetEndStep()
    {
        _endStep = -1;
    }


    public void spriteStep()
    {
        // Unlike finishAnim, this sets 1 even after a reset.
        _spriteStep = 1;
    }

    public bool isSpriteStep()
    {
        return _spriteStep == 1;
    }

    public void resetSpriteStep()
    {
        _spriteStep = -1;
    }
}
