/*
 * Draws one texture, loaded from the configured resource, centred on the screen and swinging about
 * the screen centre. The swing reverses direction every _duration seconds. An empty file name
 * turns the component off.
 */
using UnityEngine;

public class  kRotationAnimationTexture : MonoBehaviour
{
	[SerializeField]string _filename;
	[SerializeField]float _duration;
	[SerializeField]float _maxAngle;
	private Texture2D _texture;
	private Rect _frame;
	private float _eplased;
	private float _rot;
	private int _direct;
	private Vector2 _center;
	public void Start()
	{
		if(_filename.Length != 0)
		{
			float fWidth = Screen.width;
			float fHeight = Screen.height;
			_texture = (Texture2D)Resources.Load(_filename);
			_center = new Vector2(fWidth/2,fHeight/2);
			_rot = 0;
			_direct = -1;
			float fRatioW;
			float fRatioH;
			if(fWidth < fHeight)
			{
				// Scales against a 768x1280 portrait layout, with the axes swapped in landscape.
				// For 1080x1920, min(1.406, 1.5) gives a factor of 1.406.
				fRatioW = fWidth/768;
				fRatioH = fHeight/1280;
			}else
			{
				fRatioW = fHeight/768;
				fRatioH = fWidth/1280;
			}
			float fRatio = Mathf.Min(fRatioW, fRatioH);
			_frame = new Rect();
			_frame.width = _texture.width*fRatio;
			_frame.height = _texture.height*fRatio;
			_frame.x = (fWidth - _frame.width)/2;
			_frame.y = (fHeight - _frame.height)/2;
		}else
		{
			_direct = 0;
		}
	}
	
	public void OnGUI()
	{
		if(_direct == 0)
		{
			return;
		}
		// OnGUI runs for each GUI event; the swing moves on once a frame, in the repaint.
		float dt = Event.current.type == EventType.Repaint ? Time.deltaTime : 0;
		_eplased += dt;
		if(_eplased > _duration)
		{
			// The direction flips between -1 and 1, giving a back-and-forth swing.
			_direct = _direct * -1;
			_eplased = 0;
		}
		// _rot moves by _maxAngle degrees per second, so each half-swing covers _maxAngle ×
		// _duration degrees.
		float angle = _maxAngle*dt*_direct;
		_rot += angle;
		// The image is drawn with a fixed 45-degree offset on top of the swing.
		GUIUtility.RotateAroundPivot(_rot+45, _center);
		GUI.DrawTexture(_frame, _texture);
	}
}
