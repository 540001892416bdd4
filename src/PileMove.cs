/*
 * Moves the object back and forth between its start position and ToPosition forever, either at
 * constant speed or with an easing lerp. Start flattens ToPosition to the starting height, and
 * Update flips negativemovement whenever the current leg ends within 0.1 units.
 */
using UnityEngine;

public class PileMove : MonoBehaviour {
	public Vector3 ToPosition;
	public float speed = 3;
	public bool smooth;
	bool negativemovement;
	Vector3 StartPosition;
	Transform t;
	// Use this for initialization
	void Start () {
		t = transform;
		StartPosition = t.position;
		ToPosition = new Vector3 (ToPosition.x, t.position.y, ToPosition.z);
	}
	void OnDrawGizmosSelected(){
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere (ToPosition, 0.5f);
	
	}
	// Update is called once per frame
	void Update () {
		if (!negativemovement) {
			if (Vector3.Distance (t.position, ToPosition) > 0.1f) {
				if (smooth)
					t.position = Vector3.Lerp (t.position, ToPosition, Time.deltaTime*speed);
				else
				t.position = Vector3.MoveTowards (t.position, ToPosition, Time.deltaTime * speed);
			} else {
				// The 0.1 threshold is what lets smooth mode turn around, since a lerp only
				// approaches its target and never reaches it exactly.
				negativemovement = true;
			}
		
		} else {
			if (Vector3.Distance (t.position, StartPosition) > 0.1f) {
				if (smooth)
					t.position = Vector3.Lerp (t.position, StartPosition, Time.deltaTime*speed);
				else
				t.position = Vector3.MoveTowards (t.position, StartPosition , Time.deltaTime * speed);
			
			} else {
				negativemovement = false;
			}
		
		}
	}
}
