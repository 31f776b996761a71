/*
 * Shows a 3-2-1 countdown in the centre of the screen. Each image grows from the centre over one
 * second, then the next image replaces it. After the last one it notifies the scene's
 * GameController by calling finishCountDown.
 */
using UnityEngine;
using System.Collections;

public class  kCountDownAnimation : MonoBehaviour {

	private ArrayList _arrTexture;
	private int _index;
	private float _eplased;
	private Rect _frame;
	private float _hWidth;
	private float _hHeight;

	// Use this for initialization
	void Start () {
		_arrTexture = new ArrayList ();
		_index = 0;
		_eplased = 0;
		// Loads c3, c2, c1 in that order, so index 0 is shown first.
		for (int i = 3; i > 0; i--) {
			Texture2D image = (Texture2D)Resources.Load("Games/Images/c" + i.ToString());
			_arrTexture.Add(image);
		}
		_hWidth = Screen.width/ 2;
		_hHeight = Screen.height/ 2;
		_frame = new Rect();
		_frame.width = 0;
		_frame.height = 0;
		_frame.x = _hWidth;
		_frame.y = _hHeight;
	}

	void OnGUI()
	{
		if (_index > 2) {
			return;
		}
		// OnGUI runs for each GUI event; time moves on once a frame, in the repaint.
		if (Event.current.type == EventType.Repaint) {
			_eplased += Time.deltaTime;
		}
		
		// At half a second the rect is 119x132, centred; at one second it reaches 238x264.
		float w = 119 * _eplased;
		float h = 132 * _eplased;
		
		_frame.x = _hWidth - w;
		_frame.y = _hHeight - h;
		_frame.width = w * 2;
		_frame.height = h * 2;
		GUI.DrawTexture(_frame, (Texture2D)_arrTexture[_index]);

		if(_eplased >= 1)
		{
			_eplased = 0;
			_frame.width = 0;
			_frame.height = 0;
			_frame.x = Screen.width/2;
			_frame.y = Screen.height/2;
			_index ++;
			// This fires once; after it, OnGUI returns at the top.
			if(_index > 2)
			{
				GamePlay.GameController gameController = (GamePlay.GameController)GameObject.FindObjectOfType(typeof(GamePlay.GameController));
				gameController.finishCountDown();
			}
		}
	}
}
