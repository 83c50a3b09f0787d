/*
 * Drives a player-operated weapon in a boss fight, where beat listeners decide when the controls
 * are frozen or free, when the core turns by a quarter step and when a laser fires toward one of
 * four aim markers. Update first runs the weapon's slide-in intro, then, once controls are
 * enabled, reads the stick each frame, picks an aim index from 1 to 4 and turns weaponRotater
 * toward it. Shots need both controlsEnabled, set when the intro ends, and readyToShoot, set by
 * the readyToFire beat. SkipNextShot silences the pre-shoot, rotate and pre-rotate-lock beats
 * until the next shoot beat clears it, and StartWeaponLeave ends all of it by shrinking the weapon
 * away along the current aim.
 */
using UnityEngine;
using System.Collections.Generic;

public class SphereBossControls : MonoBehaviour
{ 
	public DirectionCubePattern pattern;
	public Transform triangleWeapon;
	public Animation animationNode;
	public AnimationCurve weaponEntranceCurve;

	public BeatListener preRotateLockBeat;
	public BeatListener rotateBeat;
	public BeatListener rotateBeatSingle;
	public BeatListener preShootBeat;
	public BeatListener shootBeat;
	public BeatListener unfreezeControlsBeat;
	public BeatListener readyToFire;

	public AudioSync rotationSound;
	
	public Transform core;
	public Transform rotater;
	public List<Transform> aimMarkers;
	public CoreLaserBeam coreLaserBeam;
	public AudioSource testShootSound;
	public Transform weaponRotater;

	public float rotationSpeed = 0.33f;

	private float rotationFrac;
	private Quaternion rotaterStartRot;
	private Vector3 triangleWeaponStartPos;
	private Vector3 startScale;

	private bool rotateModeActive = false;
	private bool singleRotationOnlyModeActive = false;

	/// <summary>
	/// Rotation steps the core still owes; each rotate beat adds 1 and UpdateCubeRotation drains
	/// it, turning PI/2 about the back axis per unit.
	/// </summary>
	private float rotationValue;
	/// <summary>
	/// Starts true, so stick input is ignored until the first unfreeze beat.
	/// </summary>
	private bool controlsFreezed = true;
	/// <summary>
	/// Copied from doubleShotActive at every shot; while set, the unfreeze beat fires again instead
	/// of releasing the controls.
	/// </summary>
	private bool doDoubleShot = false;

	private bool doSkipNextShot = false;
	private bool doubleShotActive = false;

	private bool readyToShoot= false;
	private bool controlsEnabled = false;

	private Color markerOnColor = Color.white;
	private Color markerOffColor = Color.grey;

	/// <summary>
	/// Starts high so the shot flash in UpdateShootColor begins fully faded to black.
	/// </summary>
	private float timerSinceLastShot = 100f;
	private float movePosFraction = 0.125f;

	private float distanceFromCenterToPlayer;

	private float rotationSign = 1;
	private float horizontalStick;
	private float verticalStick;
	private float cachedHorizontalStick;
	private float cachedVerticalStick;
	private float cachedInputTimer;

	private Color currentMarkerOnColor = Color.white;
	private float makePlayerWhiteOnFreezeDelay = 1f;

	/// <summary>
	/// 1 is up, 2 right, 3 down, 4 left in the core's frame; aimMarkers is indexed with
	/// currentAimIndex - 1, so at least four markers are needed.
	/// </summary>
	private int currentAimIndex = 1;

	private Vector2 previousStick;

	private bool introEnabled = false;
	private float introTimer = 0f;

	private	bool weaponLeave = false;
	private Vector3 leaveDir;
	private float leaveTimer = 0f;

	void Start()
	{
		Globals.player.GetComponent<MyCharacterController>().Respawned += OnRespawned;
		Globals.player.GetComponent<MyCharacterController>().Killed += OnKilled;
		rotateBeat.onBeat += OnRotateBeat;
		rotateBeatSingle.onBeat += OnRotateBeatSingle;
		preShootBeat.onBeat += OnPreShootBeat;
		shootBeat.onBeat += OnShootBeat;
		preRotateLockBeat.onBeat += OnPreRotateLockBeat;
		unfreezeControlsBeat.onBeat += OnUnfreezeBeat;
		readyToFire.onBeat += OnReadyToFire;
		// Off colour is grey pulled a third of the way toward black, then made half transparent.
		markerOffColor = Color.Lerp(markerOffColor, Color.black, 0.33f);
		markerOffColor.a = 0.5f;
		for (int i = 0; i < 4; i++)
		{
			aimMarkers[i].renderer.material.color = markerOffColor;
		}
		// The rest position is stored before the 25-unit lift, and the intro later slides the
		// weapon down to it from 10 units above.
		rotaterStartRot = rotater.rotation;
		triangleWeaponStartPos = triangleWeapon.position;
		startScale = triangleWeapon.localScale;
		triangleWeapon.Translate(Vector3.up * 25f);
		animationNode[animationNode.clip.name].speed = 4f;
 	}

	void OnKilled ()
	{

	}

	void OnRespawned ()
	{
		if (controlsEnabled)
		{
			// Snaps the player's shape to the end of the runLeft animation so it respawns already
			// in its running pose.
			if (controlsEnabled)
			{
				Globals.player.GetComponent<MyCharacterController>().visualPlayer.GetComponent<VisualShapes>().SetVisualState(VisualPlayer.VisualState.runLeft);
				Globals.player.GetComponent<MyCharacterController>().visualPlayer.GetComponent<VisualShapes>().GetCurrentAnimation().TRAILER_SetTimeToEndOfAnim();
			}
			rotater.rotation = rotaterStartRot;

			// Puts the player back on the ring at the distance measured when the intro ended,
			// along the reset rotater's right axis, and turns it by PI/2 about the back axis.
			Globals.player.transform.position = core.position + rotater.right * distanceFromCenterToPlayer;
			Globals.player.transform.rotation = rotater.rotation;
			Globals.player.transform.RotateAround(Vector3.back, Mathf.PI/2);
		}
	}

	public void SetRotationMode(bool b)
	{
		rotateModeActive = b;
	}

	public void SetSingleRotationOnlyMode(bool b)
	{
		singleRotationOnlyModeActive = b;
	}

	public void SetDoubleShotMode(bool b)
	{
		doubleShotActive = b;
	}

	public void SkipNextShot()
	{
		doSkipNextShot = true;
	}

	void OnPreShootBeat()
	{
		if (!controlsEnabled || !readyToShoot)
		{
			return;
		}
		if (doSkipNextShot)
		{
			return;
		}
		animationNode[animationNode.clip.name].time = 2.2f;
		animationNode.Play();
	}

	void OnShootBeat()
	{
		if (!controlsEnabled || !readyToShoot)
		{
			return;
		}
		// A skipped shot still counts on the pattern so its every-other-shot count stays in step
		// with the beat.
		if (doSkipNextShot)
		{
			pattern.CountEveryOtherShot();
			doSkipNextShot = false;
			return;
		}

		// Direction from core to the selected marker, flattened to the XY plane; a marker offset
		// of (3, 4, 2) becomes (0.6, 0.8, 0).
		Vector3 aimDir = aimMarkers[currentAimIndex - 1].transform.position - core.transform.position;
		aimDir.z = 0;
		aimDir.Normalize();

		coreLaserBeam.Shoot(aimDir);
		testShootSound.Stop();
		testShootSound.Play();

		// Recorded per shot so OnUnfreezeBeat knows whether to fire again.
		if (doubleShotActive)
		{
			doDoubleShot = true;
		}
		else
		{
			doDoubleShot = false;
		}
		pattern.CountEveryOtherShot();
		pattern.Shoot(aimDir);
		timerSinceLastShot = 0f;
	}

	void Freeze()
	{
		// Before shooting is possible the lock beats leave the controls as they are.
		if (!controlsEnabled || !readyToShoot)
		{
			return;
		}
		controlsFreezed = true;
	}

	void OnPreRotateLockBeat()
	{
		if (doSkipNextShot)
		{
			return;
		}
		if (!rotateModeActive)
		{
			Freeze();
		}
	}

	void OnRotateBeat()
	{
		if (doSkipNextShot)
		{
			return;
		}
		// Only one of the two rotate listeners drives rotation at a time, chosen by
		// singleRotationOnlyModeActive.
		if (rotateModeActive && !singleRotationOnlyModeActive)
		{
			Freeze();
			rotationValue++;
			rotationSound.Stop();
			rotationSound.Play();
			// Set directly as well, so input stays locked during the turn even when Freeze's
			// guards return early.
			controlsFreezed = true;
		}
	}

	void OnRotateBeatSingle()
	{
		if (doSkipNextShot)
		{
			return;
		}
		if (singleRotationOnlyModeActive)
		{
			Freeze();
			rotationValue++;
			rotationSound.Stop();
			rotationSound.Play();
			controlsFreezed = true;
		}
	}

	void OnUnfreezeBeat()
	{
		if (!doDoubleShot)
		{
			controlsFreezed = false;
		}
		else
		{
			// The repeat shot copies doubleShotActive again, so while that mode stays on, each
			// unfreeze beat fires instead of releasing.
			if (currentAimIndex != 0)
			{
				OnShootBeat();
			}
		}
	}

	void OnReadyToFire()
	{
		readyToShoot = true;
	}

	void OnIntroControlsReady()
	{
		// Runs once; later calls keep the first measured distance.
		if (controlsEnabled)
		{
			return;
		}
		controlsEnabled = true;
		rotater.transform.position = core.transform.position;
		// Player radius less 0.5; a player 6 units from the core gives 5.5, which OnRespawned
		// reuses.
		distanceFromCenterToPlayer = (core.position - Globals.player.transform.position).magnitude - 0.5f;
	}

	void UpdateStick()
	{
		cachedInputTimer += Time.deltaTime;
		horizontalStick = PlayerInput.GetHorizontalStick();
		// A push beyond 0.5 while free is cached with the other axis cleared and the cache timer
		// restarted; while frozen, both axes read as zero so the aim cannot change.
		if (!controlsFreezed && Mathf.Abs(horizontalStick) > 0.5f)
		{
			cachedInputTimer = 0f;
			cachedHorizontalStick = horizontalStick;
			cachedVerticalStick = 0f;
		}

		if (controlsFreezed)
		{
			horizontalStick = 0f;
		}

		verticalStick = PlayerInput.GetVerticalStick();
		if (!controlsFreezed && Mathf.Abs(verticalStick) > 0.5f)
		{
			cachedInputTimer = 0f;
			cachedVerticalStick = verticalStick;
			cachedHorizontalStick = 0f;
		}

		if (controlsFreezed)
		{
			verticalStick = 0;
		}
	}

	void UpdateCubeRotation()
	{
		if (rotationValue > 0f)
		{
			// Drains at 12.5 units per second, clamped so the last step lands exactly; at a 0.02 s
			// frame one beat takes four frames of 0.25.
			var distToGo = Time.deltaTime * 12.5f;
			if (distToGo > rotationValue)
			{
				distToGo = rotationValue;
			}
			rotationValue -= distToGo;
			core.transform.RotateAround(Vector3.back, distToGo * Mathf.PI * 0.5f * rotationSign);
		}
	}

	void UpdateShootColor()
	{
		timerSinceLastShot += Time.deltaTime;
		foreach (var r in animationNode.GetComponentsInChildren<Renderer>())
		{
			// Flash fades from white to black at three times the elapsed time, so it is fully
			// black a third of a second after a shot.
			r.material.color = Color.Lerp(Color.white, Color.black, timerSinceLastShot * 3f);
		}

		//Whiten when frozen
		if (controlsFreezed)
		{
			// Frozen controls override the flash and hold the weapon white.
			foreach (var r in animationNode.GetComponentsInChildren<Renderer>())
			{
				r.material.color = Color.white;
			}
		}

		if (rotateModeActive)
		{
			makePlayerWhiteOnFreezeDelay -= Time.deltaTime;
		}
	}

	void Update()
	{
		if (controlsEnabled && readyToShoot)
		{
			UpdateShootColor();
		}
		DoUpdate();
	}

	void UpdateCurrentAimIndex(Vector2 stick)
	{
		// The stick is turned into the core's orientation so directions follow the rotated core;
		// it is flipped when the core's right axis is mostly vertical.
		stick = core.transform.localToWorldMatrix * stick;
		if (Mathf.Abs(core.transform.right.y) > 0.5f)
		{
			stick = -stick;
		}
		// Changes smaller than a squared distance of 0.1 from the previous frame are ignored, so
		// holding the stick still never reselects the aim.
		if ((stick - previousStick).sqrMagnitude < 0.1f)
		{
			previousStick = stick;
			return;
		}
		previousStick = stick;

		// The dominant axis picks the marker and must pass 0.5, so (0.9, 0.2) selects 2; a weaker
		// push keeps the current index.
		if (Mathf.Abs(stick.x) > Mathf.Abs(stick.y))
		{
			if (stick.x > 0.5f)
			{
				currentAimIndex = 2;
			}
			else if (stick.x < -0.5f)
			{
				currentAimIndex = 4;
			}
		}
		else
		{
			if (stick.y > 0.5f)
			{
				currentAimIndex = 1;
			}
			else if (stick.y < -0.5f)
			{
				currentAimIndex = 3;
			}
		}
		previousStick = stick;
	}

	public void MoveInWeaponTriangle()
	{
		introEnabled = true;
	}

	void UpdateIntro()
	{
		introTimer += Time.deltaTime;
		// Normalised over 3.5 s and shaped by the curve; the intro ends, and controls are enabled,
		// only when the curve output reaches 1.
		var t = Mathf.InverseLerp(0f, 3.5f, introTimer);
		t = weaponEntranceCurve.Evaluate(t);
		triangleWeapon.position = Vector3.Lerp(triangleWeaponStartPos + Vector3.up * 10f, triangleWeaponStartPos, t);
		if (t >= 1f)
		{
			introEnabled = false;
			OnIntroControlsReady();
		}
	}

	public void StartWeaponLeave()
	{
		weaponLeave = true;
		controlsEnabled = false;
		rotateModeActive = false;
		testShootSound.mute = true;

		// The leave direction is fixed at the current aim and then stays constant while the weapon
		// leaves.
		Vector3 aimDir = aimMarkers[currentAimIndex - 1].transform.position - core.transform.position;
		aimDir.z = 0;
		aimDir.Normalize();
		leaveDir = aimDir;
	}

	void UpdateWeaponLeave()
	{
		leaveTimer += Time.deltaTime;
		var t = Mathf.InverseLerp(0f, 0.15f, leaveTimer);
		// Shrinks to zero within 0.15 s while moving 15 units per second along leaveDir in the
		// weapon's own space.
		triangleWeapon.localScale = Vector3.Lerp(startScale, Vector3.zero, t);
		triangleWeapon.Translate(leaveDir * Time.deltaTime * 15f);
	}

	void DoUpdate()
	{
		// Leaving overrides all other per-frame work, including intro and aiming.
		if (weaponLeave)
		{
			UpdateWeaponLeave();
			return;
		}
		if (Globals.player.GetComponent<MyCharacterController>().IsDead())
		{
			// The weapon is hidden while the player is dead and shown again otherwise.
			triangleWeapon.renderer.enabled = false;
			animationNode.GetComponentInChildren<Renderer>().enabled = false;
		}
		else
		{
			triangleWeapon.renderer.enabled = true;
			animationNode.GetComponentInChildren<Renderer>().enabled = true;
		}
		if (introEnabled)
		{
			UpdateIntro();
		}
		if (controlsEnabled)
		{
			if (Globals.player.GetComponent<MyCharacterController>().IsDead())
			{
				return;
			}

			UpdateCubeRotation();
			UpdateStick();
			UpdateCurrentAimIndex(new Vector2(horizontalStick, verticalStick));

			// Aim indices 1 to 4 map to 0, 90, 180 and 270 degrees about the back axis.
			Quaternion rot = Quaternion.AngleAxis(0f, Vector3.back);
			if (currentAimIndex == 2)
			{
				rot = Quaternion.AngleAxis(90f, Vector3.back);
			}
			else if (currentAimIndex == 3)
			{
				rot = Quaternion.AngleAxis(180f, Vector3.back);
			}
			else if (currentAimIndex == 4)
			{
				rot = Quaternion.AngleAxis(270f, Vector3.back);
			}
			Quaternion c = weaponRotater.localRotation;
			// The step of 360000 degrees per second makes the turn effectively instant.
			c = Quaternion.RotateTowards(c, rot, 360000f * Time.deltaTime);
			weaponRotater.localRotation = c;
			
		}
	}
}
