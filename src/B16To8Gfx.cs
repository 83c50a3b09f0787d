/*
 * Plays a boss cube's transformation as a delegate-driven state machine that Update runs once per
 * frame. It waits in InitialState, pinned to the boss cube with its animation frozen, until the
 * cube's hit event switches it to TransformState. There the animation plays and a copy form
 * narrows and hides as the target form rotates, and past three quarters of the clip SpreadState
 * slides two children apart before Finish is called. When the player respawns, Killed puts
 * everything back to InitialState so the sequence can run again.
 */
using UnityEngine;

public class B16To8Gfx : BossGfx 
{
	private delegate void MyState();
	
	/// <summary>
	/// Current per-frame step; null stops all updates until a Set method assigns a new state.
	/// </summary>
	MyState myState;
	
	public BossCube bossCube;
	
	// spread stuff
	float waitToSpreadTimer = 0.0f;
	
	public float waitToSpread = 1.0f;
	
	public float spreadDistance = 0.0f;
	public float spreadSpeed = 0.0f;
	
	public GameObject leftChild;
	public GameObject rightChild;
	
	public GameObject targetBigForm;
	public GameObject copyBigForm;
	 
	Vector3 leftSpreadStartPos;
	Vector3 rightSpreadStartPos;
	 
	float currentSpreadDistance = 0.0f;
	
	void Start()
	{  
		bossCube.hit += SetTransformState;
		
		SetInitialState();
		
		Globals.player.GetComponent<MyCharacterController>().Respawned += Killed;
	}
	
	private void Killed()
	{
		// Ignores respawns while this object is inactive, so a hidden boss is not reset.
		if(!gameObject.active)
			return;
		
		SetInitialState();
		
		animation.Rewind();
		animation.Play();
		
        EnableGfx(true);
		
		copyBigForm.transform.localRotation = Quaternion.identity;
		copyBigForm.transform.localScale = Vector3.one;
	}
	
	void SetInitialState()
	{
		myState = new MyState(InitialState);
	}
	
	void InitialState()
	{
		transform.position = bossCube.transform.position;
		// Speed zero holds the clip on its current frame, and the speed is set again when the cube
		// is hit.
		animation[animation.clip.name].speed = 0.0f;
	}
	
	void SetTransformState(BossCube bossCube)
	{
		animation[animation.clip.name].speed = 1.5f;
		
		myState = new MyState(TransformState);
		waitToSpreadTimer = 0.0f;
	}
	
	void TransformState()
	{
		waitToSpreadTimer += Time.deltaTime;
		
		// The clip is started only after waitToSpread seconds and only if it is not already
		// playing.
		if(waitToSpreadTimer >= waitToSpread && !animation.isPlaying)
		{
			animation.Play();
		}
		
		copyBigForm.transform.rotation = targetBigForm.transform.rotation;
		
		// calc when half of the two halfs have collided to -x so 90+ degrees
		float halfOverlapDiff = targetBigForm.transform.localRotation.eulerAngles.x;
		
		// InverseLerp clamps, so 45 degrees gives 0.5 and a scale x of 0.75, while 90 degrees or
		// more gives 1 and a scale x of 0.5.
		float lerpFraction = Mathf.InverseLerp(0.0f, 90.0f, halfOverlapDiff);
		
		Vector3 newScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		newScale.x = Mathf.Lerp(1.0f, 0.5f, lerpFraction);

		copyBigForm.transform.localScale = newScale;

		// The copy hides at a fraction of 1 and shows again only at 0.99 or below, so values in
		// between keep its current visibility.
		if(lerpFraction >= 1.0f && copyBigForm.active)
		{
			copyBigForm.SetActive(false);
		}
		else if(lerpFraction <= 0.99f && !copyBigForm.active)
		{
			copyBigForm.SetActive(true);
		}
		
		if(animation[animation.clip.name].time > animation[animation.clip.name].length * 0.75f)
		{
			SetSpreadState();
		}
	}
	
	void SetSpreadState()
	{
		// Start positions are stored before the animation stops.
		leftSpreadStartPos = leftChild.transform.position;
		rightSpreadStartPos = rightChild.transform.position;
		
		animation.Stop();
		
		currentSpreadDistance = 0.0f;
		myState = new MyState(SpreadState);
	}
	
	void SpreadState()
	{
		float spreadAmount = spreadSpeed * Time.deltaTime;
		
		leftChild.transform.position = leftChild.transform.position + Vector3.left * spreadAmount;
		rightChild.transform.position = rightChild.transform.position + Vector3.right * spreadAmount;
		// Each child moves spreadAmount per frame, so the gap between them grows by twice
		// currentSpreadDistance.
		currentSpreadDistance += spreadAmount;
		
		if(currentSpreadDistance >= spreadDistance)
		{
			// The state is cleared before Finish, so this step cannot run again on a later frame.
			myState = null;
			Finish();
		}
	}
	
	void Update()
	{
		if(myState != null)
		{
			myState();
		}
	}
}
