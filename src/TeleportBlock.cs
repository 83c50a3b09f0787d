/*
 * A pad that, on a beat of its own listener, teleports a player standing on it to target.
 * StartTeleport hides and pauses the player, shows moverObject on the pad and points the camera at
 * the helper camTarget. FixedUpdate then slides both toward target at the speed that covers the
 * distance in moveTime. Arrival is set by global beats instead: beatCounter starts at
 * moveBeatCount and drops on each beat master beat. At zero, EndTeleport places the player at
 * target, restores it and returns the camera. Update flashes the pad white on each of its own
 * beats.
 */
using UnityEngine;

public class TeleportBlock : MonoBehaviour
{
    public GameObject moverObject;
    public GameObject target;
    public float moveTime = 2f;
    public int moveBeatCount = 17;
    public GameObject teleportBeatSoundPrefab;
    public GameObject teleportStartSoundPrefab;
    
    /// <summary>
    /// Entries minus exits of player colliders. A count above zero means the player touches the
    /// pad.
    /// </summary>
    int playerCollidersInside = 0;
    Color startColor;
    Color beatColor;
    float beatColorTimer;
    MyCharacterController player;
    float timer;
    int beatCounter;
    bool teleportActive = false;
    float moveSpeed;
    AudioSource teleportBeatSound;
    AudioSource teleportStartSound;
    GameObject camTarget;

	// Use this for initialization
	void Start ()
    {
        if (this.GetComponent<BeatListener>())
        {
            this.GetComponent<BeatListener>().onBeat += OnBeat;
        }

        // When no teleport runs, beatCounter drifts below zero, so EndTeleport only fires after
        // StartTeleport resets the counter.
        Globals.beatMaster.onBeat += OnGlobalBeat;

        this.player = Globals.player.GetComponent<MyCharacterController>();
        startColor = this.renderer.material.color;
        beatColor = Color.white;
        this.moverObject.renderer.enabled = false;

        // Helper object the camera follows during a teleport, parented to the pad.
        this.camTarget = new GameObject();
        camTarget.transform.parent = this.transform;



        LineRenderer lineRend = this.gameObject.GetComponent<LineRenderer>();
        // The line between pad and target is drawn 5 units further along z.
        lineRend.SetPosition(0, this.transform.position+new Vector3(0f,0f,5f));
        lineRend.SetPosition(1, this.target.transform.position + new Vector3(0f, 0f, 5f));

        if (this.teleportStartSoundPrefab)
        {
            GameObject tempObj = Instantiate(teleportStartSoundPrefab) as GameObject;
            tempObj.transform.parent = this.transform;
            tempObj.transform.position = this.transform.position;
            teleportStartSound = tempObj.audio;
        }

        if (this.teleportBeatSoundPrefab)
        {
            GameObject tempObj = Instantiate(teleportBeatSoundPrefab) as GameObject;
            tempObj.transform.parent = this.transform;
            tempObj.transform.position = this.transform.position;
            teleportBeatSound = tempObj.audio;
        }
	}

    void PlaySound(AudioSource source)
    {
        Vector3 diff = Camera.mainCamera.transform.position - this.transform.position;

        float l = diff.magnitude;

        // Skips a missing source, and skips sounds farther than maxDistance plus 15 from the
        // camera.
        if (source && l < (source.maxDistance + 15f))
        {
            source.Play();
        }
    }

    void OnGlobalBeat(int index)
    {
         
        --this.beatCounter;

        

        if (this.beatCounter == 0)
        {
            EndTeleport();
        }
    }

    void EndTeleport()
    {
        player.transform.position = target.transform.position;
        player.SetAlpha(1f);
        player.ResumeLogic();
        Globals.Camera.GetComponent<CameraScript>().targetObject = Globals.player;
        this.teleportActive = false;

        this.moverObject.renderer.enabled=false;
    }

    void OnBeat()
    {
        TurnOn();
        
    }

    void TurnOn()
    {
        PlaySound(this.teleportBeatSound);
        // A teleport needs the player touching the pad, grounded, and no teleport already running.
        if (playerCollidersInside > 0 && player.IsOnGround() && !teleportActive)
        {
            StartTeleport();
        }
        beatColorTimer = 1f;
    }

    void StartTeleport()
    {
        player.SetAlpha(0f);
        player.PauseLogic();
        
        Vector3 startPos = this.transform.position;
        // Keeps the mover's own depth so only its x and y jump to the pad.
        startPos.z = this.moverObject.transform.position.z;
        this.moverObject.transform.position = startPos;


        camTarget.transform.position = player.transform.position;
        Globals.Camera.GetComponent<CameraScript>().targetObject = camTarget;

        // Example: 8 units with moveTime 2 gives 4 units per second. The player itself only
        // arrives after moveBeatCount global beats.
        this.moveSpeed = (this.moverObject.transform.position - this.target.transform.position).magnitude / this.moveTime;

        this.beatCounter = moveBeatCount;

        this.moverObject.renderer.enabled = true;

        this.teleportActive = true;

        PlaySound(this.teleportStartSound);
    }

    void FixedUpdate()
    {
        if (this.teleportActive)
        {
            Vector3 diffVec = target.transform.position - this.moverObject.transform.position;
            // The mover's depth is left out of its distance and kept fixed. camTarget moves in all
            // three axes.
            diffVec.z = 0f;
            float dist = diffVec.magnitude;

            float moveDist = moveSpeed * Time.deltaTime;
            // Clamping the step prevents overshooting the target.
            if (moveDist > dist)
            {
                moveDist = dist;
            }

            float startZ = moverObject.transform.position.z;
            Vector3 newPos = moverObject.transform.position + diffVec.normalized * moveDist;
            newPos.z = startZ;
            moverObject.transform.position = newPos;

            Vector3 diffVec2 = target.transform.position - this.camTarget.transform.position;
            float dist2 = diffVec2.magnitude;

            float moveDist2 = moveSpeed * Time.deltaTime;
            if (moveDist2 > dist2)
            {
                moveDist2 = dist2;
            }

            camTarget.transform.position = this.camTarget.transform.position + diffVec2.normalized * moveDist2;
        }
    }
  
	
	// Update is called once per frame
	void Update ()
    {
        // The timer keeps going negative, and Unity's Color.Lerp clamps the factor, so the colour
        // settles on startColor.
        beatColorTimer -= Time.deltaTime;
        Color tempColor = Color.Lerp(this.beatColor, this.startColor, 1f - beatColorTimer);
        this.renderer.material.color = tempColor;
	}

    void OnCollisionEnter(Collision coll)
    {
        // A player with several colliders is counted once per collider.
        if (coll.collider.attachedRigidbody && coll.collider.attachedRigidbody.GetComponent<MyCharacterController>())
        {
            ++playerCollidersInside;
        }
    }

    void OnCollisionExit(Collision coll)
    {
        if (coll.collider.attachedRigidbody && coll.collider.attachedRigidbody.GetComponent<MyCharacterController>())
        {
            --playerCollidersInside;
        }
    }
}
