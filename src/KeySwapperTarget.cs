/*
 * Ties a key to two swappers. Once the player comes within 2 units in x, the key's idle target
 * glides toward whichever swapper is enabled, preferring swapper2, and a sound marks each switch.
 * Swapper animation depths update every physics step. Swap sounds are muted while the key is
 * collected or used. On respawn the target resets to swapper1, and so does the key when no
 * savepoint was reached and it is not in use.
 */
using UnityEngine;

public class KeySwapperTarget : MonoBehaviour
{

	public Key key;
	public Transform keyTarget;

	public Swapper swapper1;
	public Swapper swapper2;

	public AudioSource swap1;
	public AudioSource swap2;

	public bool startActive;
	bool isActive;

	public float moveSpeed = 16;
	void Start()
	{
		MyCharacterController mcc = Globals.player.GetComponent<MyCharacterController>();
		mcc.Respawned += PlayerRespawned;

		if(startActive)
		{
			isActive = true;
		}
	}

	bool swapper1Enabled = true;
	void PlayerRespawned()
	{
		if(!isActive)
		return;

		Vector3 v = swapper1.transform.position;
		v.z = 0;
		keyTarget.transform.position = v;

		swapper1Enabled = true;

		if(isActive && key.GetLatestSavepointActivated()== null && !key.IsKeyInUse())
		{
			key.transform.position = v;
		}
	}

	void  UpdateSwapperDepths()
	{
		// Disabled swappers sit at depth 5 once the key is collected, and otherwise at -2 like
		// enabled ones.
		float non = -2;
		if(key.IsKeyCollected())
		{
			non = 5;
		}

		Vector3 v = swapper1.animationObject.transform.position;
		
		if(swapper1.IsEnabled())
		{
			v.z = -2;
		}
		else
		{
			v.z = non;
		}

		swapper1.animationObject.transform.position = v;


		Vector3 v2= swapper2.animationObject.transform.position;
		
		if(swapper2.IsEnabled())
		{
			v2.z = -2;
		}
		else
		{
			v2.z = non;
		}

		swapper2.animationObject.transform.position = v2;
	}
	void Update()
	{
		if(isActive)
		{
		Vector3 v = swapper1.transform.position;
		
		if(swapper2.IsEnabled())
		{
			v = swapper2.transform.position;
		}
		v.z = 0;

		keyTarget.transform.position = Vector3.MoveTowards(keyTarget.transform.position, v, moveSpeed * Time.deltaTime);
		}

	}

	void FixedUpdate()
	{

		UpdateSwapperDepths();


		if(key.IsKeyCollected() || key.IsKeyInUse())
		{
			key.overridedMinimumIdleSpeed = 0;
			// Mute is written only when it changes, and swap2 follows swap1's flag.
			if(swap1.mute == false)
			{
				swap1.mute = true;
				swap2.mute = true;
			}
		}
		else
		{
			if(swap1.mute == true)
			{
				swap1.mute = false;
				swap2.mute = false;
			}
		}

		if(isActive == false)
		{
			if(Mathf.Abs(key.transform.position.x - Globals.player.transform.position.x) < 2)
			{
				isActive = true;
				// Activation turns off the key's own respawn repositioning, so PlayerRespawned
				// here handles placement.
				key.DisableRespawnPositioning();
				key.idleTarget = keyTarget.gameObject;
				swap1.Play();

				swapper1Enabled = true;
			}
		}
		else
		{
			if(swapper1.IsEnabled() == true)
			{
				// swapper1Enabled remembers the last state, so swap1 plays only when switching to
				// swapper1 and swap2 only when switching away.
				if(swapper1Enabled == false)
				{
					swap1.Play();
				}
				
				swapper1Enabled = true;
			}
			else
			{
				if(swapper1Enabled == true)
				{
					swap2.Play();
				}

				swapper1Enabled = false;
			}
		}
	}
}
