/*
 * Drives a gate switch through a small state machine run from FixedUpdate: ClosedState calls Use
 * while the player stands in the trigger on the ground holding a key, and Use hands the player's
 * keys to the keyTargets slots. Once every slot is filled, or no key is required, the player is
 * walked to the switch and the gate opens on the next BeatListener beat; when a colorSphere is
 * set, FixedUpdate then starts the hack sound and resets the global beat. Global beats after that
 * count beatCounter down from 32, starting the countdown near 16 and the music near 0. Flags set
 * in beat callbacks are acted on in the next FixedUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeatLayerSwitch : MonoBehaviour 
{
    public AudioSyncLayer musicLayer;
    public AudioSyncLayer previousMusicLayer;
    public AudioSource musicStartedSound;
    public AudioSyncLayer hackSound;
    public AudioSyncLayer useSound;
    public AudioSync buildUpSound;

    /// <summary>
    /// Beats left after the gate opens: OnBeat takes one per global beat, the countdown starts once
    /// it is at most 16, and the music starts once it is at most 0 on beat index 0, so 32 gives 16
    /// beats of waiting and 16 of countdown.
    /// </summary>
    private int beatCounter = 32;

    /// <summary>
    /// -1 leaves SetLayer without effect, but StartCountDown still passes it to ActivateBeatLayer
    /// when enableLayerAtCountDown is set.
    /// </summary>
    public int globalBeatLayer = -1;

    public bool activateAllPreviousLayers = true;

    public bool enableLayerAtCountDown = true;
    public bool playKeyLoopAfterLayerStarted = true;

    public ColorSphere colorSphere;

    public GameObject darkAntiSphere;

    public Color playerColor = Color.white;

    public bool deActivateAllPreviousLayers = false;

    /// <summary>
    /// A count rather than a flag, since the player may bring several colliders into the trigger;
    /// ClosedState only needs it above zero.
    /// </summary>
    private int noOfPlayerProbesInside = 0;
    private bool beatSwitchActivated = false;
    private bool beatCountDownActivated = false;
    private bool beatStarted = false;

    private bool requireKey = true;

    public List<GameObject> keyTargets;

    private bool setVisualPlayerHackState = false;

    private List<Key> attachedKeys = new List<Key>();

    public bool skipFlyHack = false;


    private delegate void MyState();

    /// <summary>
    /// Current state method, called once per FixedUpdate; Use moves it from ClosedState to
    /// OpenedState and OnBeat moves it to FinishedState.
    /// </summary>
    private MyState myState = null;


    /// <summary>
    /// Turning off requireKey lets Use skip both key checks, but Use still needs the switch not yet
    /// activated and the player ready for key delivery; the use sound is queued even when Use does
    /// nothing.
    /// </summary>
    public void CheatUse()
    {
        requireKey = false;
       Use();
       playUseSoundNextBeat = true;
    }

    public void Cancel()
    {
	    
    }

    /// <summary>
    /// Returns the list field itself, so callers see keys added later.
    /// </summary>
    public List<Key> GetAttachedKeys()
    {
        return attachedKeys;
    }

	// Use this for initialization
	void Start () 
    {
        // Two beat sources are used: the global master, which passes a beat index, and the
        // BeatListener that must sit on this object.
        Globals.beatMaster.onBeat += new GlobalBeatMaster.OnBeat(OnBeat);
        BeatListener beatListener = GetComponent<BeatListener>();
        beatListener.onBeat += new BeatListener.OnBeat(OnBeatListener);

        myState = ClosedState;
	}

    void RingSequenceFinished()
    {
        StartCountDown();
    }

    void RingSequenceHit()
    {
        colorSphere.HitPulse();
    }

    bool setLayer = false;
	private float setLayerDelay = 0.0f;
    private bool setBeatCounterActive = false;
    private bool resetBeatAndPrepare = false;

    bool gateOpened = false;

    bool openGateOnNextBeat = false;

    private float turnOnFraction = 0.0f;
    private float countDownColorFrac = 0.0f;

    void StartMusic()
    {
		playMusicOnNextBeat = false;

        if (musicLayer)
            musicLayer.Play();

        musicStartedSound.Play();

        // Each key either restarts its loop through PlayNextBeat0 or has its first child
        // AudioSource muted.
        foreach(var k in attachedKeys)
        {
            if (playKeyLoopAfterLayerStarted)
            {
                k.PlayNextBeat0();
            }
            else
            {
                k.GetComponentInChildren<AudioSource>().mute = true;
            }
        }

        if (buildUpSound)
            buildUpSound.Stop();
	}

    /// <summary>
    /// Gathers the audio of the previous music layer and of every attached key, then lets a
    /// GateHackAudioBreakdown on this object wind them down, or stops them all at once when there
    /// is none; hackSound plays either way.
    /// </summary>
    void StartHackSound()
    {
		playHackSoundOnNextBeat = false;
        
        List<AudioSource> audioSources = new List<AudioSource>();

        if (previousMusicLayer != null)
        {
            var audioSyncs = previousMusicLayer.GetAudioSyncSources();
            for (int i = 0; i < audioSyncs.Count; ++i)
            {
                var audioSync = audioSyncs[i];
                audioSources.Add(audioSync.audio);
            }
        }

        for (int i = 0; i < attachedKeys.Count; ++i)
        {
            var key = attachedKeys[i];
            foreach (var a in key.GetComponentsInChildren<AudioSource>())
            {
                audioSources.Add(a);
            }
        }

        GateHackAudioBreakdown breakDown = GetComponent<GateHackAudioBreakdown>();
        if (breakDown)
        {
            breakDown.SetAudioSources(audioSources);
            breakDown.StartBreakDown();
        }
        else
        {
            // no breakdown
            for (int i = 0; i < audioSources.Count; ++i)
            {
                var audioSource = audioSources[i];
                audioSource.Stop();
            }
        }

        if (hackSound)
            hackSound.Play();
    }
	
    void OnBeat(int index)
    {
		if(gateOpened)
		{
			beatCounter--;
		}

		// Example: if the counter reaches 0 on beat index 2, the music waits for the next beat
		// with index 0 while the counter goes negative. beatStarted keeps this block from running
		// twice.
		if(beatCountDownActivated && beatCounter <= 0 && index == 0 && !beatStarted)
		{
            foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
            {
                fsm.Fsm.Event("_StartBeat");
            }

            // Audio and beat-layer work is left to FixedUpdate through this flag.
            resetBeatAndPrepare = true;

            MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
            player.StopForceMoveTo();

            if (colorSphere)
                colorSphere.StartExpand();

			beatStarted = true;
			myState = FinishedState;
		}
       
    }

    void StartCountDown()
    {
        // beatCountDownActivated is only set from this flag in the next FixedUpdate, so OnBeat
        // cannot start the music in the same step as the countdown.
        setBeatCounterActive = true;

        if(enableLayerAtCountDown)
            Globals.beatMaster.ActivateBeatLayer(globalBeatLayer);

        MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
        if (colorSphere)
        {
            colorSphere.StartCharge();
        }

        foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
        {
            fsm.Fsm.Event("_StartCountDown");
        }

        if (buildUpSound)
            buildUpSound.Play();
    }

    bool playMusicOnNextBeat = false;
    bool playHackSoundOnNextBeat = false;
    bool sendOnBeatEvent = false;

    /// <summary>
    /// Order matters: the gate is marked opened before the countdown check, so that check can pass
    /// as soon as beatCounter is low enough.
    /// </summary>
    void OnBeatListener()
    {
        if (playUseSoundNextBeat)
        {
            if (useSound)
            {
                useSound.Stop();
                useSound.Play();
            }
            playUseSoundNextBeat = false;
        }

		if(openGateOnNextBeat)
		{
			OpenGate();
			openGateOnNextBeat = false;
			gateOpened = true;
		}
    
		if(gateOpened && beatSwitchActivated && !beatCountDownActivated && beatCounter <= 16)
		{
			StartCountDown();
		}
    }

    void UpdateSetVisualPlayerHackState()
    {
        if (setVisualPlayerHackState)
        {
            // The hacking look waits until ForceMoveTo has brought the player within 0.05 units of
            // this switch's x.
            float d = Mathf.Abs(Globals.player.transform.position.x - transform.position.x);
            if (d < 0.05f)
            {
                MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
                player.visualPlayer.SetVisualState(VisualPlayer.VisualState.hacking);
                setVisualPlayerHackState = false;
            }
        }
    }

	void Update()
	{
        UpdateSetVisualPlayerHackState();
	}

	void OpenGate()
	{
        if (colorSphere)
        {
            colorSphere.StartOpen(attachedKeys);
            resetGlobalBeat = true;
        }
	}

    void Use()
    {
        MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
        // With key slots to fill, a key required and no key held, nothing happens.
        if (keyTargets.Count > 0 && requireKey && !player.HasKey())
            return;

        if (!beatSwitchActivated && player.IsOnGroundAndReadyForKeyDeliver())
        {
            if (player.HasKey())
            {
                List<Key> tmpKeys = new List<Key>();

                foreach (var key in player.GetCurrentKeys())
                {
                    // Each key goes to the next free slot; keys beyond the free slots stay with the
                    // player.
                    if (attachedKeys.Count >= keyTargets.Count)
                        break;
                    key.UseKey(keyTargets[attachedKeys.Count]);
                    attachedKeys.Add(key);
                    tmpKeys.Add(key);
                }

                // Keys go to player.UseKey only after the loop over GetCurrentKeys ends, so that
                // loop is not disturbed if UseKey changes the player's key collection.
                for (int i = 0; i < tmpKeys.Count; ++i)
                {
                    Key tmpKey = tmpKeys[i];
                    player.UseKey(tmpKey);                   
                }

                playUseSoundNextBeat = true;
            }

            // Example: with two key targets and one key delivered, the switch stays closed until a
            // later Use fills the second slot. With no key targets at all, 0 equals 0 and it
            // activates whether or not the player holds a key.
            if (!requireKey || attachedKeys.Count == keyTargets.Count)
            {
                beatSwitchActivated = true;

                player.ForceMoveTo(transform.position.x);

                setVisualPlayerHackState = true;
                openGateOnNextBeat = true;

                foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
                {
                    fsm.Fsm.Event("_SwitchActivated");
                }
                myState = OpenedState;
            }
        }
    }

    void ClosedState()
    {
        MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
        if (!beatSwitchActivated && noOfPlayerProbesInside > 0 && player.HasKey() && player.IsOnGround())
        {
            Use();
        }
    }

    void OpenedState()
    {

    }

    void FinishedState()
    {
    }

	/// <summary>
	/// Example: with both activateAllPreviousLayers and deActivateAllPreviousLayers set and
	/// globalBeatLayer 2, layers 0 to 2 are switched on, then all are switched off, leaving only
	/// layer 2.
	/// </summary>
	void SetLayer()
	{
	    if(globalBeatLayer != -1)
		{
            // All layers up to this one are switched on if asked, so the earlier music layers keep
            // playing.
            if (activateAllPreviousLayers)
            {
                for (int i = 0; i <= globalBeatLayer; ++i)
                {
                    Globals.beatMaster.ActivateBeatLayer(i);
                }
            }

	        if (deActivateAllPreviousLayers)
	        {
	            Globals.beatMaster.DeactivateALLBeatLayers();
	            Globals.beatMaster.ActivateBeatLayer(globalBeatLayer);
	        }
	        else
	        {
	            Globals.beatMaster.ActivateBeatLayer(globalBeatLayer);
	        }
		}
	}


    bool resetGlobalBeat = false;

    private bool playUseSoundNextBeat = false;

	/// <summary>
	/// Order within a step: the gate reset runs first, then the music start, then the state method,
	/// and the countdown flag is promoted last.
	/// </summary>
	void FixedUpdate()
	{
	    if (resetGlobalBeat)
	    {
            StartHackSound();
	        Globals.beatMaster.DeactivateALLBeatLayers();
		    Globals.beatMaster.ResetGlobalBeat();
	        resetGlobalBeat = false;
            playHackSoundOnNextBeat = true;
	    }

		// Beat layers are set before the music plays, and the global beat is reset right after the
		// music starts.
		if(resetBeatAndPrepare)
		{
            SetLayer();

			playMusicOnNextBeat = true;

			StartMusic();
			Globals.beatMaster.ResetGlobalBeat();
			resetBeatAndPrepare = false;

		}

        MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();

        if(myState != null)
            myState();

		if(setBeatCounterActive)
		{
			setBeatCounterActive = false;
			beatCountDownActivated = true;
		}
	}
	

	void OnTriggerEnter(Collider coll)
	{
        // Only colliders whose rigidbody is the player object are counted; enters and exits must
        // pair up to keep the count right.
        if (coll.attachedRigidbody && coll.attachedRigidbody.gameObject == Globals.player)
        {
			noOfPlayerProbesInside++;
		}
	}


	void OnTriggerExit(Collider coll)
	{
        if (coll.attachedRigidbody && coll.attachedRigidbody.gameObject == Globals.player)
        {
			noOfPlayerProbesInside--;
		}
	}
}
