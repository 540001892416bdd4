/*
 * Builds a small scene by hand: a player ball, a trigger key at x = 3, an exit whose collider
 * starts disabled, and a projector beam parented to the exit. It then rolls the ball into the key
 * and expects the exit to open, the beam to widen and the key to be gone.
 */
using UnityEngine;
using Xunit;

public class DoorTests : GameTest
{
    [Fact]
    public void TouchingTheKeyOpensTheExitDoor()
    {
        Collider door = null;
        Projector light = null;
        GameObject player = null;
        Engine.Build(() =>
        {
            player = new GameObject("Player", typeof(SphereCollider), typeof(Rigidbody));
            player.tag = "Player";
            GameObject key = new GameObject("Key", typeof(BoxCollider), typeof(Key));
            key.transform.position = new Vector3(3, 0, 0);
            key.GetComponent<BoxCollider>().isTrigger = true;
            GameObject exit = new GameObject("Exit", typeof(BoxCollider), typeof(ExitDoor));
            exit.tag = "Exit";
            exit.transform.position = new Vector3(0, 0, 10);
            door = exit.GetComponent<BoxCollider>();
            // The door collider starts disabled and the beam starts closed, so the asserts below
            // can only pass if touching the key changed them.
            door.enabled = false;
            GameObject beam = new GameObject("Beam", typeof(Projector));
            beam.transform.parent = exit.transform;
            light = beam.GetComponent<Projector>();
            light.fieldOfView = 0;
        });
        Engine.Frame();
        // At 3 units per second the ball reaches the key at x = 3 in about one second, well inside
        // the two seconds run.
        player.GetComponent<Rigidbody>().velocity = new Vector3(3, 0, 0);
        Engine.Run(2);
        Assert.True(door.enabled);
        Assert.True(light.fieldOfView >= 28);
        Assert.Null(GameObject.Find("Key"));
    }
}
