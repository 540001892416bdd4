/*
 * Drives a NavMesh enemy that chases the player while it has line of sight and wanders otherwise.
 * Each Update casts a 6-unit ray toward the player. While the ray hits the player, enemySee builds
 * up; after 0.3 s agression also grows and a chase speed is set. Losing sight decays both values,
 * and every 2 s the enemy picks a short random step. Player.died stops the chase, and touching a
 * spike calls die.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class Enemy : MonoBehaviour {
	NavMeshAgent a;
	Transform t, thisTransform;
	public GameObject particles;
	bool alive = true, follow = true;
	public bool Walking = true;
	float StartAccel, enemySee, toSpeed, agression, wt;
	float speed = 4.5f;
	Ray r;
	RaycastHit rh;
	/// <summary>
	/// Eight candidate wander offsets, each 2 units along an axis or diagonal in the ground plane.
	/// </summary>
	Vector3[] vectors = {
		new Vector3(2,0,0),
		new Vector3(-2,0,0),
		new Vector3(0,0,2),
		new Vector3(0,0,-2),
		new Vector3(2,0,-2),
		new Vector3(2,0,2),
		new Vector3(-2,0,2),
		new Vector3(-2,0,-2),
	};
	/// <summary>
	/// Subscribed to Player.died only while enabled. It stops the chase, but wandering goes on
	/// because Walking is true.
	/// </summary>
	void stop(){
		follow = false;
		Walking = true;
	}
	void OnEnable(){
		Player.died += stop;
	}
	void OnDisable(){
		Player.died -= stop;
	}
	/// <summary>
	/// The alive guard makes repeated calls harmless. The child ParticleSystem is detached and its
	/// emission stopped before deactivation, so the particles it has already emitted are not
	/// switched off with the enemy.
	/// </summary>
	public void die(){
		if(alive){
			alive = false;
			ParticleSystem w = GetComponentInChildren<ParticleSystem> ();
			Instantiate (particles, transform.position, particles.transform.rotation);
			w.transform.parent = null;
			ParticleSystem.EmissionModule em = w.emission;
			em.enabled = false;
			gameObject.SetActive (false);
		}
	}

	void OnCollisionEnter(Collision collision){
		if (collision.collider.tag == "Spike") {
			die ();
		}
	}
	void Start () {
		a = GetComponent<NavMeshAgent> ();
		t = GameObject.FindGameObjectWithTag ("Player").transform;
		thisTransform = transform;
		StartAccel = a.acceleration;
		speed = Menu.EnemySpeed;
	}

	void Update () {
		r = new Ray (thisTransform.position, t.position - thisTransform.position);
		if (Physics.Raycast (r, out rh, 6)) {
			if (follow && rh.collider.tag == "Player") {
				enemySee += Time.deltaTime;
				if (enemySee > 0.3f) {
					a.acceleration = StartAccel;
					a.SetDestination (t.position);
					if (agression < 2) {
						agression += enemySee * Time.deltaTime;
					}
					// Speed grows as the player gets closer. With speed 4.5, distance 3 and
					// agression 0.5, toSpeed is 4.5/3 + 0.5 = 2.
					toSpeed = speed / Vector3.Distance (thisTransform.position, t.position) + agression;
					a.speed = Mathf.Lerp (a.speed, toSpeed, Time.deltaTime*(agression + 8));
				}
				wt = 0;
			} else {
				if (enemySee > 0) {
					enemySee -= Time.deltaTime;
				}
				if (agression> 0) {
					agression -= Time.deltaTime * 0.5f;
				}
				wt += Time.deltaTime;
				// Wander step: low acceleration and speed 0.25 toward a nearby offset. Resetting
				// enemySee means sight has to build up from zero again.
				if (wt > 2 && Walking) {
					a.acceleration = 1;
					a.speed = 0.25f;
					a.SetDestination (thisTransform.position + GetWaitingPosition ());
					wt = 0;
					enemySee = 0;
				}
			}
		} else {
			if (enemySee > 0) {
				enemySee -= Time.deltaTime;
			}
			if (agression> 0) {
				agression -= Time.deltaTime * 0.5f;
			}
			wt += Time.deltaTime;
			if (wt > 2 && Walking) {
				a.acceleration = 1;
				a.speed = 0.25f;
				a.SetDestination (thisTransform.position + GetWaitingPosition ());
				wt = 0;
				enemySee = 0;
			}
		}
	}

	/// <summary>
	/// Keeps the offsets with no collider within 1 unit in their direction and picks one of them at
	/// random. If every direction is blocked, it picks from all eight.
	/// </summary>
	Vector3 GetWaitingPosition(){
		System.Collections.ArrayList div = new System.Collections.ArrayList();
		for(int i = 0; i <vectors.Length; i ++){
			if (!Physics.Raycast (thisTransform.position, vectors[i], 1)) {
				div.Add(i);
			}
		}
		if (div.Count > 0) {
			return vectors [(int)div [UnityEngine.Random.Range (0, div.Count)]];
		} else {
			return vectors [UnityEngine.Random.Range (0, vectors.Length)];
		}

	}
}
