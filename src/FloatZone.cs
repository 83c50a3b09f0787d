/*
 * Toggles a float zone on and off and reports any character controller that enters or leaves its
 * trigger. The toggle comes from the zone's own beat listener or from direct calls. When active,
 * the zone renderer shows and the border renderer hides, and when inactive it is the reverse. A
 * second beat listener can set a border pulse that UpdateBorderPulse maps onto the border's alpha.
 */
using UnityEngine;

public class FloatZone : MonoBehaviour, IFloatPlayer
{
    public float floatSpeed = 6.0f;
	public bool startAsActive = true;
  public Renderer floatZoneBorder;
  public BeatListener borderPulseListener;
	
    bool zoneIsActive;
	
	float borderPulse;
	
  void Start()
  {
    if(startAsActive)
		{
			EnableZone();
		}
		else
		{
			DisableZone();
		}

    if (GetComponent<BeatListener>())
    {
      GetComponent<BeatListener>().onBeat += OnBeat;
    }
		
		if(borderPulseListener)
		{
			borderPulseListener.GetComponent<BeatListener>().onBeat += PulseBorder;
		}
  }
	void PulseBorder()
	{
		borderPulse = 1;
	}
	void UpdateBorderPulse()
	{
		// The pulse drops by 5 per second, so a full pulse fades in 0.2 s. InverseLerp clamps it
		// to 0..1, which keeps alpha between 0.25 and 1; for example, a pulse of 0.5 gives 0.625.
		borderPulse -= Time.deltaTime * 5;
		float fraction = Mathf.InverseLerp(0, 1, borderPulse);
		if(floatZoneBorder)
		floatZoneBorder.GetComponent<ColorSystemBlock>().alpha = Mathf.Lerp(0.25f, 1, fraction);
	}

  /// <summary>
  /// Each beat flips the zone, so it is on and off on alternate beats.
  /// </summary>
  void OnBeat()
  {
    if (!zoneIsActive)
    {
      EnableZone();
    }
    else 
    {
      DisableZone();
    }
  }

	
void Update()
{
}

	
public bool IsActive()
{
	return zoneIsActive;
}
public float GetFloatSpeed()
{
	return floatSpeed;
}

public void EnableZone()
{
	zoneIsActive = true;
	
	if(renderer)
	renderer.enabled = true;

	if(floatZoneBorder)
	{
		floatZoneBorder.enabled = false;
	}
}

public void DisableZone()
{
	zoneIsActive = false;
	
	if(renderer)
	renderer.enabled = false;
	
	if(floatZoneBorder)
	{
		floatZoneBorder.enabled = true; 
	}
}

	void OnTriggerEnter(Collider coll)
	{
		// Only colliders whose rigidbody carries MyCharacterController are reported.
		if(coll.attachedRigidbody && coll.attachedRigidbody.GetComponent<MyCharacterController>())
		{
			coll.attachedRigidbody.GetComponent<MyCharacterController>().EnterFloatZone(this);
		}
	}
	
	void OnTriggerExit(Collider coll)
	{
		if(coll.attachedRigidbody && coll.attachedRigidbody.GetComponent<MyCharacterController>())
		{
			coll.attachedRigidbody.GetComponent<MyCharacterController>().ExitFloatZone(this);
		}
	}
}
