/*
 * Runs the evil block as a small state machine: myState holds the method that FixedUpdate calls
 * each physics step, and null means idle. EnterScene sends it up to leftUpPos height. Pre-attack
 * beats turn it and start a graphics morph; attack beats launch it vertically, and it then chases
 * the player horizontally until the next attack. Each attack raises the attack event and
 * attackIndex, and the landing of the eleventh attack raises blockFinished and parks the block in
 * EndState. A respawn returns it to its start and clears the state.
 */
using UnityEngine;

public class TunnelBossEvilBlock : MonoBehaviour {
	
	private delegate void MyState();
	
	public delegate void TunnelBossEvilBlockEvent();
	
	public delegate void EvilCubeAttackEvent(int attackIndex);
	
	public event TunnelBossEvilBlockEvent blockFinished;
	public event EvilCubeAttackEvent attack;
	
	/// <summary>
	/// Compared by delegate equality in the beat handlers to tell which state is active.
	/// </summary>
	private MyState myState;
	
	private Vector3 startPos;
	private Vector3 targetPos;
	
	public Transform leftUpPos;
	public Transform rightDownPos;
	
	public BeatListener attackListener;
	public BeatListener attackListener2;
	public BeatListener preAttackListener;
	public BeatListener preAttackListener2;
	
	private int attackIndex;
	
	public GameObject normalLeft;
	public GameObject normalRight;
	public GameObject tightLeft;
	public GameObject tightRight;
	
	public AudioSource attackSound;
	
	private bool preAttackActive;
	private bool introCompleted;
	
	void Start()
	{
		startPos = transform.position;
		attackListener.onBeat += OnAttackBeat;
		attackListener2.onBeat += OnAttackBeat2;
		preAttackListener.onBeat += OnPreAttackBeat;
		preAttackListener2.onBeat += OnPreAttackBeat2;
		Globals.player.GetComponent<MyCharacterController>().Respawned += OnRespawned;
	}
	
	void OnRespawned()
	{
		// With myState null the block stays idle until EnterScene is called again.
		rigidbody.MovePosition(startPos);
		attackIndex = 0;
		morphSign = -1.0f;
		myState = null;
		if(introCompleted)
			attackIndex = 0;
	}
	
	void OnAttackBeat()
	{
		bool doAttack = false;
		// Attacks only while chasing, or while entering once it is within 0.1 units of its target
		// height.
		if(myState == ChasePlayerState)
			doAttack = true;
		if(myState == EnterSceneState)
			if(Mathf.Abs(transform.position.y - targetPos.y) < 0.1f)
				doAttack = true;
		if(doAttack)
		{
			Attack();
			attackIndex++;
			preAttackActive = false;
		}
	}
	void OnAttackBeat2()
	{}
	void OnPreAttackBeat()
	{
		// Same readiness test as OnAttackBeat. The block is rotated 180 degrees about z when it is
		// at or above the player.
		if(myState==ChasePlayerState || (myState == EnterSceneState && Mathf.Abs(transform.position.y - targetPos.y) < 0.1f))
		{
			preAttackActive = true;
			morphSign = 1.0f;
			
			if(transform.position.y<Globals.player.transform.position.y)
			{
				Vector3 a = new Vector3(0,0,0);
				transform.localRotation=Quaternion.Euler(a);
			}
			else
			{
				Vector3 a = new Vector3(0,0,180);
				transform.localRotation=Quaternion.Euler(a);
			}
		}
	}
	public void IntroCompleted()
	{
		introCompleted = true;
	}
	void OnPreAttackBeat2()
	{}
	
	public void EnterScene()
	{
		myState = EnterSceneState;
		// Keeps the start x and z; only y comes from leftUpPos.
		targetPos = startPos;
		targetPos.y = leftUpPos.position.y;
	}

	void EnterSceneState()
	{
		Vector3 p = transform.position;
		p = Vector3.MoveTowards(p, targetPos, 2.0f*Time.deltaTime);
		rigidbody.MovePosition(p);
	}
	
	void ChasePlayerState()
	{
		// Holds still during the pre-attack window.
		if(preAttackActive)
			return;
		chasePlayerTimer += Time.deltaTime;
		Vector3 p = transform.position;
		// Speed rises from 3 to 7 units per second as the horizontal gap grows from 0 to 3. It is
		// then ramped to full strength 0.5 s after the chase starts. With a gap of 1.5 and a timer
		// of 0.25 s, the speed is 5 × 0.5 = 2.5.
		float speed = Mathf.Lerp(3.0f, 7.0f, Mathf.InverseLerp(0.0f,3.0f,Mathf.Abs(p.x-Globals.player.transform.position.x)));
		speed *= Mathf.InverseLerp(0.0f, 1.0f, chasePlayerTimer*2.0f);
		targetPos = p;
		targetPos.x = Globals.player.transform.position.x;
		
		// Clamps the target x between the left and right bounds, using the tight bounds while the
		// block is above their height.
		if(p.y>tightLeft.transform.position.y && targetPos.x<tightLeft.transform.position.x)
			targetPos.x = tightLeft.transform.position.x;
		else if(targetPos.x<normalLeft.transform.position.x)
			targetPos.x = normalLeft.transform.position.x;
		
		if(p.y>tightRight.transform.position.y && targetPos.x>tightRight.transform.position.x)
			targetPos.x = tightRight.transform.position.x;
		else if(targetPos.x>normalRight.transform.position.x)
			targetPos.x = normalRight.transform.position.x;
		
		p = Vector3.MoveTowards(p, targetPos, speed*Time.deltaTime);
		rigidbody.MovePosition(p);
	}
	
	public Transform gfx;
	public Transform tunnelTopPos;
	void Attack()
	{
		attackSound.Play();
		preAttackTimer = 0.0f;
		// Receives the index before OnAttackBeat increments it. From index 10 the downward target
		// is 10 units below rightDownPos. When the block is below the player, the target is
		// leftUpPos instead. Only y matters, because x is kept.
		attack(attackIndex);
		
		if(attackIndex>=10)
		{
			targetPos = rightDownPos.position + Vector3.down*10.0f;
		}
		else
			targetPos = rightDownPos.position;
			
		if(transform.position.y<Globals.player.transform.position.y)
		{
			targetPos = leftUpPos.transform.position;
		}
		
		targetPos.x = transform.position.x;
		myState = AttackState;
	}
	
	void AttackState()
	{
		Vector3 p = transform.position;
		p = Vector3.MoveTowards(p, targetPos, 35.0f*Time.deltaTime);
		rigidbody.MovePosition(p);
		float d = Mathf.Abs(p.y - targetPos.y);
		// The morph is 1 while 3 or more units remain and falls to 0 on arrival; for example, 1.5
		// units left gives 0.5.
		morph = 1.0f - Mathf.InverseLerp(3.0f, 0.0f, d);
		// MoveTowards lands exactly on the target, so an exact zero marks arrival.
		if(d <= 0.0f)
		{
			// attackIndex has already been incremented after Attack, so this is true on the
			// landing of the eleventh attack.
			if(attackIndex>=11)
			{
				if(blockFinished!=null)
				{
					if(!Globals.player.GetComponent<MyCharacterController>().IsDead())
						blockFinished();
				}
				myState = EndState;
				endDistanceToPlayer = Mathf.Abs(transform.position.y - Globals.player.transform.position.y);
			}
			else
			{
				morphSign = -1.0f;
				myState = ChasePlayerState;
			}
			chasePlayerTimer = 0.0f;
		}
	}
	
	void EndState()
	{
	}
	
	
	float morph;
	float morphSign = -1.0f;
	void UpdateMorph()
	{
		// Outside an attack, the morph eases toward 1 at 3 per second after a pre-attack, or
		// toward 0 at 6 per second otherwise. It maps to a gfx x rotation from 90 degrees down to
		// 0.
		if(myState!=AttackState)
		{
			if(morphSign>0.0f)
			{
				morph = Mathf.Min(1.0f, morph+Time.deltaTime*3.0f);
			}
			else
				morph = Mathf.Max(0.0f, morph-Time.deltaTime*6.0f);
		}
		Vector3 a = gfx.localRotation.eulerAngles;
		a.x = Mathf.Lerp(90.0f, 0.0f, morph);
		gfx.localRotation = Quaternion.Euler(a);
	}
	
	void FixedUpdate()
	{
		UpdateMorph();
		if(preAttackActive)
		{
			preAttackTimer += Time.deltaTime;
		}
		
		if(myState!=null)
			myState();
	}
	
	float chasePlayerTimer;
	float endDistanceToPlayer;
	float preAttackTimer;
}
