/*
 * Counts the player's colliders inside this trigger. While the pad is on, the first one entering
 * shows triggeredGfx and calls JumpPadEntered, and the last one leaving hides it and calls
 * JumpPadLeaved. TurnOn and TurnOff swap the plain renderer for turnedOnGfx and replay enter or
 * leave for a player already inside.
 */
using UnityEngine;

public class JumpPad : MonoBehaviour 
{
    public bool startOn = false;
    public GameObject triggeredGfx;
    public GameObject turnedOnGfx;
    
    private int playerCollidersInside = 0;
    private bool isOn = false;

	// Use this for initialization
	void Start () {
        if (startOn)
            TurnOn();
	}
	
	// Update is called once per frame
	void Update () {
	}

    void UpdateState()
    {
        if (!isOn)
            return;

        // Only the step from 0 to 1 counts as an entry, so a second collider (count 2) does not
        // call PlayerEnter again.
        if (playerCollidersInside == 1)
            PlayerEnter();
        else if (playerCollidersInside == 0)
            PlayerLeave();
    }

    void PlayerEnter()
    {
        triggeredGfx.active = true;
        Globals.player.GetComponent<MyCharacterController>().JumpPadEntered();
    }

    void PlayerLeave()
    {
        triggeredGfx.active = false;
        Globals.player.GetComponent<MyCharacterController>().JumpPadLeaved();
    }

    public void TurnOn()
    {
        renderer.enabled = false;
        turnedOnGfx.active = true;
        isOn = true;

        // The count is kept while the pad is off, so a player already standing on it is entered at
        // once.
        if (playerCollidersInside > 0)
            PlayerEnter();
    }

    public void TurnOff()
    {
        renderer.enabled = true;
        turnedOnGfx.active = false;
        isOn = false;

        if (playerCollidersInside > 0)
            PlayerLeave();
    }
    
    void OnTriggerEnter(Collider collider)
    {
        if (collider.attachedRigidbody && collider.attachedRigidbody.GetComponent<MyCharacterController>())
        {
            playerCollidersInside++;
            UpdateState();
        }            
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.attachedRigidbody && collider.attachedRigidbody.GetComponent<MyCharacterController>())
        {
            playerCollidersInside--;
            // Only the last collider leaving counts; dropping from 2 to 1 is no new entry.
            if (playerCollidersInside == 0)
                UpdateState();
        }
    }
}
