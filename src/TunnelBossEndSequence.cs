/*
 * Drives the closing phase of the tunnel boss fight from music beats. After StartSequence is
 * called, beat callbacks advance two counters, index and laserIndex, that switch laser block
 * sequences and their warning objects on and off and start a set of walls sliding. Once the evil
 * block reports it has finished, the next end-scroll beat stops the scrolling, and from then on
 * FixedUpdate closes two end walls inward. A player respawn during an unfinished sequence resets
 * the counters, lasers and walls, and re-arms the entry so the next enter-scene beat sends the
 * evil block in again.
 */
using UnityEngine;
using System.Collections.Generic;

public class TunnelBossEndSequence : MonoBehaviour {
	
	public ColorSphere colorSphere;
	public Material finalPlaygroundColor;
	
	public TunnelBossEvilBlock evilBlock;
	
	public FlyScrolling flyScrolling;
	
	public BeatBlockSequence masterBlock;
	
	public List<GameObject> preLasers;
	public List<BeatBlockSequence> blockSequences;
	/// <summary>
	/// Local start position of each block sequence, stored in Start in the same order as
	/// blockSequences, so EnableLaser can offset from it.
	/// </summary>
	private List<Vector3> blockSequencesStartPos = new List<Vector3>();
	/// <summary>
	/// Counts evil-cube attack beats since StartSequence or the last respawn; -1 means none yet.
	/// </summary>
	private int index = -1;
	
	public GameObject translatingWalls;
	public GameObject translatingWallsTarget;
	private bool sequenceStarted;
	
	public BeatListener enterSceneBeat;
	public BeatListener evilCubeAttackBeat;
	public BeatListener turnOnLaserBeat;
	public BeatListener preTurnOnLaserBeat;
	public BeatListener prepreTurnOnLaserBeat;
	public BeatListener endScrollingBeat;
	public BeatListener laserWarningBeat;
	/// <summary>
	/// Distance each end wall still has to travel; UpdateEndWallTranslation counts it down to zero.
	/// </summary>
	private float endWallTranslation = 5.0f;
	private bool translateWallsActive;
	private Vector3 translatingWallsStartPos;
	
	/// <summary>
	/// Laser phase stepped by OnPreLaserBeat: -1 before the first phase, 0 to 2 are laser patterns,
	/// and 3 mutes the laser sound.
	/// </summary>
	private int laserIndex = -1;
	public AudioSyncLayer endSoundLayer;
	public AudioSync laserSound;
	public AudioSyncLayer endSoundReverse;
	
	private bool waitToEnterScene;
	private bool sequenceFinished;
	private bool scrollEnded;
	
	public Transform endWallLeft;
	public Transform endWallRight;
	public Transform tunnelTopPos;
	
	private bool introCompleted;
	
	void Start(){
		enterSceneBeat.onBeat += EnterSceneBeat;
		evilCubeAttackBeat.onBeat += OnEvilCubeAttackBeat;
		turnOnLaserBeat.onBeat += OnLaserBeat;
		preTurnOnLaserBeat.onBeat += OnPreLaserBeat;
		prepreTurnOnLaserBeat.onBeat += OnPrePreLaserBeat;
		endScrollingBeat.onBeat += OnEndScrollBeat;
		laserWarningBeat.onBeat += OnLaserWarningBeat;
		Globals.player.GetComponent<MyCharacterController>().Respawned += OnRespawned;
		
		// Every laser starts switched off with its warning objects hidden; the recorded positions
		// are the base that EnableLaser offsets vertically.
		for(int i=0;i<blockSequences.Count;i++)
		{
			blockSequencesStartPos.Add(blockSequences[i].transform.localPosition);
			DisableLaser(i);
		}
		foreach(GameObject g in preLasers)
		{
			g.SetActive(false);
		}
		
		evilBlock.blockFinished += BlockFinished;
		
		translatingWallsStartPos = translatingWalls.transform.position;
	}
	
	void EnterSceneBeat()
	{
		// The flag lets the evil block enter only once per StartSequence or respawn.
		// blockSequences must not be empty, because its first entry supplies the master block's
		// timing.
		if(waitToEnterScene)
		{
			waitToEnterScene = false;
			evilBlock.EnterScene();
			masterBlock.timePerBlock = blockSequences[0].timePerBlock;
		}
	}
	
	void OnRespawned()
	{
		// Respawns before the sequence starts or after the evil block has finished are ignored.
		if(!sequenceStarted || sequenceFinished)
			return;
		waitToEnterScene = true;
		index = -1;
		laserIndex = -1;
		endSoundLayer.Mute();
		endSoundLayer.UnMute();
		laserSound.Mute();
		translateWallsActive = false;
		// Goes through the rigidbody when there is one, the same way UpdateTranslatingWalls moves
		// the walls.
		if(translatingWalls.rigidbody)
			translatingWalls.rigidbody.MovePosition(translatingWallsStartPos);
		else
			translatingWalls.transform.position = translatingWallsStartPos;
		
		for(int i=0;i<blockSequences.Count;i++)
		{
			DisableLaser(i);
		}
		
		foreach(GameObject g in preLasers)
		{
			g.SetActive(false);
		}
	}
	
	void BlockFinished()
	{
		sequenceFinished = true;
	}
	void OnEndScrollBeat()
	{
		// Runs its body once. scrollEnded stops later beats from repeating it and also turns on
		// the end-wall closing in FixedUpdate.
		if(sequenceFinished && !scrollEnded)
		{
			flyScrolling.StopScrolling();
			endSoundReverse.Play ();
			scrollEnded = true;
			foreach(BeatBlockSequence b in blockSequences)
				b.Terminate();
			
			endWallLeft.renderer.enabled = true;
			endWallRight.renderer.enabled = true;
			
			// The left wall jumps 4.5 units toward +x and the right wall toward -x;
			// UpdateEndWallTranslation later carries each a further 5 units the same way.
			endWallLeft.transform.position += Vector3.right*4.5f;
			endWallRight.transform.position -= Vector3.right*4.5f;
			
			foreach(ColorChange c in colorSphere.GetComponentsInChildren(typeof(ColorChange)))
			{
				if(c.sharedMaterial.name == "l2_Playground")
				{
					c.targetColorMaterial = finalPlaygroundColor;
				}
			}
		}
	}
	
	void OnEvilCubeAttackBeat()
	{
		// Only counted after StartSequence. OnPreLaserBeat starts stepping laserIndex once this
		// exceeds 1, which is from the third counted beat.
		if(sequenceStarted)
			index++;
	}
	
	/// <summary>
	/// Example: EnableLaser(0, -35) puts sequence 0 35 units below its recorded start, force-starts
	/// it and shows the first child of each of its beat blocks.
	/// </summary>
	void EnableLaser(int i, float y)
	{
		Vector3 p = blockSequencesStartPos[i];
		p.y += y;
		blockSequences[i].transform.localPosition = p;
		blockSequences[i].ForceStart();
		foreach(BeatBlock b in blockSequences[i].GetBeatBlocks())
		{
			b.transform.GetChild(0).renderer.enabled = true;
		}
	}
	
	void DisableLaser(int i)
	{
		blockSequences[i].ForceTurnOff();
		foreach(BeatBlock b in blockSequences[i].GetBeatBlocks())
		{
			b.transform.GetChild(0).renderer.enabled = false;
		}
	}
	
	void OnLaserBeat()
	{
		// Each phase turns on the lasers that OnPreLaserBeat warned about at the same laserIndex.
		// Phases 0 and 1 place them 35 units lowered, and phase 2 places four of them at their
		// start height.
		if(laserIndex==0)
		{
			EnableLaser(0, -35.0f);
			EnableLaser(4, -35.0f);
			laserSound.UnMute();
		}
		if(laserIndex==1)
		{
			introCompleted = true;
			evilBlock.IntroCompleted();
			EnableLaser(2, -35.0f);
		}
		if(laserIndex==2)
		{
			EnableLaser(0, 0.0f);
			EnableLaser(1, 0.0f);
			EnableLaser(3, 0.0f);
			EnableLaser(4, 0.0f);
		}
		if(laserIndex==3)
			laserSound.Mute();
	}
	
	void OnLaserWarningBeat()
	{
		// Warns every block sequence while laserIndex is below 3, including -1 before any phase.
		if(laserIndex<3)
		{
			foreach(BeatBlockSequence b in blockSequences)
			{
				b.ForceWarning();
			}
		}
	}
	
	void OnPrePreLaserBeat()
	{
		if(laserIndex>=0 && laserIndex<=2)
			laserSound.UnMute();
	}
	
	void OnPreLaserBeat()
	{
		// Each beat first hides all warning objects, then shows only the new phase's warnings. It
		// also switches off the previous phase's lasers: phase 1 turns off 0 and 4, and phase 2
		// turns off 2.
		foreach(GameObject g in preLasers)
		{
			g.SetActive(false);
		}
		// Steps once per beat while index is above 1, so the first such beat moves laserIndex from
		// -1 to phase 0.
		if(index>1)
			laserIndex++;
		if(laserIndex==0)
		{
			preLasers[0].SetActive(true);
			preLasers[4].SetActive(true);
		}
		if(laserIndex==1)
		{
			DisableLaser(0);
			DisableLaser(4);
			preLasers[2].SetActive(true);
		}
		if(laserIndex==2)
		{
			DisableLaser(2);
			preLasers[0].SetActive(true);
			preLasers[1].SetActive(true);
			preLasers[3].SetActive(true);
			preLasers[4].SetActive(true);
		}
		if(laserIndex==2)
			translateWallsActive = true;
		
		if(laserIndex==3)
			laserSound.Mute();
	}
	
	public void StartSequence()
	{
		sequenceStarted = true;
		endSoundLayer.UnMute();
		waitToEnterScene = true;
	}
	
	void UpdateTranslatingWalls()
	{
		Vector3 fromPos = translatingWalls.transform.position;
		// Moves 12 units per second, for example 0.24 units in a 0.02 s step. Steps shorter than
		// 0.01 units are skipped, so nothing is moved once the walls sit at the target.
		Vector3 toPos = Vector3.MoveTowards(fromPos, translatingWallsTarget.transform.position, 12.0f*Time.deltaTime);
		if ((fromPos - toPos).sqrMagnitude < 0.0001f)
			return;
		if(translatingWalls.rigidbody)
			translatingWalls.rigidbody.MovePosition(toPos);
		else
			translatingWalls.transform.position = toPos;
	}
	
	void UpdateEndWallTranslation()
	{
		if(endWallTranslation<=0.0f)
			return;
		// The walls move 1.625 units per second, tripled while the player is above tunnelTopPos. t
		// is clamped to the remaining distance, so the total comes to exactly 5. With a deltaTime
		// of 0.02, t is 0.0325, or 0.0975 when the player is high.
		float t = Time.deltaTime*1.625f;
		if(Globals.player.GetComponent<MyCharacterController>().transform.position.y > tunnelTopPos.position.y)
			t *= 3.0f;
		if(t>endWallTranslation)
			t = endWallTranslation;
		endWallTranslation -= t;
		if(endWallLeft.rigidbody)
			endWallLeft.rigidbody.MovePosition(endWallLeft.transform.position + Vector3.right*t);
		else
			endWallLeft.position = endWallLeft.transform.position + Vector3.right*t;
		if(endWallRight.rigidbody)
			endWallRight.rigidbody.MovePosition(endWallRight.transform.position - Vector3.right*t);
		else
			endWallRight.position = endWallRight.transform.position - Vector3.right*t;
	}
	
	/// <summary>
	/// One-shot flag: the first FixedUpdate switches laser 0 off again after Start, then clears
	/// itself.
	/// </summary>
	bool disableLaser0 = true;
	void FixedUpdate()
	{
		if(translateWallsActive)
			UpdateTranslatingWalls();
		if(disableLaser0)
		{
			DisableLaser(0);
			disableLaser0 = false;
		}
		if(scrollEnded)
		{
			UpdateEndWallTranslation();
		}
	}
}
