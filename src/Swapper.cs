/*
 * Paired blocks where touching the solid one starts a timed swap. The swap makes this block
 * passive and the partner solid. A swapper with secondSwapper set registers itself with that
 * partner in Start, and the partner then disables itself on its first FixedUpdate. Contact in
 * OnCollisionStay starts a 1.8-second countdown in FixedUpdate, while Update tints this block
 * toward white and scrubs the partner's animation. At zero, SwapOut disables this block and calls
 * the partner's SwapIn. Solid versus passive is stored as collider.isTrigger plus layer and
 * material opacity, and a player respawn restores the initial pairing.
 */
using UnityEngine;

public class Swapper : MonoBehaviour
{
    public GameObject secondSwapper;
    public Animation animationObject;

    private const float swapTime = 1.8f;

    float timer;
    bool swapActivated = false;
    GameObject otherSwapper;
    bool firstFrameDisable = false;
    public Renderer activeBlock;
    public AudioSource swapAudio;
    LineRenderer swapLine;
    Material materialInstance;
    bool swapDelayActive = true;

	// Use this for initialization
	void Start ()
    {
        if (secondSwapper)
        {
            secondSwapper.GetComponent<Swapper>().SetToSecondarySwapper(this.gameObject);
            otherSwapper = secondSwapper;
        }
        Renderer animationObjectRenderer = animationObject.GetComponentInChildren<Renderer>();
        // A per-swapper copy of the material, shared by all child renderers, so colour and opacity
        // changes affect only this swapper. It is registered with colorChangeSystem.
        this.materialInstance = new Material(animationObjectRenderer.sharedMaterial);
        Globals.colorChangeSystem.AddDeathUpdateMaterial(this.materialInstance);

        Renderer[] renderers = animationObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            r.sharedMaterial = materialInstance;
        }

        timer = swapTime;

        if (animationObject)
        {
            // Speed 0 freezes the clip, so its time is set by hand in Enable, Disable and Update.
            animationObject[animationObject.clip.name].speed=0f;
            
        }

        Globals.player.GetComponent<MyCharacterController>().Respawned += this.OnPlayerRespawned;
	}

    void OnPlayerRespawned()
    {
        if (this.swapActivated)
        {
            this.swapActivated = false;
        }

        if (this.activeBlock)
        {
            this.activeBlock.enabled = false;
        }

        // Swappers with no secondSwapper go back to passive, and those with one go back to solid.
        if (this.secondSwapper == null)
        {
            Disable();
        }
        else
        {
            Enable();
        }
    }

    void TestForCollisionKill()
    {
        // Depth is ignored. 0.8 is a squared distance, so the player dies within about 0.89 units
        // in the plane.
        Vector3 diff = this.transform.position - Globals.player.transform.position;
        diff.z = 0f;

        float distSqr = diff.sqrMagnitude;
        if (distSqr < 0.8f)
        {
            MyCharacterController controller = Globals.player.GetComponent<MyCharacterController>();
            controller.Kill();
        }
    }
    void Enable()
    {
        // Checked before turning solid, so a player standing in the space when the block appears
        // is killed.
        TestForCollisionKill();
       
        collider.isTrigger = false;
        this.gameObject.layer = LayerMask.NameToLayer("PlayerOnly");
        swapActivated = false;
        if (this.animationObject)
        {
            this.animationObject[animationObject.clip.name].time = 0f;
        }

        materialInstance.SetFloat("_Opacity", 1f);
    }

    void Disable()
    {
        collider.isTrigger = true;
        this.gameObject.layer = LayerMask.NameToLayer("Player");
        // Restarting fadeIn makes Update raise opacity from 0 to 0.2 over about 0.3 seconds (3.3
        // per second).
        fadeIn = 0f;
        if (this.animationObject)
        {
            materialInstance.SetFloat("_Opacity", 0.2f);
        }

        if (this.animationObject)
        {
            this.animationObject[animationObject.clip.name].time = 1f;
        }

    }

    /// <summary>
    /// Called by the partner's Start. The Disable is deferred to this block's next FixedUpdate
    /// through the flag.
    /// </summary>
    public void SetToSecondarySwapper(GameObject primarySwapper)
    {
        firstFrameDisable = true;
        otherSwapper = primarySwapper;
    }

	// Update is called once per frame
    float fadeIn;
	void Update ()
    {
        if (swapActivated)
        {
            Color c = Color.white;
            c.a = 1f - timer / swapTime;
            // The blend factor goes from 0 to 1 as timer counts down from 1.8. At timer 0.9 the
            // colour is halfway to white.
            materialInstance.SetColor("_Color", Color.Lerp(Globals.colorChangeSystem.GetCurrentBlockColor(),Color.white,1f-timer/swapTime));
            
            otherSwapper.GetComponent<Swapper>().animationObject[otherSwapper.GetComponent<Swapper>().animationObject.clip.name].speed = 0f;
            // Partner clip time runs from 1 down to 0.615 over the swap. Halfway it is 1 - 0.385 *
            // 0.5 = 0.8075.
            otherSwapper.GetComponent<Swapper>().animationObject[otherSwapper.GetComponent<Swapper>().animationObject.clip.name].time = (1f - 0.385f * ((swapTime - timer) / swapTime));
        }
        else
        {
            materialInstance.SetColor("_Color", Globals.colorChangeSystem.GetCurrentBlockColor());
            
            // Only a passive block fades its opacity.
            if (collider.isTrigger)
            {
                fadeIn += Time.deltaTime*3.3f;
                if (animationObject) materialInstance.SetFloat("_Opacity", 0.2f * Mathf.Min(1f,fadeIn));
            }
        }

     
	}

    public bool IsEnabled()
    {
        return !collider.isTrigger;
    }

    public void SwapIn()
    {
        Enable();
        timer = swapTime;
    }

    /// <summary>
    /// Order matters: this block goes passive first, then the partner's SwapIn makes the partner
    /// solid and runs its kill check.
    /// </summary>
    public void SwapOut()
    {
        Disable();
        activeBlock.enabled = false;
        this.swapActivated = false;

        swapDelayActive = true;

        otherSwapper.GetComponent<Swapper>().SwapIn();
    }

    void StartSwap()
    {
        swapActivated = true;
        swapAudio.Play();
        // Partner animation starts at time 1, frozen, for Update to scrub.
        otherSwapper.GetComponent<Swapper>().animationObject[otherSwapper.GetComponent<Swapper>().animationObject.clip.name].time = 1f;
        otherSwapper.GetComponent<Swapper>().animationObject[otherSwapper.GetComponent<Swapper>().animationObject.clip.name].speed = 0f;
        otherSwapper.GetComponent<Swapper>().animationObject.Play();
        timer = swapTime;
    }

    /// <summary>
    /// A passive block is a trigger and gets no collision callbacks. While solid, the first contact
    /// starts a swap, and swapActivated blocks restarts until SwapOut or a respawn.
    /// </summary>
    void OnCollisionStay(Collision coll)
    {
        MyCharacterController controller = Globals.player.GetComponent<MyCharacterController>();
        
            
        if (!swapActivated)
        {
            StartSwap();
            activeBlock.enabled = true;
           
        }   
        
    }

    void FixedUpdate()
    {
        if (firstFrameDisable)
        {
            firstFrameDisable = false;
            Disable();
        }
        if (swapActivated)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so the countdown lasts 1.8
            // seconds of game time.
            timer -= Time.deltaTime;
            if (timer <= 0f)
            {
                timer = 0f;
                SwapOut();
            }
        }
    }
}
