/*
 * Test scene that registers a texture with _MyCache and switches to "Test" when "Button" is
 * pressed; it also spins "Actor" and applies the texture to it once loading finishes.
 */
using UnityEngine;

public class TestRootGame : MonoBehaviour {
    static UnityEngine.Events.UnityAction fc;
    private bool chk = true;
    
	void Start () {
        _MyCache.Instance.registTextureFromResourceBytesAsync("cafe_bg002_01.jpg");
        Utility.setChildComponentButtonListener( null, "Button", () => {
            Utility.LOG( "ボタン押した" );
            PotalScript.Instance.changeScene("Test");
        }
        );
    }

    void Update ()
    {
        GameObject.Find("Actor").transform.Rotate( 0f, 0f, 1f );
        // setChildImageRange is retried each frame, once the cache is idle, until it returns true.
        if( chk && _MyCache.Instance.checkFinishAllRoutine() )
        {
            if( _MyCache.Instance.setChildImageRange( null, "Actor", "test", true, 1334.0f, 750.0f ) )
            {
                chk = false;
            }
        }
	}
}
