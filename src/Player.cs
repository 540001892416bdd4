/*
 * Moves a rigidbody ball toward a target point `to` and handles its death and level exit. The
 * target is set by keyboard, by mouse, or by another script through SetTo. Update turns the
 * distance to `to` into a clamped speed, and FixedUpdate eases the velocity toward that speed in
 * the target's direction. Collisions with enemies or spikes, and KillByLaser, start die; success
 * starts LevelEnd. Both clear alive, raise the static died event and finally report to the
 * GameManager if one was found. Control runs only when a GameManager exists, so without one the
 * ball goes only where SetTo sends it.
 */
using UnityEngine;
using System.Collections;

public class Player : MonoBehaviour {
	GameManager gm;
	public GameObject particles;
	public Light l;
	public delegate void dead();
	public static event dead died;
	public static int ChoosenColor = 0;
	public float speed = 7.5f;
	void Awake(){
		// The ball's speed depends on the enemy speed chosen in the menu: 3.5 gives 10, 5.5 gives
		// 5, and anything else gives 7.5.
		if (Menu.EnemySpeed == 3.5f)
			speed = 10f;
		else if (Menu.EnemySpeed == 5.5f)
			speed = 5f;
		else
			speed = 7.5f;
	}

	bool followMouse;
	ParticleSystem.EmissionModule e;
	public ParticleSystem PTrail;
	public Material EcoTailMat;
	public Material TailMat;
	void Start () {
		alive = true;
		playerTransform = transform;
		to = playerTransform.position;
		r = GetComponent<Rigidbody> ();
		e = PTrail.emission;
		EcoMode(Menu.DisableEffects);
		if (GameObject.FindGameObjectWithTag ("GameManager") != null) {
			gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
			StartCoroutine (Control ());
		}
	}
	NavMeshAgent a;
	Rigidbody r;
	float destanation;
	/// <summary>
	/// alive is false until Start runs, so this guard skips touching playerTransform and r before
	/// they are cached.
	/// </summary>
	void OnEnable(){
		if (alive) {
			to = playerTransform.position;
			r.velocity = Vector3.zero;
		}
	

	}
	void OnDisable(){
		if (alive) {
			to = playerTransform.position;
			r.velocity = Vector3.zero;
		}
	}
	public void success(){
		GetComponent<Collider> ().enabled = false;
		StartCoroutine (LevelEnd ());
	
	}
	public void KillByLaser(){
		if (alive)
			StartCoroutine (die(true));
	}
	bool alive;
	Transform playerTransform;
	IEnumerator LevelEnd(){
		if (alive) {
			alive = false;
			if (died != null)
				died ();
			r.isKinematic = true;
			Transform temp = GameObject.FindGameObjectWithTag ("Exit").transform;
			Vector3 TempP = new Vector3 (temp.position.x, playerTransform.position.y, temp.position.z);
			float tf = 0;
			while (tf < 0.7f) {
				playerTransform.position = Vector3.Lerp (playerTransform.position, TempP, 5 * Time.deltaTime);
				tf += Time.deltaTime;
				yield return null;
			}
			e.enabled = false;
			if (gm != null)
				gm.Success ();
		}
	}
	/// <summary>
	/// ColorId is stored statically so that EcoMode can reapply the same choice later. The trail
	/// gradient runs from white to the new colour while alpha fades to zero, and it is rebuilt only
	/// when the light's colour actually changes.
	/// </summary>
	public void ChangeColor(int ColorId){
		ChoosenColor = ColorId;
		Color newColor = Color.white;
		switch(ColorId){
		case -2:
			newColor = new Color (1f, 1f, 0.4f);
			break;
		case -1:
			newColor = new Color (1f, 1f, 0.6f);
			break;
		case 0:
			newColor = Color.white;
			break;
		case 1:
			newColor = Color.cyan;
			break;
		case 2:
			newColor = Color.magenta;
			break;
		default:
			newColor = Color.white;
			break;
		}
		if (newColor != l.color) {
			ParticleSystem.ColorOverLifetimeModule col = PTrail.colorOverLifetime;
			Gradient gr = new Gradient();
			gr.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(newColor, 1f) }, new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) });
			col.color = new ParticleSystem.MinMaxGradient(gr);
			l.color = newColor;
		}
	
	}
	public void EcoMode(bool active){
		if (active) {
			PTrail.startSize = 1.4f;
			PTrail.GetComponent<Renderer> ().material = EcoTailMat;
		
		} else {
			PTrail.startSize = 1.1f ;
			PTrail.GetComponent<Renderer> ().material = TailMat;
		}
		ChangeColor (ChoosenColor);
	
	}
	void OnCollisionEnter(Collision collision) {
		if (alive) {
			if (collision.collider.tag == "Enemy") {
				StartCoroutine (die (false));
			
			} else if (collision.collider.tag == "Spike") {
				StartCoroutine (die (true));
			}
		}
	}
	IEnumerator die(bool boom){
		alive = false;
		if (died != null)
			died ();
		if (boom) {
			e.enabled = false;
			Instantiate (particles, playerTransform.position, particles.transform.rotation);
			GetComponent<SphereCollider> ().enabled = false;
			r.isKinematic = true;
		} else
			r.drag = 1;
		// The light fades at 30 range units per second while velocity is damped; for example, a
		// range of 15 takes half a second to reach zero.
		while (l.range > 0) {
			r.velocity = Vector3.Lerp (r.velocity, Vector3.zero, 3 * Time.deltaTime);
			l.range -= 30 * Time.deltaTime;
			yield return null;
		}
		e.enabled = false;
		yield return new WaitForSeconds (0.5f);
		if (gm != null)
			gm.Fail ();
	}
	/// <summary>
	/// Velocity steers toward the target direction scaled by destanation, closing speed times the
	/// step of the gap each physics step. With speed 7.5 and a 0.02 step, that is 15 percent per
	/// step.
	/// </summary>
	void FixedUpdate(){
		if (alive)
		r.velocity = Vector3.Lerp (r.velocity, (to - playerTransform.position).normalized*destanation, Time.deltaTime*speed);
	}
	public void SetTo(Vector3 newTo){
		to = newTo;
	}
	Vector3 to;

	IEnumerator Control(){
		yield return new WaitForSeconds (0.5f);
		while (alive) {
			if (Input.GetAxis ("Horizontal") != 0 || Input.GetAxis ("Vertical") != 0) {
				// Keyboard input places the target up to 5 units from the ball on each axis, at
				// height zero.
				to = new Vector3 (playerTransform.position.x + Input.GetAxis ("Horizontal") * 5, 0, playerTransform.position.z + Input.GetAxis ("Vertical") * 5);
				
			}
			if (Input.GetMouseButtonDown (1)) {
				// A right click toggles cursor following, so the left button need not be held.
				followMouse = !followMouse;
			}
			if (Input.GetMouseButton (0) || followMouse) {
				to = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				to = new Vector3(to.x, 0, to.z);
			}
			yield return null;
		}

	}
	void Update(){
		// The distance becomes the speed factor: it is capped at 4 and raised by 1 when between
		// 0.5 and 3. So a distance of 2 gives 3, while 0.3 stays 0.3.
		destanation = Vector3.Distance (playerTransform.position, to);
		if (destanation > 4)
			destanation = 4;
		else if (destanation < 3 && destanation > 0.5f)
			destanation += 1;
	}

}
