/*
 * Enables the NavMeshObstacle while a player or box touches this box and its rigidbody is still
 * moving, and disables it once motion stops or contact ends. The entered flag keeps
 * OnCollisionStay from starting a second OnEnter while one is already running.
 */
using UnityEngine;
using System.Collections;

public class RigidBox : MonoBehaviour {
	Rigidbody r;
	NavMeshObstacle o;
	// Use this for initialization
	void Start () {
		r = GetComponent<Rigidbody> ();
		o = GetComponent<NavMeshObstacle> ();
	}
	void OnCollisionStay(Collision collision) {
		if(!entered && (collision.collider.tag == "Player" || collision.collider.tag == "Box"))
			StartCoroutine (OnEnter ());
	}
	void OnCollisionExit(Collision collision) {
		if(collision.collider.tag == "Player" || collision.collider.tag == "Box")
			entered = false;
	}
	bool entered;
	IEnumerator OnEnter(){
		entered = true;
		o.enabled = true;
		while (entered && r.velocity != Vector3.zero) {
			yield return null;
		}
		o.enabled = false;
		entered = false;
	}
}
