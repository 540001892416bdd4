/*
 * Draws a reflecting beam along this object's forward direction every LateUpdate while active,
 * killing a Player or Enemy it hits. ChangeState queues a toggle: Changing waits until no fade is
 * running, then Dis shrinks the width from 0.1 to 0 over about 0.1 s, or En grows it back. active
 * flips only when the fade finishes, so a fading-out beam still kills.
 */
using UnityEngine;
using System.Collections;

public class Laser : MonoBehaviour {
    private LineRenderer laserRenderer;
    public int laserDistance = 100;
    public int laserLimit = 10;
    public bool active = true;
    private Vector3 Direction;
    private Vector3 Point;
    private bool disabling;
    private bool enabling;

    IEnumerator Dis()
    {
        disabling = true;
        float sw = 0.1f;
        // Each fade also stops early if the opposite flag is set, then jumps straight to its final
        // width.
        while (sw > 0 && !enabling)
        {
            laserRenderer.SetWidth(sw, sw);
            sw -= Time.deltaTime;
            yield return null;
        }
        laserRenderer.SetWidth(0, 0);
        active = false;
        disabling = false;
    }
    IEnumerator En()
    {
        enabling = true;
        float sw = 0;
        while (sw < 0.1f && !disabling)
        {
            laserRenderer.SetWidth(sw, sw);
            sw += Time.deltaTime;
            yield return null;
        }
        laserRenderer.SetWidth(0.1f, 0.1f);
        active = true;
        enabling = false;
    }
    IEnumerator Changing()
    {
        while (enabling || disabling)
        {
            yield return null;
        }
        if (active)
        {
            StartCoroutine(Dis());
        }
        else
        {
            StartCoroutine(En());
        }
    }
    public void ChangeState()
    {
        StartCoroutine(Changing());
    }

    void DrawLaser()
    {
        // reflections counts drawn segments; once it passes laserLimit the trace stops, so the
        // default 10 allows at most 10 segments.
        int reflections = 1;
        int vc = 1;
        bool draw = true;

        Vector3 direction = transform.forward;
        Vector3 pos = transform.position;

        laserRenderer.SetVertexCount(1);
        laserRenderer.SetPosition(0, transform.position);

        while (draw)
        {
            RaycastHit hit;
            if (Physics.Raycast(pos, direction, out hit, laserDistance))
            {
                if (hit.collider.tag == "Player")
                {
                    hit.collider.gameObject.GetComponent<Player>().KillByLaser();
                    draw = false;
                }
                if (hit.collider.tag == "Enemy")
                {
                    hit.collider.gameObject.GetComponent<Enemy>().die();
                    draw = false;
                }
                reflections++;
                // Each hit appends three vertices: one 0.01 units short of the hit point back
                // toward the previous point, then the hit point twice.
                vc += 3;
                laserRenderer.SetVertexCount(vc);
                laserRenderer.SetPosition(vc - 3, Vector3.MoveTowards(hit.point, pos, 0.01f));
                laserRenderer.SetPosition(vc - 2, hit.point);
                laserRenderer.SetPosition(vc - 1, hit.point);
                pos = hit.point;
                Vector3 dc = direction;
                direction = Vector3.Reflect(direction, hit.normal);
                // The trace ends on an exact head-on bounce or on a Level or Spike collider. A
                // Player or Enemy hit ends it too, after its point is drawn.
                if (direction == -dc || hit.collider.tag == "Level" || hit.collider.tag == "Spike")
                {
                    draw = false;
                }
            }
            else
            {
                reflections++;
                vc++;
                laserRenderer.SetVertexCount(vc);
                // A miss extends the line laserDistance units along the current direction and
                // finishes the trace.
                laserRenderer.SetPosition(vc - 1, pos + direction.normalized * laserDistance);
                draw = false;
            }
            if (reflections > laserLimit)
            {
                draw = false;
            }
        }
    }

    void Start()
    {
        laserRenderer = GetComponent<LineRenderer>();
        
    }

    void LateUpdate()
    {
        // Inactive lasers skip drawing, keeping the last vertices at width 0.
        if (active)
            DrawLaser();
    }
}
