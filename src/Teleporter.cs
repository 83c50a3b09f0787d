/*
 * Moves the player to the target's position as soon as a collider whose rigidbody belongs to the
 * player enters this trigger.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour 
{
    public Transform target;

	// Use this for initialization
	void Start () {
	
	}


    void DoTeleport()
    {
        Globals.player.transform.position = target.transform.position;
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.attachedRigidbody != null && coll.attachedRigidbody.gameObject == Globals.player)
        {
            DoTeleport();
        }
    }
}
