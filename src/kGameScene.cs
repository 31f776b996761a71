using UnityEngine;

/// <summary>
/// The game scene's HUD: score, gems, and a turn warning or tutorial hint for two seconds.
/// </summary>
public class kGameScene : MonoBehaviour
{
	private int _score;
	private int _gems;
	private string _message;
	private float _messageEnd;

	void Awake ()
	{
		kSceneManager.SetCurrentScene (this);
	}

	public void setScore (int score)
	{
		_score = score;
	}

	public void setGems (int gems)
	{
		_gems = gems;
	}

	public void ShowWarning (bool right)
	{
		ShowMessage (right ? "turn right" : "turn left");
	}

	public void ShowTutorial (bool down)
	{
		ShowMessage (down ? "swipe down" : "swipe up");
	}

	private void ShowMessage (string message)
	{
		_message = message;
		_messageEnd = Time.time + 2;
	}

	void OnGUI ()
	{
		// Hidden while another scene, such as the continue screen, is current.
		if (kSceneManager.GetCurrentScene () != this) {
			return;
		}
		GUI.Label (new Rect (10, 10, 300, 40), "Score: " + _score);
		GUI.Label (new Rect (10, 50, 300, 40), "Gems: " + _gems);
		if (Time.time < _messageEnd) {
			GUI.Label (new Rect (Screen.width / 2 - 150, Screen.height / 3, 300, 40), _message);
		}
	}
}
