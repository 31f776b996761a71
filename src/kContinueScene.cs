using UnityEngine;

/// <summary>
/// The screen after a game over: shows the score and the best score; a tap goes back to the game.
/// </summary>
public class kContinueScene : MonoBehaviour
{
	private int _score;
	private int _best;

	void Awake ()
	{
		kSceneManager.SetCurrentScene (this);
	}

	void Start ()
	{
		_score = kCommon.getScore ();
		_best = kCommon.getBestScore ();
	}

	void Update ()
	{
		if (Input.touchCount != 0 && Input.GetTouch (0).phase == TouchPhase.Began) {
			kSceneManager.SetCurrentScene ((kGameScene)FindObjectOfType (typeof(kGameScene)));
			Destroy (gameObject);
			GamePlay.GameController gameController = (GamePlay.GameController)FindObjectOfType (typeof(GamePlay.GameController));
			gameController.ContinueGame ();
		}
	}

	void OnGUI ()
	{
		GUI.Label (new Rect (Screen.width / 2 - 150, Screen.height / 3, 300, 40), "Score: " + _score);
		GUI.Label (new Rect (Screen.width / 2 - 150, Screen.height / 3 + 50, 300, 40), "Best: " + _best);
		GUI.Label (new Rect (Screen.width / 2 - 150, Screen.height / 3 + 100, 300, 40), "Tap to continue");
	}
}
