/*
 * Moves the object back and forth between its starting local position and ToPosition, either at
 * constant speed with MoveTowards or easing with Lerp, and turns around once within 0.1 units of
 * the current end.
 */
using UnityEngine;

public class LocalMovement : MonoBehaviour {

    public float speed = 3f;
    public Vector3 ToPosition;
    public bool smooth;
    void Start () {
        StartPosition = transform.localPosition;
        // Keeps x and z from the inspector but takes y from the object's local position at start.
        ToPosition = new Vector3(ToPosition.x, transform.localPosition.y, ToPosition.z);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(ToPosition,0.5f);
    }

    bool negativemovement;
    Vector3 StartPosition;

	/// <summary>
	/// With smooth on, each frame covers deltaTime times speed of the remaining gap, about 5% at
	/// speed 3 and 60 fps, so it slows near the end and depends on the 0.1 threshold to turn
	/// around.
	/// </summary>
	void Update () {
	    if (!negativemovement){
            if (Vector3.Distance(transform.localPosition, ToPosition) > 0.1f)
            {
                if (smooth) transform.localPosition = Vector3.Lerp(transform.localPosition, ToPosition, Time.deltaTime * speed);
                else transform.localPosition = Vector3.MoveTowards(transform.localPosition, ToPosition, Time.deltaTime * speed);
            }else
            {
                negativemovement = true;
            }
        }else
        {
            if (Vector3.Distance(transform.localPosition, StartPosition) > 0.1f)
            {
                if (smooth) transform.localPosition = Vector3.Lerp(transform.localPosition, StartPosition, Time.deltaTime * speed);
                else transform.localPosition = Vector3.MoveTowards(transform.localPosition, StartPosition, Time.deltaTime * speed);
            }
            else
            {
                negativemovement = false;
            }
        }
	}
}
