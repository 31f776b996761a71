/*
 * Drives a runner character and the main camera that follows it. Actions such as Jump, Grovel and
 * Roll go through the state property, which plays the matching animation and reshapes the model's
 * capsule collider. Grovel and Roll are timed: Update counts _animEplased down and returns to Run
 * when it reaches zero. Start must run before any action, since the setter relies on _collider and
 * the camera transform it caches.
 */
using UnityEngine;

namespace GamePlay
{
	public class PlayerController : MonoBehaviour {
		[SerializeField]GameObject _playerModel;
		private PlayerState _state;
		private int _indexPath;
		private PlayerMove _move;
		private float _moveTime;
		CapsuleCollider _collider;
		float _animEplased;
		Transform _cmTransform;
		float distance;
		Vector3 dir;
		public PlayerState state
		{
			set{
				// Once dying, every later value is ignored; only Reset gets out, because it writes
				// the field directly.
				if(_state >= PlayerState.Die)
				{
					return;
				}
				if(_state != value)
				{
					// Start changes the collider but plays no clip.
					if(value != PlayerState.Start)
					{
						string strState;
						
						if(value == PlayerState.Jump)
						{
							strState = "stick_Run";
						}else if(value >= PlayerState.Die)
						{
							strState = "stick_Die";
						}else
						{
							// Other states map to a clip by name, so each needs a matching
							// "stick_" clip on the model.
							strState = "stick_" + value;
						}
						_playerModel.animation.Play(strState);
					}
					Vector3 center;
					float height;
					
					center = _collider.center;
					height = _collider.height;
					// Low poses shrink the capsule to a zero height centred near the ground.
					if(value == PlayerState.Grovel || value == PlayerState.Roll)
					{
						center.y = 0.05f;
						height = 0.0f;
					}else
					{
						center.y = 0.15f;
						height = 0.3f;
						if(value == PlayerState.Die )
						{
							// Cancels any pending Grovel or Roll timer, so Update cannot switch a
							// dead player back to Run.
							_animEplased = -1;
						}
					}
					_collider.center = center;
					_collider.height = height;
					_state = value;
				}
			}
			get
			{
				return _state;
			}
		}
		
		public int indexPath
		{
			get
			{
				return _indexPath;
			}
			set
			{
				_indexPath = value;
			}
		}
		
		public PlayerMove move
		{
			get
			{
				// A move expires 5 seconds after it was set: set at 10.0 and read at 15.5, it
				// gives None.
				if(Time.time - _moveTime > 5)
				{
					_move = PlayerMove.None;
				}
				return _move;
			}
			set
			{
				_moveTime = Time.time;
				_move = value;
			}
		}
		// Use this for initialization
		void Start () {
			Camera cmMain = Camera.main;
			_cmTransform = cmMain.transform;
			
			// The direction and distance from the camera are measured once here, and Update keeps
			// the camera at that offset.
			dir = transform.position - _cmTransform.position;
			dir = dir.normalized;
			distance = Vector3.Distance(_cmTransform.position,transform.position);
			_animEplased = -1;
			foreach (AnimationState state in _playerModel.animation) {
				state.wrapMode = WrapMode.Loop;
			}
			_playerModel.animation["stick_Die"].wrapMode = WrapMode.Once;
			// The collider must be cached before the state assignment below, because the setter
			// reads it.
			_collider = _playerModel.GetComponent<CapsuleCollider>();
			state = PlayerState.Start;
		}
		
		private float heightDamping = 2;
		private float rotationDamping = 3;
		private float height = 0.7f;
		void Update () {
			float targetRotationAngle = transform.eulerAngles.y;
			float targetHeight = transform.position.y + height;
			
			// Damp the camera's rotation around the y-axis
			float currentRotationAngle = _cmTransform.eulerAngles.y;
			float currentHeight = _cmTransform.position.y;
			// At 60 fps the step is 3 × 1/60 = 0.05, so the camera turns 5% of the remaining angle
			// each frame.
			currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, targetRotationAngle, rotationDamping * Time.deltaTime);
			
			currentHeight = Mathf.Lerp (currentHeight, targetHeight, heightDamping * Time.deltaTime);
			
			
			// Convert the angle into a rotation
			Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
			
			// Set the position of the camera on the x-z plane to distance meters behind the target
			_cmTransform.position = transform.position;
			_cmTransform.position -= currentRotation * dir* distance;
			// Always look at the target
			_cmTransform.LookAt (transform);
			
			Vector3 tempEulerAngle = _cmTransform.eulerAngles;
			// The pitch is then forced to a fixed 20 degrees, whatever LookAt chose.
			tempEulerAngle.x = 20.0f;
			_cmTransform.eulerAngles = tempEulerAngle;

			// -1 means no timer is running.
			if(_animEplased != -1)
			{
				_animEplased -= Time.deltaTime;
				if(_animEplased <= 0)
				{
					state = PlayerState.Run;
					_animEplased = -1;
				}
			}
		}
		
		public void Jump()
		{
			if(_state != PlayerState.Jump)
			{
				_playerModel.rigidbody.AddForce(new Vector3(0,140,0));
				state = PlayerState.Jump;
			}
		}
		
		public void Grovel()
		{
			// Grovel and Roll are refused while in the air.
			if(_state != PlayerState.Jump)
			{
				_animEplased = 1;
				state = PlayerState.Grovel;
			}
		}
		
		public void Roll()
		{
			if(_state != PlayerState.Jump)
			{
				_animEplased = 0.73f;
				state = PlayerState.Roll;
			}
		}
		
		public void Reset()
		{
			// This bypasses the setter, so the collider is left as it was.
			_state = PlayerState.Start;
			_playerModel.animation.Play("stick_Start");
		}
		
		public void SpeedUp()
		{
			float speed = _playerModel.animation["stick_Run"].speed;
			speed += 0.1f;
			// Each call adds 0.1, capped at 3: from 2.95 the next call gives 3.05, which is
			// clamped to 3.
			if(speed > 3)
			{
				speed = 3;
			}
			_playerModel.animation["stick_Run"].speed = speed;
		}
	}
}
