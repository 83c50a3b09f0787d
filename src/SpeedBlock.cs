/*
 * A platform that toggles between active and inactive on each beat of its BeatListener. It shows
 * the active state by switching its material between the starting color and green. A success sound
 * plays when it turns active, if the camera is near enough. Collisions with any collider whose
 * rigidbody carries MyCharacterController are reported to the player's SpeedBoostManager along
 * with this block. IsActive exposes the current state.
 */
using UnityEngine;

public class SpeedBlock : MonoBehaviour
{
    public float speedScale = 2.25f;
    public float accelScale = 1.5f;
    public float jumpScale = 1.15f;
    public bool startActive;
    public GameObject jumpSoundSuccessPrefab;

    /// <summary>
    /// Entries minus exits of player colliders.
    /// </summary>
    int playerCollidersInside = 0;
    Color startColor;
    Color beatColor;
    float activeTimer;
    AudioSource jumpSoundSuccess;
    bool isActive = false;

    bool speedBoostSet = false;
    float oldMovementSpeed;

	void Awake ()
    {
       
    }

	void Start ()
    {
        if (this.GetComponent<BeatListener>())
        {
            this.GetComponent<BeatListener>().onBeat += OnBeat;
        }

        // The sound object is parented at the block's position so the AudioSource plays from
        // there.
        if (this.jumpSoundSuccessPrefab)
        {
            GameObject tempObj = Instantiate(jumpSoundSuccessPrefab) as GameObject;
            tempObj.transform.parent = this.transform;
            tempObj.transform.position = this.transform.position;
            jumpSoundSuccess = tempObj.audio;
        }

        startColor = this.renderer.material.color;
        beatColor = Color.green;
        // A block that starts active shows green at once, and its first beat turns it off.
        if (this.startActive)
        {
            this.isActive = startActive;
            renderer.material.color = beatColor;
        }
	}

    void PlaySound(AudioSource source)
    {
        // Plays only within maxDistance plus 15 units of the main camera. For example, a
        // maxDistance of 20 allows 35 units.
        Vector3 diff = Camera.mainCamera.transform.position - this.transform.position;

        float l = diff.magnitude;

        if (l < (source.maxDistance + 15f))
        {
            source.Play();
        }
    }

    public bool IsActive()
    {
        return this.isActive;
    }

    void OnBeat()
    {
        // Each beat flips the state, so the block is active on every other beat.
        if (!this.isActive)
        {
            isActive = true;
            renderer.material.color = beatColor;
            if (this.jumpSoundSuccess)
            {
                PlaySound(jumpSoundSuccess);
            }
        }
        else
        {
            isActive = false;
            renderer.material.color = startColor;
        }
        
    }
	
	// Update is called once per frame
	void Update ()
    {
	}

    void FixedUpdate()
    {
        
    }

    void OnCollisionEnter(Collision coll)
    {
        // A player with several colliders triggers EnterSpeedBlock once per collider.
        if(coll.collider.attachedRigidbody && coll.collider.attachedRigidbody.GetComponent<MyCharacterController>())
        {
            ++playerCollidersInside;
            Globals.player.GetComponent<SpeedBoostManager>().EnterSpeedBlock(this);
        }
    }

    void OnCollisionExit(Collision coll)
    {
        if (coll.collider.attachedRigidbody && coll.collider.attachedRigidbody.GetComponent<MyCharacterController>())
        {
            --playerCollidersInside;
            Globals.player.GetComponent<SpeedBoostManager>().ExitSpeedBlock(this);
        }
    }
}
