/*
 * Drives the player object in the menu scene between random nearby waypoints, hides enemies by
 * distance and watches the frame rate. Start caches the waypoint positions, then starts
 * FindEnemies, which starts FPS, which in turn starts DeleteEnemies. Start also starts Walking,
 * which picks a new target point every 1.5 to 3 seconds. Update eases MoveTo toward that target
 * and passes it to Player.SetTo. DeleteEnemies counts inactive enemies while the frame rate is
 * low; once the count reaches 19 it may switch on the menu's effects toggle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuController : MonoBehaviour {
	public Transform Waypoint;
	public ParticleSystem LightShield;
	ParticleSystem.EmissionModule e;
	NavMeshObstacle o;
	Player p;
	GameObject[] Enemies;
	List<Transform> EnemiesD = new List<Transform>();
	Vector3[] Waypoints;
	float fps;
	int disabledEnemies = 0;

	IEnumerator FPS(){
		StartCoroutine (DeleteEnemies());
		float deltaTime = 0.0f;
		while (true) {
			// Exponential smoothing moves the average a tenth of the way toward each new frame
			// time. For example, an average of 0.02 and a frame of 0.04 give 0.022, which is about
			// 45 fps.
			deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
			fps = 1.0f / deltaTime;
			yield return null;
		}
	}
	IEnumerator DeleteEnemies(){
		// The wait keeps early readings out, since the smoothed average started from zero.
		yield return new WaitForSeconds (1f);
		while (disabledEnemies < 19) {
			if(fps < 25) {
				for (int i = 0; i < EnemiesD.Count && disabledEnemies < 19; i++) {
					if (!EnemiesD [i].gameObject.activeInHierarchy) {
						disabledEnemies++;
						EnemiesD.Remove(EnemiesD[i]);
					}
				}
			}
			yield return null;
		}
		if(fps < 20 && !Menu.DisableEffects) GameObject.FindGameObjectWithTag("Menu").GetComponent<Menu>().effectsT.isOn = true;
	}

	Transform tt;

	IEnumerator FindEnemies(){
		for(int i = 0; i < Enemies.Length; i++) EnemiesD.Add(Enemies[i].transform);
		StartCoroutine (FPS ());
		while (true) {
			for (int i = 0; i < EnemiesD.Count; i++) {
				
				// Each frame, enemies more than 7 units from this object are deactivated, and they
				// are reactivated once they come back within range.
				if (Vector3.Distance (tt.position, EnemiesD[i].position) > 7) {
					
					EnemiesD [i].gameObject.SetActive (false);
				
				} else if (!EnemiesD [i].gameObject.activeInHierarchy) {
					EnemiesD [i].gameObject.SetActive (true);
				}
			}
			yield return null;
		}
	
	}

	void Start () {
		tt = transform;
		Enemies = GameObject.FindGameObjectsWithTag ("Enemy");
		StartCoroutine (FindEnemies ());
		p = GetComponent<Player> ();
		// This overrides the speed Player.Awake chose, because every Awake runs before any Start.
		p.speed = 1;
		e = LightShield.emission;
		o = LightShield.GetComponent<NavMeshObstacle> ();
		Waypoints = new Vector3[Waypoint.childCount];
		for (int i = 0; i < Waypoint.childCount; i++) {
			Waypoints [i] = Waypoint.GetChild (i).position;
		}
		// MoveTo and t both start at the current position, so Update pulls the object nowhere
		// before Walking picks its first target.
		MoveTo = tt.position;
		t = MoveTo;
		StartCoroutine (Walking ());
	}
	public void StartGame(){
		GetComponent<Collider> ().isTrigger = false;
		MoveTo = tt.position;
		e.enabled = false;
		o.enabled = false;
	}
	void NewDirection(){
		t = GetDirectionPoint ();
	}

	IEnumerator Walking(){
		yield return new WaitForSeconds (1.5f);
		while (true) {
			t = GetDirectionPoint ();
			yield return new WaitForSeconds (Random.Range (1.5f, 3f));
		}
	}

	Vector3 MoveTo;
	Vector3 t;
	Vector3 lastPos;
	void Update () {
		
		// Using Time.deltaTime as the lerp factor closes that fraction of the remaining gap each
		// frame, so the motion slows as MoveTo nears t.
		MoveTo = Vector3.Lerp (MoveTo, t, Time.deltaTime);
		p.SetTo (MoveTo);
	}
	Vector3 GetDirectionPoint(){
		ArrayList temp = new ArrayList ();
		for (int i = 0; i < Waypoints.Length; i++) {
			float tempDist = Vector3.Distance (tt.position, Waypoints[i]);
			// Candidates must be between 2 and 5 units away and must differ from the previous
			// pick.
			if (tempDist < 5f && tempDist > 2f && Waypoints[i] != lastPos)
				temp.Add (Waypoints[i]);
			
		}
		// Keeps the last pick when no waypoint qualifies.
		if (temp.Count == 0)
			return lastPos;
		lastPos = (Vector3)temp [Random.Range (0, temp.Count)];
		return lastPos;
	}
}
