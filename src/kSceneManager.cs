using UnityEngine;

/// <summary>
/// Knows which scene is on screen, holds the sound setting and opens the continue screen.
/// </summary>
public class kSceneManager
{
	private static MonoBehaviour _currentScene;

	public static MonoBehaviour GetCurrentScene()
	{
		return _currentScene;
	}

	public static void SetCurrentScene(MonoBehaviour scene)
	{
		_currentScene = scene;
	}

	public static bool GetSound()
	{
		// Sound is on until the setting is saved as 0.
		return PlayerPrefs.GetInt ("kSound", 1) != 0;
	}

	public static void ChangeContinueScene(int score)
	{
		kCommon.saveScore (score);
		kCommon.saveBestScore (score);
		new GameObject ("ContinueScene").AddComponent<kContinueScene> ();
	}
}
