/*
 * A pressure plate. Whenever a collider tagged Player, Enemy or Box enters the trigger, it starts
 * a there-and-back move for every entry in objects and a one-way turn for every entry in rot. The
 * lasers are toggled only when the number of tagged colliders inside changes from 0 to 1 or from 1
 * to 0. Each entry's IsMoving flag turns a repeat press during a running motion into a no-op, so
 * overlapping presses do not stack offsets. Leaving the trigger only updates the count and the
 * lasers, because moves return on their own timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class FloorButton : MonoBehaviour
{
    /// <summary>
    /// Settings for one object pushed distantion units along world X when axisX is true, otherwise
    /// along world Z. It is held there for waiting seconds and then brought back to where it
    /// started.
    /// </summary>
    [Serializable]
    public class MovebleObject
    {
        public Transform obj;
        public bool axisX;
        public float distantion;
        public bool smooth;
        public float speed;
        public float waiting;
        [HideInInspector]
        public bool IsMoving;
    }
    /// <summary>
    /// Settings for one object turned about world Y by angle degrees, subtracted when left is true.
    /// The turn is never undone.
    /// </summary>
    [Serializable]
    public class RotatableObkects
    {
        public Transform obj;
        public bool left;
        public float angle;
        public bool smooth;
        public float speed;
        [HideInInspector]
        public bool IsMoving;
    }
    /// <summary>
    /// Number of tagged colliders currently inside the trigger. Example: Player enters (count 1,
    /// lasers flip), Box enters (count 2, no flip), and both must leave before the lasers flip
    /// back.
    /// </summary>
    int GameobjectsInTrigger;
    public MovebleObject[] objects = new MovebleObject[1];
    public RotatableObkects[] rot = new RotatableObkects[0];
    public Laser[] lasers = new Laser[0];

    IEnumerator Move(MovebleObject o)
    {
        if (o.IsMoving)
            yield break;
        o.IsMoving = true;
        bool pileActive = false;
        // An enabled PileMove is switched off for the whole trip, and pileActive records that this
        // coroutine did it, so only that case re-enables it at the end.
        PileMove pm = o.obj.GetComponent<PileMove>();
        if (pm != null && pm.enabled)
        {
            pm.enabled = false;
            pileActive = true;
        }
        Vector3 start = o.obj.position;
        Vector3 to;
        if (o.axisX)
        {
            to = new Vector3(o.obj.position.x + o.distantion, o.obj.position.y, o.obj.position.z);
        }
        else
        {
            to = new Vector3(o.obj.position.x, o.obj.position.y, o.obj.position.z + o.distantion);
        }
        // With smooth, Lerp covers a fraction deltaTime*speed of the remaining gap each frame,
        // slowing near the target until the 0.1 threshold ends the loop. Otherwise MoveTowards
        // advances a fixed speed units per second. Example: speed 2 at 50 fps closes 4% of the gap
        // per frame when smooth, and 0.04 units per frame when not.
        while (Vector3.Distance(o.obj.position, to) > 0.1f)
        {
            if (o.smooth)
                o.obj.position = Vector3.Lerp(o.obj.position, to, Time.deltaTime * o.speed);
            else
                o.obj.position = Vector3.MoveTowards(o.obj.position, to, Time.deltaTime * o.speed);
            yield return null;
        }
        yield return new WaitForSeconds(o.waiting);
        to = start;
        // The way back uses a tighter 0.05 threshold and then snaps exactly onto start, so the
        // resting position stays exact over repeated presses.
        while (Vector3.Distance(o.obj.position, to) > 0.05f)
        {
            if (o.smooth)
                o.obj.position = Vector3.Lerp(o.obj.position, to, Time.deltaTime * o.speed);
            else
                o.obj.position = Vector3.MoveTowards(o.obj.position, to, Time.deltaTime * o.speed);
            yield return null;
        }
        o.obj.position = to;
        if (pileActive)
            pm.enabled = true;
        o.IsMoving = false;
    }

    IEnumerator Rotate(RotatableObkects o)
    {
        if (o.IsMoving)
            yield break;
        o.IsMoving = true;
        // The target comes from the current Euler angles, so each press adds another angle on top
        // of wherever the previous turn ended.
        Vector3 r = o.obj.eulerAngles;
        Quaternion to;
        if (o.left)
        {
            to = Quaternion.Euler(new Vector3(r.x, r.y - o.angle, r.z));
        }
        else
        {
            to = Quaternion.Euler(new Vector3(r.x, r.y + o.angle, r.z));
        }
        while (Quaternion.Angle(o.obj.rotation, to) > 0.1f)
        {
            if (o.smooth)
                o.obj.rotation = Quaternion.Lerp(o.obj.rotation, to, Time.deltaTime * o.speed);
            else
                o.obj.rotation = Quaternion.RotateTowards(o.obj.rotation, to, Time.deltaTime * o.speed);
            yield return null;
        }
        o.obj.rotation = to;
        o.IsMoving = false;
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.tag == "Player" || c.tag == "Enemy" || c.tag == "Box")
        {
            GameobjectsInTrigger++;
            // Moves and turns below start on every tagged entry, not just the first; only the
            // laser toggle is gated by the count.
            if (GameobjectsInTrigger == 1)
                for (int a = 0; a < lasers.Length; a++)
                {
                    lasers[a].ChangeState();
                }
            for (int i = 0; i < objects.Length; i++)
            {
                StartCoroutine(Move(objects[i]));
            }
            for (int i = 0; i < rot.Length; i++)
            {
                StartCoroutine(Rotate(rot[i]));
            }
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (c.tag == "Player" || c.tag == "Enemy" || c.tag == "Box")
        {
            GameobjectsInTrigger--;
            if (GameobjectsInTrigger == 0)
                for (int a = 0; a < lasers.Length; a++)
                {
                    lasers[a].ChangeState();
                }
        }
    }
}
