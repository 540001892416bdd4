/*
 * Loops a guide object along the toExit waypoints for as long as collider c stays disabled,
 * restarting from the first point after a one-second pause. The check runs only between laps, so a
 * lap already in progress always finishes. StartEmit ramps both particle emission rates by
 * EmissionSpeed per second until the first one reaches 35.
 */
using UnityEngine;
using System.Collections;

public class TutorialPath1 : MonoBehaviour {
	public Transform[] toExit = new Transform[10];
	ParticleSystem.EmissionModule e;
	ParticleSystem.EmissionModule e1;
	public ParticleSystem p;
	public ParticleSystem p1;
	Transform t;
	public Collider c;
	bool active;
	bool key;
	float dist;
	public float speed = 3f;
	// Use this for initialization
	void Start () {
		t = transform;
		StartCoroutine (StartEmit ());
		StartCoroutine (goToExit ());
	}
	public float EmissionSpeed = 2f;
	public float waitForStart = 1f;
	IEnumerator StartEmit(){
		e = p.emission;
		e1 = p1.emission;
		yield return new WaitForSeconds (0.5f);
		while (e.rate.constantMax < 35) {
			e1.rate = new ParticleSystem.MinMaxCurve(e1.rate.constantMax + Time.deltaTime*EmissionSpeed);
			e.rate = new ParticleSystem.MinMaxCurve(e.rate.constantMax + Time.deltaTime*EmissionSpeed);
			yield return null;
		}
	}

	IEnumerator goToExit(){
		yield return new WaitForSeconds (waitForStart);
		while (!c.enabled) {
			t.position = toExit[0].position;
			// v is reset on each lap, so SmoothDamp starts from rest after the jump back to
			// toExit[0]. The distance floor here is 1.5, so speed 3 and 0.02 s frames give a
			// smooth time of 0.04 s near the end.
			Vector3 v = Vector3.zero;
			int i = 0;
			dist = Vector3.Distance (t.position, toExit[toExit.Length-1].position);
			while (dist > 0.1f) {
				while (Vector3.Distance (t.position, toExit[i].position) > 0.05f) {
					t.position = Vector3.SmoothDamp (t.position, toExit[i].position, ref v ,Time.deltaTime * speed / (dist > 1.5f ? dist : 1.5f));

					yield return null;
				}
				i++;
				dist = Vector3.Distance (t.position, toExit[toExit.Length-1].position);
			}
			yield return new WaitForSeconds (1);
		}
	}
}
