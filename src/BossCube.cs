/*
 * Base for boss cubes that take a single laser hit and then fade out. Start gives each cube its
 * own copy of killerMaterial on every renderer under gfxParent and registers that copy with the
 * global killer colour system. The first laser hit marks the cube damaged and notifies its
 * PlayMaker FSMs and hit listeners. From then on, FixedUpdate fades the material and deactivates
 * the object after one second. Reset restores the pre-hit state.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public abstract class BossCube : MonoBehaviour, IWeaponLaserReceiver
{
	public GameObject gfxParent;
	public bool startActive = false;
	public AudioSource cubeHitSound;
	
	private Color startColor;
	private bool isDamaged = false;
	
	public Material killerMaterial;
	
	protected Material uniqueMaterial;
	
	protected bool isStarted;
	
	protected float damageTimer = 0.0f;
	
	private bool fadeOut = false;
	
	public bool enableOnWaveStart = true;
	
	public delegate void BossEvent(BossCube cube);
	public event BossEvent hit;
	public event BossEvent started;
	
	public event BossEvent bossFightEndedEvent;
	
	// Use this for initialization
	protected virtual void Start () {
		Globals.player.GetComponent<MyCharacterController>().Respawned += Killed;
		// Copying the material means tinting this cube does not recolour other objects that share
		// killerMaterial.
		uniqueMaterial = new Material(killerMaterial);
		
		Globals.killerColorChangeSystem.AddUniqueMaterial(uniqueMaterial);
	
		Renderer[] renderers = gfxParent.GetComponentsInChildren<Renderer>();
		
		foreach(Renderer render in renderers)
		{
			render.sharedMaterial = uniqueMaterial;
		}
		
		if(startActive)
		{
			StartCube();
		}
	}
	
	public Material GetUniqueMaterial()
	{
		return uniqueMaterial;
	}
	
	protected void SendHitEvent()
	{
		if(hit != null)
		{
			hit(this);
		}
	}
	
	private void Killed()
	{
	}
	
	public virtual void Reset()
	{
		isDamaged = false;
		fadeOut = false;
	
		uniqueMaterial.color = Color.white;
		damageTimer = 0.0f;
		// The cube counts as started again only if it is configured to begin active.
		isStarted = startActive;
	}
	
	public bool IsDamaged()
	{
		return isDamaged;
	}
	
	public virtual void LaserHit(Weapon laser)
	{
		// Only the first hit counts until Reset clears isDamaged.
		if(!isDamaged)
		{
			uniqueMaterial.color = Color.white;
			 
			isDamaged = true;
			
			PlayMakerFSM[] fsms = GetComponents<PlayMakerFSM>();
			
			foreach(PlayMakerFSM fsm in fsms)
			{
				// Every PlayMaker FSM on this object receives the same event name.
				fsm.Fsm.Event("_BossHit");
			}
			
			if(hit != null)
			{
				hit(this);
			}
			cubeHitSound.Play();
		}
	}
	
	public virtual void BossFightEnded()
	{
		if(bossFightEndedEvent != null)
		{
			bossFightEndedEvent(this);
		}
		// Marking the cube damaged runs the same fade and deactivation as a hit would.
		isDamaged = true;
	}
	
	public void WaveStarted()
	{
		if(enableOnWaveStart)
		{
			StartCube();
		}
	}

	public bool IsStarted()
	{
		return isStarted;
	}
	
	public virtual void StartCube()
	{
		isStarted = true;
		gameObject.SetActive(true);
		
		if(started != null)
		{
			started(this);
		}
	}
	
	private void UpdateDamaged()
	{
		// Grows by one per second of fixed time and is capped at 1; deactivation happens when the
		// cap is reached.
		damageTimer = Mathf.Min(1.0f, damageTimer + Time.deltaTime * 1.0f);
		
		// Lerp clamps its factor, so the colour reaches white at damageTimer 0.5; at 0.25 it is
		// mid-grey.
		uniqueMaterial.color = Color.Lerp(Color.black, Color.white, damageTimer * 2.0f);
	
		if(damageTimer >= 1.0f)
		{
			gameObject.SetActive(false);
		}
	}
	
	public bool IsFadingOut()
	{
		return fadeOut;
	}
	
	public virtual void StartFadeOut()
	{
		fadeOut = true;
	}
	
	protected void FixedUpdate()
	{
		if(isDamaged)
		{
			UpdateDamaged();
		}
	}
	
	private void Update()
	{
	}
}
