/*
 * A shield pickup made of particles: when enabled it raises its emission rate toward 150, and when
 * the player touches it, it attaches to the player, enables its NavMeshObstacle and makes the
 * player's collider a trigger. Its shape radius grows to 1, stays for 5.5 to 7 seconds, then
 * shrinks, and the object destroys itself. The static activeFields counts the shields in use, so
 * the player's collider turns solid again only when the last shield ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LightShield : MonoBehaviour {

    NavMeshObstacle o;
    ParticleSystem p;
    ParticleSystem.ShapeModule s;
    ParticleSystem.EmissionModule e;
    public static int activeFields = 0;

	// Awake, so the modules are set before OnEnable starts the emission ramp.
	void Awake () {
        p = GetComponent<ParticleSystem>();
        o = GetComponent<NavMeshObstacle>();
        s = p.shape;
        e = p.emission;
    }

    void OnEnable() {
        StartCoroutine(Enable());
    }

    /// <summary>
    /// Adds 75 per second to the rate, so going from 0 to 150 takes about two seconds; the module
    /// structs write through to the particle system.
    /// </summary>
    IEnumerator Enable()
    {
        while(e.rate.constantMax<150)
        {
            e.rate = new ParticleSystem.MinMaxCurve(e.rate.constantMax + Time.deltaTime * 75f);
            yield return null;
        }
    }

    /// <summary>
    /// The shield's own collider is turned off so it cannot be triggered again while attached.
    /// </summary>
    IEnumerator Activate()
    {
        o.enabled = true;
        transform.parent.GetComponent<Collider>().isTrigger = true;
        GetComponent<Collider>().enabled = false;
        activeFields++;
        while (s.radius < 1)
        {
            s.radius += Time.deltaTime;
            yield return null;
        }
        StartCoroutine(Diactivate());
    }

    IEnumerator Diactivate()
    {
        yield return new WaitForSeconds(Random.Range(5.5f,7f));
        while (s.radius >0.1f)
        {
            s.radius -= Time.deltaTime;
            yield return null;
        }
        activeFields--;
        // Only the last active shield turns the player's collider back to solid.
        if(activeFields == 0)transform.parent.GetComponent<Collider>().isTrigger = false;
        Destroy(gameObject);
    }

    /// <summary>
    /// Parents the shield to the player at the player's origin so it moves with them.
    /// </summary>
    void OnTriggerEnter(Collider c)
    {
        if(c.tag == "Player")
        {
            transform.parent = c.transform;
            transform.localPosition = Vector3.zero;
            StartCoroutine(Activate());
        }
    }
}
