/*
 * Drives a boss graphic through a transformation that a hit on the boss cube sets off. The graphic
 * appears when the preceding graphic reports its transformation finished, then follows the cube
 * each frame. On the cube's hit it plays a spread animation, mirroring its left and right children
 * onto cube copies, until the clip nears its end and Finish is called. A player respawn hides it
 * and parks the animation on its first frame. Update runs whichever state delegate is current, and
 * null means idle.
 */
using UnityEngine;

public class B8To4Gfx : BossGfx
{
	private delegate void MyState();

	public BossCube bossCube;
	public BossGfx previousBossGfx;
	public Transform startPos;
	
	/// <summary>
	/// Per-frame behaviour that Update invokes; setting it to null stops all per-frame work.
	/// </summary>
	private MyState myState;
	
	public float spreadDistance;
	public float spreadSpeed;
	
	public GameObject disableThisDuringTransform;
	
	public GameObject leftChild;
	public GameObject rightChild;
	
	public GameObject leftCubeCopy;
	public GameObject rightCubeCopy;
	
	public float waitToSpread = 1.0f;
	private float waitToSpreadTimer = 0.0f;
	
	private void Start()
	{
		bossCube.hit += SetTransformState;
		previousBossGfx.transformFinished += SetInitialState;

		Globals.player.GetComponent<MyCharacterController>().Respawned += Killed;
		EnableGfx(false);	}
	
	private void Killed()
	{
		if(!gameObject.active)
		{
			return;
		}
	
		EnableGfx(false);
		
		// Rewinding, playing and then zeroing the speed leaves the clip frozen on its first frame,
		// so the next transformation starts from the beginning.
		animation.Rewind();
		animation.Play();
		animation[animation.clip.name].speed = 0.0f;
		disableThisDuringTransform.renderer.enabled = true;
		bossCube.GetUniqueMaterial().color = Color.white;
	}
	
	private void SetInitialState()
	{
		transform.position = startPos.transform.position;
		bossCube.transform.position = startPos.transform.position;
		Enable();
		bossCube.GetUniqueMaterial().color = Color.white;		
		myState = InitialState;
	}
	
	private void InitialState()
	{
		Vector3 pos = bossCube.transform.position;
		// Follows the cube in x and y but keeps a fixed depth of -3.
		pos.z = -3.0f;
		transform.position = pos;
	}
	
	private void SetTransformState(BossCube bossCube)
	{	
		// Raising the speed of the frozen clip starts the transformation, and the cube is tinted
		// black while it runs.
		animation[animation.clip.name].speed = 1.5f;
		bossCube.GetUniqueMaterial().color = Color.black;
		myState = TransformState;
		waitToSpreadTimer = 0.0f;
	}
	
	private void TransformState()
	{
		waitToSpreadTimer += Time.deltaTime;
		
		if(waitToSpreadTimer >= waitToSpread)
		{
			if(!animation.isPlaying)
			{
				animation.Play();
			}
		}
	
		UpdateCubeCopies();
		
		// Past half the clip the original renderer is hidden, leaving only the spread copies
		// visible.
		if(animation[animation.clip.name].time > animation[animation.clip.name].length * 0.5f)
		{
			disableThisDuringTransform.renderer.enabled = false;
		}
		
		// Ends at 95% of the clip length and clears the state, so Update does nothing further
		// until another hit.
		if(animation[animation.clip.name].time >= animation[animation.clip.name].length * 0.95f)
		{
			myState = null;
			animation.Stop();
			Finish();
		}
	}
	
	private void UpdateCubeCopies()
	{
		Vector3 pos = leftChild.transform.localPosition;
		// Only x is scaled. A child at local x 0.5 with spreadDistance 4 puts its copy at x 2,
		// while y, z and rotation are copied unchanged.
		pos.x *= spreadDistance;
		leftCubeCopy.transform.localPosition = pos;
		leftCubeCopy.transform.localRotation = leftChild.transform.localRotation;
	
		pos = rightChild.transform.localPosition;
		pos.x *= spreadDistance;
		rightCubeCopy.transform.localPosition = pos;
		rightCubeCopy.transform.localRotation = rightChild.transform.localRotation;
	}
	
	private void Update()
	{
		if(myState != null)
		{
			myState();
		}
	}
}
