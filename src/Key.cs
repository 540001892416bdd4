/*
 * On contact with a Player-tagged collider, opens the door on the Exit-tagged ExitDoor and
 * destroys this key.
 */
using UnityEngine;

public class Key : MonoBehaviour {
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            GameObject.FindGameObjectWithTag("Exit").GetComponent<ExitDoor>().OpenDoor();
            Destroy(gameObject);
        }
    }
}
