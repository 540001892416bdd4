/*
 * Fades a white hint on this renderer by distance to the player: alpha is fromColor minus a tenth
 * of the distance. With fromColor 0.9, alpha is 0.9 next to the player and reaches zero at 9
 * units. On the player's death, if the player's collider is still enabled, fromColor drops by 0.65
 * per second, fading the hint out.
 */
using UnityEngine;
using System.Collections;

public class Instructions : MonoBehaviour
{
    private Renderer r;
    private Color c;
    public float fromColor = 0.9f;
    Transform player;

    private void OnEnable()
    {
        Player.died += stop;
    }
    private void OnDisable()
    {
        Player.died -= stop;
    }
    IEnumerator hide()
    {
        while (fromColor > 0)
        {
            fromColor -= Time.deltaTime * 0.65f;
            yield return null;
        }
    }
    private void stop()
    {
        if (player.GetComponent<Collider>().enabled)
            StartCoroutine(hide());
    }

    void Start()
    {
        r = GetComponent<Renderer>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        // The 0.75 alpha is replaced in every Update.
        c = new Color(Color.white.r, Color.white.g, Color.white.b, 0.75f);
    }

    // Update is called once per frame
    void Update()
    {
        c.a = (fromColor - Vector3.Distance(transform.position, player.position) * 0.1f);
        r.material.color = c;

    }
}
