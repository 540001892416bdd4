/*
 * Moves a guide object along two waypoint chains. When the player first enters its trigger, it
 * follows toKey to the last point, disables its own collider and waits for collider c to become
 * enabled. It then follows toExit while the floor text fades out, changes and fades back in.
 * StartEmit ramps up the rate of both particle systems from the start. goToKey and goToExit share
 * the SmoothDamp velocity v and the dist field.
 */
using UnityEngine;
using System.Collections;

public class TutorialPath : MonoBehaviour {
	public TextMesh FloorInstruction;
	Instructions inst;
	public Transform[] toKey = new Transform[5];
	public Transform[] toExit = new Transform[10];
	ParticleSystem.EmissionModule e;
	ParticleSystem.EmissionModule e1;
	public ParticleSystem p;
	public ParticleSystem p1;
	Transform t;
	public Collider c;
	bool active;
	float dist;
	public float speed = 3f;
	Vector3 v = Vector3.zero;
	// Use this for initialization
	void Start () {
		t = transform;
		StartCoroutine (StartEmit ());
	}
	IEnumerator ChangeText(){
		inst = FloorInstruction.GetComponent<Instructions> ();
		// fromColor falls to zero at 2 per second, the text is swapped, and then it rises back to
		// 0.8.
		while (inst.fromColor > 0) {
			inst.fromColor -= Time.deltaTime * 2;
			yield return null;
		}
		FloorInstruction.text = "EXIT";
		while (inst.fromColor < 0.8f) {
			inst.fromColor += Time.deltaTime * 2f;
			yield return null;
		}
	}
	IEnumerator StartEmit(){
		e = p.emission;
		e1 = p1.emission;
		yield return new WaitForSeconds (0.5f);
		// Only e's rate is checked, and both rates rise by speed per second until it reaches 35.
		// Starting from zero at speed 3, that takes about 11.7 seconds.
		while (e.rate.constantMax < 35) {
			e1.rate = new ParticleSystem.MinMaxCurve(e1.rate.constantMax + Time.deltaTime*speed);
			e.rate = new ParticleSystem.MinMaxCurve(e.rate.constantMax + Time.deltaTime*speed);
			yield return null;
		}
	}

	void OnTriggerEnter(Collider c){
		if (c.tag == "Player" && !active)
			StartCoroutine (goToKey());
	}
	IEnumerator WaitForOpenDoor(){
		GetComponent<Collider> ().enabled = false;
		while (!c.enabled) {
			yield return null;
		}
		StartCoroutine (goToExit ());
		StartCoroutine (ChangeText ());
	}
	IEnumerator goToKey(){
		active = true;
		int i = 0;
		dist = Vector3.Distance (t.position, toKey[toKey.Length-1].position);
		while (dist > 0.1f) {
			while (Vector3.Distance (t.position, toKey[i].position) > 0.05f) {
				// The smooth time is Time.deltaTime times speed, divided by the distance to the
				// final point with a floor of 1. At speed 3 and 0.02 s frames, 6 units left gives
				// 0.01 s and under 1 unit gives 0.06 s, so the object moves faster while far from
				// the end.
				t.position = Vector3.SmoothDamp (t.position, toKey[i].position, ref v ,Time.deltaTime * speed / (dist > 1f ? dist : 1f));

				yield return null;
			}
			// dist is recomputed only once per waypoint, so the smoothing factor stays fixed along
			// each segment.
			i++;
			dist = Vector3.Distance (t.position, toKey[toKey.Length-1].position);
		}
		StartCoroutine (WaitForOpenDoor ());
	}
	IEnumerator goToExit(){
		int i = 0;
		dist = Vector3.Distance (t.position, toExit[toExit.Length-1].position);
		while (dist > 0.1f) {
			while (Vector3.Distance (t.position, toExit[i].position) > 0.05f) {
				t.position = Vector3.SmoothDamp (t.position, toExit[i].position, ref v ,Time.deltaTime * speed / (dist > 1f ? dist : 1f));

				yield return null;
			}
			i++;
			dist = Vector3.Distance (t.position, toExit[toExit.Length-1].position);
		}
	}
}
