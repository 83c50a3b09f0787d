/*
 * Runs the wave phase of the tunnel boss. Once scrolling starts, beats spawn pooled
 * TunnelBossBlock objects at slots taken from hard-coded waves, then tell them to prepare and
 * attack in two groups split by fly sign. sequenceIndex tracks the phase: 0 before starting, 1 for
 * four-cube waves, 2 for five-cube waves, 3 after the last wave, and 4 once the end sequence has
 * been started. Blocks leave availableBlocks when spawned, sit in currentWave until they attack,
 * and return to the pool through their finished event. A respawn in phases 0 to 3 returns every
 * block to the pool and rewinds wave progress; the next second attack beat then restarts the
 * sequence.
 */
using UnityEngine;
using System.Collections.Generic;

public class TunnelBossSequence : MonoBehaviour {

	public delegate void TunnelAttackEvent(int index);
	public event TunnelAttackEvent attack;
	
	public TunnelBulletBombsSequence bombSequence;
	public TunnelBossEndSequence endSequence;
	
	public FlyScrolling flyScrolling;
	
	public List<TunnelBossBlock> attackBlocks = new List<TunnelBossBlock>();
	/// <summary>
	/// Pool of blocks free to spawn. Each spawn beat takes entry 0; the pool is refilled by
	/// BlockFinished and on respawn.
	/// </summary>
	private List<TunnelBossBlock> availableBlocks = new List<TunnelBossBlock>();
	
	public GameObject attackBlockTemplate;
	
	public AudioSync attackPatternSimple;
	public AudioSync attackPatternComplex;
	
	public Transform leftBorderSpawnPos;
	public float spawnWidth;
	
	/// <summary>
	/// waves_positions[w][c] is the slot (0 to 4) of cube c in wave w, and waves_flysigns[w][c] is
	/// its sign, -1 or 1. GenerateWaves fills ten waves into each.
	/// </summary>
	private List<List<float>> waves_positions = new List<List<float>>();
	private List<List<float>> waves_flysigns = new List<List<float>>();
	
	public BeatListener simpleAttackListener;
	public BeatListener complexAttackListener;
	public BeatListener attackListener;
	public BeatListener attackListener2;
	public BeatListener preAttackListener;
	public BeatListener preAttackListener2;
	public AudioSource attackSound1;
	public AudioSource attackSound2;
	
	private bool sequenceActive;
	private float startTimer;
	private bool restartSequence;
	private int sequenceIndex;
	/// <summary>
	/// Blocks spawned but not yet told to attack.
	/// </summary>
	private List<TunnelBossBlock> currentWave = new List<TunnelBossBlock>();
	
	private bool sequenceHasBeenStarted;
	private int waveIndex;
	private int waveCubeIndex;
	
	void Start() {
		flyScrolling.scrollStarted += OnStartSequence;
		GetComponent<BeatListener>().onBeat += OnBeatListener;
		simpleAttackListener.onBeat += OnSimpleBeat;
		complexAttackListener.onBeat += OnComplexBeat;
		attackListener.onBeat += OnAttack1;
		attackListener2.onBeat += OnAttack2;
		preAttackListener.onBeat += OnPreAttack1;
		preAttackListener2.onBeat += OnPreAttack2;
		Globals.player.GetComponent<MyCharacterController>().Respawned += Respawned;
		foreach(TunnelBossBlock l in attackBlocks)
		{
			availableBlocks.Add(l);
			l.finished += BlockFinished;
			l.gameObject.SetActive(false);
		}
		attackBlockTemplate.SetActive(false);
		
		GenerateWaves();
	}
	
	void Respawned()
	{
		if(sequenceActive && sequenceIndex<=3)
		{
			// Progress past wave 4 resumes at wave 4; anything earlier restarts at wave 0.
			if(waveIndex>4)
				waveIndex = 4;
			else
				waveIndex = 0;
			waveCubeIndex = 0;
			sequenceIndex = 0;
			currentWave.Clear();
			// The pool is rebuilt from all attackBlocks, so blocks still in flight come back too.
			availableBlocks.Clear();
			attackSound1.Stop();
			attackSound2.Stop();
			attackPatternSimple.Mute();
			attackPatternComplex.Mute();
			foreach(TunnelBossBlock l in attackBlocks)
			{
				l.gameObject.SetActive(false);
				availableBlocks.Add(l);
				l.Reset();
			}
			// Makes the next OnAttack2 call StartSequence, raising sequenceIndex from 0 to 1.
			restartSequence = true;
		}
	}
	
	void GenerateWaves()
	{
		List<float> pos;
		List<float> sign;
		
		pos = new List<float>();
		pos.Add(0);
		pos.Add(1);
		pos.Add(3);
		pos.Add(4);
		waves_positions.Add(pos);
		pos = new List<float>();
		pos.Add(0);
		pos.Add(4);
		pos.Add(3);
		pos.Add(2);
		waves_positions.Add(pos);
		pos = new List<float>();
		pos.Add(4);
		pos.Add(0);
		pos.Add(1);
		pos.Add(2);
		waves_positions.Add(pos);
		pos = new List<float>();
		pos.Add(4);
		pos.Add(3);
		pos.Add(2);
		pos.Add(1);
		waves_positions.Add(pos);
		pos = new List<float>();
		pos.Add(0);
		pos.Add(1);
		pos.Add(4);
		pos.Add(3);
		waves_positions.Add(pos);
		pos = new List<float>();
		pos.Add(0);
		pos.Add(1);
		pos.Add(2);
		pos.Add(3);
		waves_positions.Add(pos);
		pos = new List<float>();
		pos.Add(0);
		pos.Add(2);
		pos.Add(4);
		pos.Add(1);
		pos.Add(3);
		waves_positions.Add(pos);
		pos = new List<float>();
		pos.Add(4);
		pos.Add(3);
		pos.Add(2);
		pos.Add(1);
		pos.Add(0);
		waves_positions.Add(pos);
		pos = new List<float>();
		pos.Add(0);
		pos.Add(1);
		pos.Add(2);
		pos.Add(3);
		pos.Add(4);
		waves_positions.Add(pos);
		pos = new List<float>();
		pos.Add(4);
		pos.Add(3);
		pos.Add(2);
		pos.Add(1);
		pos.Add(0);
		waves_positions.Add(pos);
		
		sign = new List<float>();
		sign.Add (-1);
		sign.Add (-1);
		sign.Add (-1);
		sign.Add (-1);
		waves_flysigns.Add(sign);
		// Waves 0 to 3 share this one sign list.
		waves_flysigns.Add(sign);
		waves_flysigns.Add(sign);
		waves_flysigns.Add(sign);
		sign = new List<float>();
		sign.Add (-1);
		sign.Add (1);
		sign.Add (-1);
		sign.Add (1);
		waves_flysigns.Add(sign);
		sign = new List<float>();
		sign.Add (-1);
		sign.Add (-1);
		sign.Add (-1);
		sign.Add (-1);
		waves_flysigns.Add(sign);
		sign = new List<float>();
		sign.Add (-1);
		sign.Add (-1);
		sign.Add (-1);
		sign.Add (1);
		sign.Add (1);
		waves_flysigns.Add(sign);
		sign = new List<float>();
		sign.Add (1);
		sign.Add (-1);
		sign.Add (-1);
		sign.Add (-1);
		sign.Add (1);
		waves_flysigns.Add(sign);
		sign = new List<float>();
		sign.Add (1);
		sign.Add (1);
		sign.Add (1);
		sign.Add (1);
		sign.Add (-1);
		waves_flysigns.Add(sign);
		sign = new List<float>();
		sign.Add (-1);
		sign.Add (-1);
		sign.Add (-1);
		sign.Add (-1);
		sign.Add (1);
		waves_flysigns.Add(sign);
		
		if(waves_flysigns.Count != waves_positions.Count)
			Debug.LogError("waves positions and sign lists do not match");
	}
	
	void OnBeatListener()
	{
		// Fires at most once; after a respawn the restart goes through OnAttack2 instead.
		if(!sequenceHasBeenStarted && sequenceActive && sequenceIndex==0)
		{
			StartSequence();
			sequenceHasBeenStarted = true;
		}
	}
	void StartSequence()
	{
		attackPatternSimple.UnMute();
		sequenceIndex++;
	}
	
	void SpawnBlock(TunnelBossBlock block)
	{
		if(waveIndex>=waves_positions.Count)
			return;
		// Each slot lies 3.5 units right of the left border, so slot 4 is 14 units right. Nothing
		// is spawned once every wave has been used.
		Vector3 v = leftBorderSpawnPos.position + Vector3.right*3.5f*waves_positions[waveIndex][waveCubeIndex];
		block.EnterScene(v.x, waves_flysigns[waveIndex][waveCubeIndex]);
		currentWave.Add(block);
		waveCubeIndex++;
	}
	
	void OnPreAttack1()
	{
		foreach(TunnelBossBlock l in currentWave)
		{
			// OnPreAttack1 prepares the -1 blocks, and OnPreAttack2 the positive ones.
			if(l.GetFlySign()<1.0f)
				l.PreAttack();
		}
	}
	
	void OnPreAttack2()
	{
		foreach(TunnelBossBlock l in currentWave)
		{
			if(l.GetFlySign()>0.0f)
				l.PreAttack();
		}
	}
	
	void OnAttack1()
	{
		// After the last wave, the next first attack beat starts the end sequence once and moves
		// to phase 4.
		if(sequenceIndex==3)
		{
			sequenceIndex=4;
			endSequence.StartSequence();
		}
		if(sequenceActive && sequenceIndex > 0 && sequenceIndex<3)
		{
			// Fires the -1 blocks, then moves to the next wave. That wave's size picks the phase:
			// for example, moving from four-cube wave 5 to five-cube wave 6 switches to phase 2
			// and the complex pattern.
			OnAttack (-1.0f);
			
			waveIndex++;
			waveCubeIndex = 0;
			attack(waveIndex);
			if(waveIndex<waves_positions.Count)
			{
				if(waves_positions[waveIndex].Count==5)
				{
					sequenceIndex=2;
					attackPatternSimple.Mute();
					attackPatternComplex.UnMute();
				}
				else
				{
					sequenceIndex=1;
					attackPatternSimple.UnMute();
					attackPatternComplex.Mute();
				}
			}
			else
			{
				// Past wave 9 no waves remain, so both patterns go silent.
				sequenceIndex = 3;
				attackPatternSimple.Mute();
				attackPatternComplex.Mute();
			}
		}
	}
	
	
	void OnAttack2()
	{
		// Stops reacting once the end sequence has begun.
		if(sequenceIndex>=4)
			return;
		if(restartSequence)
		{
			StartSequence();
			restartSequence = false;
		}
		if(sequenceActive && sequenceIndex > 0)
		{
			OnAttack (1.0f);
		}
	}
	
	
	
	void OnAttack(float attackSign)
	{
		if(sequenceActive && sequenceIndex > 0)
		{
			int attackingBlocks = 0;
			List<TunnelBossBlock> toremove = new List<TunnelBossBlock>();
			// Only blocks whose sign equals attackSign exactly attack. They are removed after the
			// loop, because a List cannot be changed while foreach runs over it. A sound plays
			// only if at least one block attacked.
			foreach(TunnelBossBlock l in currentWave)
			{
				if(l.GetFlySign()==attackSign)
				{
					l.Attack();
					toremove.Add(l);
					attackingBlocks++;
				}
			}
			foreach(TunnelBossBlock l in toremove)
			{
				currentWave.Remove(l);
			}
			if(attackingBlocks>0)
			{
				if(attackSign<0.0f)
					attackSound1.Play();
				else
					attackSound2.Play();
			}
		}
	}
	
	void OnSimpleBeat()
	{
		if(sequenceActive && sequenceIndex==1)
		{
			// availableBlocks must not be empty here. The block leaves the pool even when
			// SpawnBlock returns early after the last wave.
			TunnelBossBlock l = availableBlocks[0];
			SpawnBlock(l);
			availableBlocks.Remove(l);
		}
	}
	
	void OnComplexBeat()
	{
		if(sequenceActive && sequenceIndex==2)
		{
			TunnelBossBlock l = availableBlocks[0];
			SpawnBlock(l);
			availableBlocks.Remove(l);
		}
	}
	
	void BlockFinished(TunnelBossBlock block)
	{
		// A finished block goes back to the end of the pool.
		availableBlocks.Add(block);
	}
	
	void OnStartSequence()
	{
		sequenceActive = true;
	}
	
	void FixedUpdate() {
	}
}
