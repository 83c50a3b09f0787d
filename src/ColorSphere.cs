/*
 * Runs a color sphere gate through Idle, WaitToOpen, Open, Active, Charge and Expand states, each
 * a delegate that Update calls once per frame before it registers the sphere and advances a shared
 * timer. Outside code drives the changes with StartOpen, StartCharge and StartExpand, and
 * OpenState moves itself on to Active or to Expand when autoExpand is set. When GateAnmation is
 * assigned, the effect is drawn by scaling and animating gate renderers with shader parameters and
 * currentRadius stays at zero. Without it, currentRadius follows the open, charge and expand
 * curves. Once hasFinished is set, Update does nothing more.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorSphere : MonoBehaviour
{
	public int beatLayer;
		
	public GameObject halfCircle;
	
	public AnimationCurve openCurve;
	public AnimationCurve pulseCurve;
	public AnimationCurve distortCurve;
	public AnimationCurve expandCurve;
	
	public Animation GateAnmation;
	public Renderer GateRendererUp;
	public Renderer GateRendererDown;
	
	public Material GateBackgroundColor;
	public Material GatePlaygroundColor;
	
	public GameObject sphereFlash;
	
	public List<GameObject> keyHoles;
	
	public bool autoExpand;
	public bool menuColorSphere;
	
	/// <summary>
	/// Gate's local x scale at start, used as the full-size reference when scaling it.
	/// </summary>
	float GateSphereStartRadius;
	
	public bool skipScale;
	
	List<ColorChange> colorChanges = new List<ColorChange>();
	
	MyState myState;
	
	float timer;
	float chargeScale;
	
	public delegate void ColorSphereEvent();
    public event ColorSphereEvent colorSphereOpened;
    public event ColorSphereEvent colorSphereExpanding;
    public event ColorSphereEvent colorSphereCharging;

    public float radius = 3;
	
	float currentRadius = 0;
	/// <summary>
	/// Last radius from ChargeState, which ExpandState adds its curve value to.
	/// </summary>
	float startExpandRadius = -1;
	
	public float animationSpeed = 1.75f;
	
	public float trailAlphaScale = 1;
	
	bool isActive = false;
	
	public bool fadeOutPlaygroundColor = true;
	
	private delegate void MyState();
	
	private bool hasFinished = false;
	
	Color playgroundColor;
	
	Vector3 startPos;
	Vector3 startScale;
	
	List<Key> keysUsed = new List<Key>();

    Renderer[] gateAnimRenderes;

	/// <summary>
	/// Sum of the used keys' x offsets from the sphere; its sign selects the opening direction.
	/// </summary>
	float xDiff;
	float expandTimer;
	
	void Start()
	{
		myState = new MyState(IdleState);
		
		foreach (ColorChange colorChange in GetComponentsInChildren<ColorChange>())
		{ 
			colorChanges.Add(colorChange);
		}
		
		startPos = transform.position;

		// Gate renderers start hidden and are shown when the gate opens.
		if(GateAnmation)
		{			
			GateRendererUp.material.SetColor("_UnmaskedColor", GatePlaygroundColor.color);
			GateRendererUp.material.SetColor("_ColorUp", GateBackgroundColor.color);
			GateRendererUp.material.SetColor("_ColorDown", GatePlaygroundColor.color);
			
			GateRendererDown.material.SetColor("_UnmaskedColor", GateBackgroundColor.color);
			GateRendererDown.material.SetColor("_ColorUp", GateBackgroundColor.color);
			GateRendererDown.material.SetColor("_ColorDown", GatePlaygroundColor.color);
			
			GateRendererUp.material.SetFloat("_PosY", transform.position.y);
			GateRendererDown.material.SetFloat("_PosY", transform.position.y);
			
			gateAnimRenderes = GateAnmation.GetComponentsInChildren<Renderer>();
			
			for(int i = 0; i < gateAnimRenderes.Length; i++)
			{
				gateAnimRenderes[i].enabled = false; 
			}

			GateSphereStartRadius = GateAnmation.transform.localScale.x;
		}
	}
	
	public void SetCurrentRadius(float r)
	{
		currentRadius = r;
	}
	
	public float GetCurrentRadius()
	{
		return currentRadius;
	}
	
	public void StartCharge()
	{
		// Auto-expanding spheres never charge; clearing the state leaves them idle until
		// StartExpand runs.
		if(autoExpand)
		{
			myState = null;
			return;
		}
		
		if(colorSphereCharging != null)
			colorSphereCharging();
		
		myState = new MyState(ChargeState);
		
		chargeStartRadius = radius;
		
		spherePosAtCharge = transform.position;
		timer = 0.0f;

		GateRendererUp.material.SetFloat("_UseMasking", 1);
		
		MyCharacterController playerController = Globals.player.GetComponent<MyCharacterController>();
		
		// color sphere fading action
		Color playerColor = playerController.visualPlayer.GetColor();
		
		Color newColor = Color.white;
		
		// The player is recolored black when its red channel is above 0.9 and white otherwise,
		// giving a contrasting color.
		if(playerColor.r > 0.9f)
		{
			newColor = Color.black;
		}
		
		playerController.visualPlayer.SetColor(newColor, 1.0f);
		GateRendererDown.material.SetFloat("_PlayerRadius", 0.0f);
		GateRendererUp.material.SetFloat("_PlayerRadius", 0.0f);


        if (GateAnmation)
        {
            Vector3 newPos = GateAnmation.transform.position;
            newPos.z = -7;
            GateAnmation.transform.position = newPos;
        }
	}
	
	public void StartExpand()
	{
		myState = new MyState(ExpandState);
		timer = 0.0f;

		if(colorSphereExpanding != null)
			colorSphereExpanding();

		if(autoExpand)
		{
			// A start of -1 delays reaching the expand curve's last key by one second.
			timer = -1;
		}
		
		if(GateAnmation && !autoExpand)
		{
			for(int i = 0; i < gateAnimRenderes.Length; i++)
			{
				gateAnimRenderes[i].enabled = false;	
			}
		}
    }
	
	
	public void StartOpen(List<Key> keys)
	{	
		myState = new MyState(WaitToOpenState);
		
		// WaitToOpenState waits until the timer passes 0.05, so opening starts about 0.15 seconds
		// after this call.
		timer = -0.1f;

		if(skipScale)
		{
			for(int i = 0; i < gateAnimRenderes.Length; i++)
			{
				gateAnimRenderes[i].enabled = true;	
			}
		}
		
		xDiff = 0.0f;
		
		for(int i = 0; i < keys.Count; i++)
		{
			keysUsed.Add(keys[i]);
			// Example: keys 2 units right and 3 units left give an xDiff of -1, which opens the
			// gate to the left; an xDiff of zero also opens left.
			xDiff += keys[i].transform.position.x - transform.position.x;
		}
	}
	
	void WaitToOpenState()
	{
		if(timer > 0.05f)
		{
			timer = 0.0f;
			myState = new MyState(OpenState);
			
			if(colorSphereOpened != null)
				colorSphereOpened();

			if(xDiff > 0.0f)
			{	
				if(GateAnmation)
				{		
					// With several clips, a directional clip plays at 0.965 of animationSpeed; a
					// single clip is started 0.4 seconds in.
					if(GateAnmation.GetClipCount() > 1)
					{
						GateAnmation["gateRight"].speed = animationSpeed * 0.965f;
						GateAnmation.Play("gateRight");	
					}
					else
					{
						GateAnmation[GateAnmation.clip.name].speed = animationSpeed;
						GateAnmation[GateAnmation.clip.name].time = 0.4f;
						GateAnmation.Play();	
					}
				}
				
			}
			else
			{
				if(GateAnmation)
				{
					if(GateAnmation.GetClipCount() > 1)
					{
						GateAnmation["gateLeft"].speed = animationSpeed * 0.965f;
						GateAnmation.Play("gateLeft");	
					}
					else
					{
						GateAnmation[GateAnmation.clip.name].speed = animationSpeed;
						GateAnmation[GateAnmation.clip.name].time = 0.4f;
						GateAnmation.Play();
					}
				}
			}
	
						
			for(int i = 0; i < keyHoles.Count; i++)
			{
				keyHoles[i].SetActive(false);
			}
			
			for(int i = 0; i < keysUsed.Count; i++)
			{
				keysUsed[i].ColorSphereOpened();
			}
		}
	}
	
	void IdleState()
	{
	}
	
	void OpenState()
	{
		if(GateAnmation)
		{
			currentRadius = 0.0f;	
		}
		else
		{
			currentRadius = openCurve.Evaluate(timer) * radius;
		}		

		if(GateAnmation)
		{
			// color sphere fading action
			MyCharacterController playerController = Globals.player.GetComponent<MyCharacterController>();
			Color playerColor = playerController.visualPlayer.GetColor();
			
			Color playerColTop = playerColor;
			
			Color newColor = Color.white;
			
			// The lower renderer gets the contrasting color and the upper one the player's own
			// color, both around the player's position with radius 0.4.
			if(playerColor.r > 0.9f)
			{
				newColor = Color.black;
			}
			
			GateRendererDown.material.SetFloat("_PlayerRadius", 0.4f);
			GateRendererDown.material.SetVector("_PlayerPos", Globals.player.transform.position);
			GateRendererDown.material.SetColor("_PlayerColor", newColor);
			
			GateRendererUp.material.SetFloat("_PlayerRadius", 0.4f);
			GateRendererUp.material.SetVector("_PlayerPos", Globals.player.transform.position);
			GateRendererUp.material.SetColor("_PlayerColor", playerColTop);
			
			for(int i = 0; i < gateAnimRenderes.Length; i++)
			{
				gateAnimRenderes[i].enabled = true;	
			}
			
			if(!skipScale)
			{
				Vector3 newScale = new Vector3(GateSphereStartRadius, GateSphereStartRadius, GateSphereStartRadius);
				// The gate grows with openCurve from its start scale unless skipScale is set.
				newScale *= openCurve.Evaluate(timer);
				
				if(GateAnmation)
				{
					GateAnmation.transform.localScale = newScale;
				}			
			}
		}
		
		Vector3 newPos = transform.position;
		newPos.y = keyHoles[0].transform.position.y;
		
		// The sphere starts at the first keyhole's height and is blended back to its start
		// position over the open curve's length, so keyHoles must not be empty.
		transform.position = Vector3.Lerp(newPos, startPos, timer / openCurve.keys[openCurve.keys.Length - 1].time);		
		
		if(sphereFlash)
		{
			ColorSystemBlock css = sphereFlash.GetComponent<ColorSystemBlock>();
			// The flash fades from alpha 1 to 0 over the same span.
			css.alpha = 1.0f - (timer / openCurve.keys[openCurve.keys.Length - 1].time);
		}
		
		if(timer >= openCurve.keys[openCurve.keys.Length - 1].time)
		{
			if(!autoExpand)
			{
				timer = 0.0f;
				myState = new MyState(ActiveState);
			}
			else
			{
				StartExpand();
			}
			
			if(halfCircle) halfCircle.SetActive(false);
	
			// Without a gate, the radius settles at the full radius once opening is done.
			if(GateAnmation == null)
				currentRadius = radius;
		}
	}
	
	
	float hitPulse = 0.0f;
	public void HitPulse()
	{
		hitPulse += 1.0f;
	}
	
	void ActiveState()
	{		
		float fraction = Mathf.InverseLerp(0.0f, 1.0f, timer * 2.0f);
		
		// Each HitPulse adds 1, which decays at 1.7 per second and never drops below zero, so a
		// single pulse is gone in about 0.59 seconds.
		hitPulse = Mathf.Max(0.0f, hitPulse - Time.deltaTime * 1.7f);
	
		if(GateAnmation)
		{
			currentRadius = 0.0f;	
		}
	}
	
	float chargeStartRadius;
	Vector3 spherePosAtCharge;
	
	void ChargeState()
	{	
		// chargeScale rises by 0.4 per second and is capped at 1, so it reaches 1 after 2.5
		// seconds of charging.
		chargeScale = Mathf.Min(1.0f, chargeScale + Time.deltaTime * 0.4f);

		float fraction = timer;
	
		float distortValue = distortCurve.Evaluate(fraction) * chargeScale * 1.5f;

		// The radius shrinks by 1.25 per second, plus a distortion that grows with chargeScale;
		// for a start radius of 3 at timer 0.8 with zero distortion this gives 2.
		float newRadius = chargeStartRadius + distortValue - fraction * 1.25f;
		
		if(GateAnmation == null)
			currentRadius = newRadius;

		startExpandRadius = newRadius;
		
		if(GateAnmation)
		{
			// The gate keeps the same ratio to its start scale as newRadius keeps to
			// chargeStartRadius.
			float radius = GateSphereStartRadius * (newRadius / chargeStartRadius);
			Vector3 newScale = GateAnmation.transform.localScale;
			
			newScale.x = radius;
			newScale.y = radius;
			newScale.z = radius;

			GateAnmation.transform.localScale = newScale;
		}
		
		// The player is pushed upward every frame while charging.
		Globals.player.GetComponent<MyCharacterController>().SetVelocity(new Vector2(0.0f, 2.0f));
		
		float t = Mathf.InverseLerp(0.0f, 0.25f, chargeScale);
		// t reaches 1 once chargeScale is 0.25, about 0.625 seconds in, after which the sphere
		// sits on the player.
		transform.position = Vector3.Lerp(spherePosAtCharge, Globals.player.transform.position, t);

        if (GateAnmation)
        {
            Vector3 newPos = GateAnmation.transform.position;
            newPos.y = transform.position.y;
            GateAnmation.transform.position = newPos;
        }
	}
	
	void ExpandState()
	{
		if(!hasFinished)
		{
			// Expansion continues from the radius the charge ended at.
			currentRadius = startExpandRadius + expandCurve.Evaluate(timer);
			
			if(timer >= expandCurve.keys[expandCurve.keys.Length - 1].time)
			{
				if(!autoExpand)
					hasFinished = true;
				
				// A radius of 1000 stands for fully expanded, after which the sphere is taken out
				// of the active set.
				currentRadius = 1000.0f;
				Globals.colorChangeSystem.RemoveActiveColorSphere(this);
			}
			
			// For auto-expanding gates, once the gate animation stops the lower renderer is moved
			// under the sphere's parent, pushed to z 10, and the sphere finishes.
			if(autoExpand && GateAnmation && !GateAnmation.isPlaying)
			{
				Vector3 newPos = GateRendererDown.transform.position;
				newPos.z = 10.0f;
				
				GateRendererDown.transform.parent = transform.parent;
				
				GateRendererDown.transform.position = newPos;
				
				
				hasFinished = true;
			}
		}
	}
	
	public List<ColorChange> GetColorChanges()
	{
		return colorChanges;
	}
	
	void UpdateStatus()
	{
		if(!isActive)
		{		
			// A beatLayer of -1 matches any layer, and isActive ensures the sphere is registered
			// only once.
			if(beatLayer == -1 || Globals.beatMaster.GetCurrentBeatLayer() == beatLayer)
			{
				Globals.colorChangeSystem.AddActiveColorSphere(this);
				isActive = true;
			}
		}
	}
	
	void Update()
	{
		if(hasFinished)
			return;
		
		if(myState != null)
		{
			myState();
		}
		
		UpdateStatus();
		
		// The timer advances after the state runs, so each state sees the time accumulated up to
		// the previous frame.
		timer += Time.deltaTime;
	}
}
