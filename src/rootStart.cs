/*
 * Waits two seconds after the scene starts, then changes to the title scene once; _flg stops
 * repeats.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class rootStart : MonoBehaviour
{
	public float _timer = 0;
	public bool _flg = false;

	void Start ()
	{
		_timer = 0;
	}
	void Update()
	{
		if (_flg) {
			return;
		}
		_timer += Time.deltaTime;
		if( 2f <= _timer ) {
			PotalScript.Instance.changeScene ("title");
			_flg = true;
		}
	}
}
