/*
 * Moves one tunnel block with a state delegate run each FixedUpdate. EnterScene places it 4 units
 * outside one tunnel edge and eases it toward that edge, and Attack flies it along flySign for
 * 2.75 s, then raises finished once and clears the state. PreAttack turns the graphic's x angle
 * from 90 to 0 over a third of a second, and Reset snaps it back.
 */
using UnityEngine;

public class TunnelBossBlock : MonoBehaviour
{
	public delegate void TunnelBlockEvent(TunnelBossBlock block);

	public event TunnelBlockEvent finished;

	public Transform tunnelUpPos;
	public Transform tunnelDownPos;

	public float enterSceneSpeed = 6.0f;
	public float attackSpeed = 6.0f;
	public Transform gfx;

	private delegate void MyState();

	private MyState myState;
	private float attackTimer;
	private	Vector3 startScale;

	private float flySign;

	private Vector3 targetPos;

	private bool morphActive;
	private float morph;

	void Awake()
	{
		startScale = transform.localScale;
	}
	void Start()
	{
	}

	public float GetFlySign()
	{
		return flySign;
	}

	public void EnterScene(float xCoord, float flySign)
	{
		myState = EnterSceneState;
		gameObject.SetActive(true);
		morph = 0f;
		Vector3 ea = new Vector3(0f, 0f, 180f);
		// A negative sign starts above the upper edge, flipped 180 degrees to face down; otherwise
		// it starts below the lower edge facing up.
		if(flySign < 0f)
		{
			targetPos = new Vector3(xCoord, tunnelUpPos.position.y, 0f);
			transform.position = targetPos + Vector3.up * 4f;
			ea.z = 180f;
		}
		else
		{
			targetPos = new Vector3(xCoord, tunnelDownPos.position.y, 0f);
			transform.position = targetPos - Vector3.up * 4f;
			ea.z = 0f;
		}
		transform.localRotation = Quaternion.Euler(ea);
		this.flySign = flySign;
	}

	void EnterSceneState()
	{
		var targetP = Vector3.MoveTowards(transform.position, targetPos, enterSceneSpeed * Time.deltaTime);
		rigidbody.MovePosition(targetP);
	}

	public void Reset()
	{
		morphActive = false;
		morph = 0f;
		Vector3 ea = new Vector3(90f, 0f, 0f);
		gfx.transform.localRotation = Quaternion.Euler(ea);
	}

	public void PreAttack()
	{
		morphActive = true;
		morph = 0f;
	}

	public void Attack()
	{
		myState = AttackState;
		attackTimer = 0f;
		// Restores the scale captured in Awake before flying.
		transform.localScale = startScale;
	}

	void AttackState()
	{
		var newPos = transform.position + new Vector3(0f, flySign * attackSpeed * Time.deltaTime, 0f);
		rigidbody.MovePosition(newPos);
		attackTimer += Time.deltaTime;
		// The state is cleared right after raising finished, so the event fires only once per
		// attack.
		if(attackTimer > 2.75f)
		{
			if (finished != null)
			{
				finished(this);
			}
			morph = 0f;
			myState = null;
		}
	}

	void UpdateMorph()
	{
		if (morphActive)
		{
			// Morph rises at 3 per second and stops at 1, and the graphic's x angle goes from 90
			// to 0 over that span.
			morph += Time.deltaTime * 3f;
			if (morph > 1f)
			{
				morph = 1f;
				morphActive = false;
			}
		}
		Vector3 ea = gfx.localRotation.eulerAngles;
		ea.x = Mathf.Lerp(90f, 0f, morph);
		gfx.transform.localRotation = Quaternion.Euler(ea);
	}

	void FixedUpdate()
	{
		UpdateMorph();
		if(myState != null)
		{
			myState();
		}
	}
}
