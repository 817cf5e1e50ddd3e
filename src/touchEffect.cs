/*
 * On each mouse or touch release, moves this Spine effect to the tap point and gives it a random
 * rotation and a resolution-based scale. It then plays one of three tap animations.
 */
using UnityEngine;
using Spine.Unity;

public class touchEffect : MonoBehaviour {

    Camera _potalCamera;
    bool _run;
    int _index;
    Vector3 _pos = default(Vector3);
	void Start () {
        _potalCamera = Utility.getChildComponent<Camera>( null, "PotalCamera" );
	}
	
	// Update is called once per frame
	void Update () {
	    if( Input.GetMouseButtonUp( 0 ) )
        {
            _run = true;
            // The screen position is converted through the PotalCamera, and z is flattened to 0.
            _pos = _potalCamera.ScreenToWorldPoint( Input.mousePosition );
            _pos.z = 0f;
        }
        if( _run )
        {
            _run = false;
            transform.position = _pos;
            Quaternion qua = transform.localRotation;
            qua.eulerAngles = new Vector3( 0, 0, Random.value * 360.0f );
            transform.localRotation = qua;

            float ResX = Screen.width;
            float ResY = Screen.height;
            float STANDW = 1334f;
            float STANDH = 750f;
            float realScaleRateX = (STANDW / ResX);
            float realScaleRateY = (STANDH / ResY);
            // Uses the larger of the two ratios against 1334x750, doubled; e.g. at 1920x1080 the
            // ratios are 0.695 and 0.694, giving about 1.39.
            float scale = realScaleRateY < realScaleRateX ? realScaleRateX : realScaleRateY;
            scale *= 2;
            transform.localScale = new Vector3(scale, scale, scale);

            SkeletonAnimation spineSkeAni = GetComponent<SkeletonAnimation>();
            // Random.value*999999 % 3 lies in [0,3), so the int is 0 to 2 and the animation is
            // tap_animation_1 to tap_animation_3.
            int base_value = (int)(Random.value * 999999f % 3 ) + 1;
            string tapAnim = "tap_animation_" + base_value;
            spineSkeAni.state.SetAnimation( _index, tapAnim, false );
            _index++;
            // The track index cycles 0 to 9, so successive taps play on different tracks, wrapping
            // after ten.
            _index = _index % 10;
        }
	}
}
