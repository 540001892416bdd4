/*
 * Makes an exit that opens when OpenDoor is called: it widens its child Projector toward a
 * 30-degree field of view, stopping at 28 because the lerp only approaches 30, and enables its
 * collider. A player entering the trigger gets success(), and the collider then becomes solid.
 */
using UnityEngine;
using System.Collections;

public class ExitDoor : MonoBehaviour {
	Projector p;
	Collider c;
	IEnumerator Open () {
		while(p.fieldOfView < 28){
			p.fieldOfView = Mathf.Lerp(p.fieldOfView,30,Time.deltaTime*6);
			yield return null;
		}
	}
	public void OpenDoor () {
		StartCoroutine (Open ());
		c.enabled = true;
	}
	void OnTriggerEnter (Collider other) {
		if (other.tag == "Player") {
			other.GetComponent<Player> ().success ();
			c.isTrigger = false;
		}
	}
	// Use this for initialization
	void Start () {
		p = GetComponentInChildren<Projector> ();
		c = GetComponent<Collider> ();
	}
}
