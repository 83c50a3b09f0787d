/*
 * Runs one scripted cut of a sequence: when activated it moves the player and camera, locks or
 * pauses input for a while, switches audio sources and layers, recolours the player and logo, and
 * can save a savepoint. After activation it waits for the next beat from the BeatListener on the
 * same object, raises its onBeat event once and goes inactive again. Update counts the stun down
 * and performs any global beat reset one frame after activation.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public class Edit : MonoBehaviour {
	public AudioSyncLayer resetAndSetThisLayer;
	public delegate void EditEvent(Edit e);
   
	public event EditEvent onBeat;
	public Color playerColor;
	public Transform logo;
	public ColorSphere colorSphere;
	public CameraZone cameraZone;
	public Vector3 cameraVector;
	public List<AudioSource> audioSourceToUnmute;
	public List<AudioSource> audioSourceToMute;
	public List<AudioSource> audioSourceToStop;
	public AudioSyncLayer layerToPlay;
	public AudioSyncLayer layerToStop;
	public Savepoint activateThisSavepoint;
	public bool dontPlacePlayerOnGround;
	public bool dontChangeShape;
	public bool stunRunRight;
	public bool stunRunLeft;
	public bool stunJump;
	/// <summary>
	/// Seconds of stun. Only a positive value starts one, and the countdown writes into this field,
	/// so after a stun ends a later activation of the same Edit does not stun again.
	/// </summary>
	public float stunTime=-1;
	public List<GameObject> objectsToDisable;
	/// <summary>
	/// Only a positive value is passed on to the shape timer, and only when dontChangeShape is
	/// false; the default of -1 leaves shape updates alone.
	/// </summary>
	public float disableShapeStateUpdate=-1;

    public bool visualForceCube = false;
    public bool visualForceRun = false;

	/// <summary>
	/// Set by MakeActiveEdit and cleared by the first beat after it, so each activation raises
	/// onBeat at most once.
	/// </summary>
	bool isActive;

	/// <summary>
	/// Defers ResetGlobalBeat from MakeActiveEdit to the following Update.
	/// </summary>
	bool resetBeatMasterOnNextUpdate;
	bool stunActive;
	// Use this for initialization
	void Start () {
		GetComponent<BeatListener>().onBeat += new BeatListener.OnBeat(OnBeat);
	}

	void OnBeat() {
		// Beats that arrive while this edit has not been activated are ignored.
		if (!isActive) {
			return;
		}

		onBeat(this);

		isActive=false;
	}

	/// <summary>
	/// Puts the player at this transform, snapped to ground unless dontPlacePlayerOnGround, then
	/// moves the camera to the player while keeping the camera's z. For example, with the edit at
	/// (10,2) and a current offset of (3,1), the camera goes to (13,3).
	/// </summary>
	void PlaceCharacter() {
		MyCharacterController controller=Globals.player.GetComponent<MyCharacterController>();
		Vector3 pos=transform.position;

		if (!dontPlacePlayerOnGround) {
			pos=controller.GetProperGroundSpawnPos(transform.position,true);
		}

		Globals.player.transform.position = pos;
		
		if (!dontChangeShape) {
			// Velocity is zeroed only when the shape may change, so with dontChangeShape the
			// player keeps its motion through the cut.
			controller.SetVelocity(Vector2.zero);
		}
		
		controller.ClearGroundBodies();

	    CameraScript cameraScript = Globals.Camera.GetComponent<CameraScript>();
		Vector3 cameraPos=pos;
		if (!cameraZone) {
			cameraPos.x+=cameraScript.GetCurrentOffset().x;
			cameraPos.y+=cameraScript.GetCurrentOffset().y;
			cameraPos.z=Globals.Camera.transform.position.z;
			Globals.Camera.transform.position=cameraPos;
		} else {
        	cameraPos.x+=cameraZone.zoneTarget.x;
            cameraPos.y+=cameraZone.zoneTarget.y;
			cameraPos.z=Globals.Camera.transform.position.z;
		    Globals.Camera.transform.position = cameraPos;
		    Globals.Camera.GetComponent<CameraScript>().SetCurrentOffset(cameraZone.zoneTarget);
		}

        if (!dontChangeShape)
        {
            if (visualForceCube)
            {
                VisualShapes visualShapes = Globals.player.GetComponentInChildren<VisualShapes>();
                visualShapes.SetVisualState(VisualPlayer.VisualState.respawn);
            }
            if (visualForceRun)
            {
                VisualShapes visualShapes = Globals.player.GetComponentInChildren<VisualShapes>();
                if (!Globals.player.GetComponent<MyCharacterController>().IsOnGround())
                {
                    visualShapes.SetVisualState(VisualPlayer.VisualState.runRight);
                }
                else {
                    visualShapes.SetVisualState(VisualPlayer.VisualState.runRight);
                    visualShapes.GetCurrentAnimation().TRAILER_SetTimeToEndOfAnim();
                }
            }

			if (disableShapeStateUpdate>0) {
				VisualShapes visualShapes=Globals.player.GetComponentInChildren<VisualShapes>();
				visualShapes.SetDontUpdateShapesTimer(disableShapeStateUpdate);
			}
        }
	}

	/// <summary>
	/// Order matters here: input locks are set before the player is placed, and the cameraVector
	/// block runs after PlaceCharacter, so it overrides the camera position set there.
	/// </summary>
	public void MakeActiveEdit() {
		isActive=true;
		if (activateThisSavepoint) {
			activateThisSavepoint.Save();
		}


		foreach(GameObject go in objectsToDisable) {
			go.SetActive(false);
		}

		if (resetAndSetThisLayer!=null) {
			resetBeatMasterOnNextUpdate=true;
		}

		if (stunTime>0) {
			stunActive=true;
			// With no lock flags, all control is paused. Otherwise only the chosen inputs are
			// locked, and the other locks are set to false.
			if (!stunRunLeft && !stunRunRight && !stunJump) {
				Globals.player.GetComponent<MyCharacterController>().PauseControl();
			}
		  	PlayerInput.SetLockedLeft(stunRunLeft);
			PlayerInput.SetLockedRight(stunRunRight);
			PlayerInput.SetLockedJump(stunJump);
		}

        PlaceCharacter();

        if (layerToPlay) {
			layerToPlay.Play();
		}

		foreach(AudioSource s in audioSourceToUnmute) {
			// Sources with an AudioSync are muted and unmuted through it; plain sources have their
			// mute flag set directly.
			if (s.GetComponent<AudioSync>()) {
				s.GetComponent<AudioSync>().UnMute();
			} else {
				s.mute=false;
			}
		}
		foreach(AudioSource s in audioSourceToMute) {
			if (s.GetComponent<AudioSync>()) {
				s.GetComponent<AudioSync>().Mute();
			} else {
				s.mute=true;
			}
		}
		foreach(AudioSource s in audioSourceToStop) {
			s.Stop ();
		}

		if (layerToStop) {
			layerToStop.Stop();
		}

		Globals.colorChangeSystem.AddActiveColorSphere(colorSphere);
		Globals.colorChangeSystem.RemoveActiveColorSphere(colorSphere);
		Globals.player.GetComponent<MyCharacterController>().visualPlayer.SetColor(playerColor, 1f);

		if (logo!=null) {
			Renderer[] renderers = logo.transform.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in renderers) {
				r.material.color = playerColor;
			}
		}

		// The x and y of cameraVector are an offset from the player, and z is used as the
		// orthographic size. For example, (0,1,5) puts the camera one unit above the player with
		// size 5.
		if (cameraVector!=Vector3.zero) {
			Globals.Camera.GetComponent<CameraScript>().SetCurrentOffset(cameraVector		);
			Vector3 pos=Globals.Camera.transform.position;
			pos.x=Globals.player.transform.position.x+cameraVector.x;
			pos.y=Globals.player.transform.position.y+cameraVector.y;
			Globals.Camera.transform.position=pos;
			Globals.Camera.GetComponent<Camera>().orthographicSize=cameraVector.z;
		}
	}

	/// <summary>
	/// ResumeControl is called under the same flag test that chose PauseControl, so it only undoes
	/// a full pause; the input locks are cleared in either case.
	/// </summary>
	void UpdateCharacterStun() {
		if (stunActive) {
			stunTime-=Time.deltaTime;
			if (stunTime<=0) {
				if (!stunRunLeft && !stunRunRight && !stunJump) {
					Globals.player.GetComponent<MyCharacterController>().ResumeControl();
				}
				stunActive=false;
				PlayerInput.ClearLocks();
			}
		}
	}

	// Update is called once per frame
	void Update () {
		UpdateCharacterStun();
		if (resetBeatMasterOnNextUpdate) {
			Globals.beatMaster.ResetGlobalBeat();
			resetBeatMasterOnNextUpdate=false;
		}
	}
}
