/*
 * Spins the object about its world Y axis at _angle degrees per second, scaled by frame time.
 */
using UnityEngine;

public class CoinAnimation : MonoBehaviour{
    [SerializeField]
    private float _angle = 180;
	void Start () {
	
	}
	
	void Update () {
        var angle = _angle * Time.deltaTime;
        var angleV3 = gameObject.transform.eulerAngles;
        angleV3.y += angle;
        gameObject.transform.eulerAngles = angleV3;
	}
}
