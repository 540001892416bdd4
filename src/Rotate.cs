using UnityEngine;

/// <summary>
/// Spins around the Y axis at speed degrees per second.
/// </summary>
public class Rotate : MonoBehaviour {
	Transform t;
	public float speed = 3;
	// Use this for initialization
	void OnEnable () {
		t = transform;
	}
	
	// Update is called once per frame
	void Update () {
		t.Rotate (0, speed*Time.deltaTime, 0);
	}
}
