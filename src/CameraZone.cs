using UnityEngine;

/// a utility class used to manipulate the camera offset relative to the player
public class CameraZone : MonoBehaviour {
	/// the target offset value
	public Vector3 zoneTarget;
	
	/// should the the animation curve be used to make a nicer blend?
	public bool useAnimationCurve;
	/// the animation curve to use
	public AnimationCurve animationCurve;
	
	/// should this zone automatically blendIn/blendOut when the player enters the trigger(must be placed on a trigger collider)?
	public bool activateUsingTrigger;
	/// only do the blend when entering the trigger, non of what happens on leaving the trigger
	public bool dontDeactiveUsingTrigger;
	/// only trigger the zone once and than ignore all the rest of the trigger events
	public bool onlyTriggerOnce;
	
	/// when blending in, will change the camera default to this value
	public bool setNewDefault;
	/// this is used as the new default is setNewDefault is set to true
	public Vector3 newDefault;
	
	/// how long does it take to blendIn
	public float blendInTime = 2f;
	/// how long does it take to blendOut
	public float blendOutTime = 2f;
	
	/// when blending start this is the starting camera offset
	private Vector3 startOffsetValue;
	/// when blending this is the target camera offset
	private Vector3 targetOffsetValue;
	/// how far along the blending process we are.(will go from 0->1)
	private float fraction;
	
	/// are we currently blending into/out of a zone?
	private bool blendIsActive;
	/// the duration of the current blending operation
	private float currentBlendTime;
	
	/// has this zone been triggered before(used if onlyTriggerOnce is set to true)
	private bool hasBeenTriggered;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Only one blend runs at a time; starting a new blend restarts from the current offset, so
		// reversing mid-blend does not jump.
		if (blendIsActive)
		{
			// Clamped at 1 so the last frame lands exactly on the target; a blend time of zero
			// makes this infinity and it finishes in one frame.
			fraction = Mathf.Min(1, fraction+Time.deltaTime/currentBlendTime);
			
			// Sine ease-in-out mapping 0 to 0, 0.5 to 0.5 and 1 to 1; the curve, when used,
			// replaces it entirely.
			float alpha = (Mathf.Sin(-Mathf.PI/2+fraction*Mathf.PI)+1)/2;
			if (useAnimationCurve)
				alpha = animationCurve.Evaluate(fraction);
				
			Vector3 temp = Vector3.Lerp(startOffsetValue,targetOffsetValue,alpha);
			
			Globals.Camera.GetComponent<CameraScript>().SetCurrentOffset(temp);
			
			if (fraction >= 1)
				blendIsActive = false;
		}
	}
	
	/// blend into the zone
	public void EnableBlendIn()
	{
		this.blendIsActive = true;
		// Starts from whatever offset the camera has now, not the default, so chained zones blend
		// on smoothly.
		this.startOffsetValue = Globals.Camera.GetComponent<CameraScript>().GetCurrentOffset();
		this.targetOffsetValue = zoneTarget;
		
		this.currentBlendTime = blendInTime;
		this.fraction = 0;
		
		// Set after the start offset is read, so it only affects a later blend out, not this
		// blend.
		if (this.setNewDefault)
			Globals.Camera.GetComponent<CameraScript>().defaultOffset = newDefault;
	}
	
	/// blend out of the zone
	public void EnableBlendOut()
	{
		this.blendIsActive = true;
		this.startOffsetValue = Globals.Camera.GetComponent<CameraScript>().GetCurrentOffset();
		// Reads the default when blending out, so a zone that set a new default returns to that
		// value.
		this.targetOffsetValue = Globals.Camera.GetComponent<CameraScript>().defaultOffset;
		
		this.currentBlendTime = blendOutTime;
		this.fraction = 0;
	}
	
	/// cancel the zone
	public void Cancel()
	{
		this.blendIsActive = false;
		this.fraction = 0;
	}
	
	/// used to handle the blending in and out using a trigger collider.
	void OnTriggerEnter(Collider collider)
	{
		//return if we are not using a trigger to activate the zone
		if (!activateUsingTrigger)
			return;
			
		//return if this trigger has been triggered before and only triggering once is ative
		if (hasBeenTriggered && onlyTriggerOnce)
			return;
		
		//check if the collider comes from the player, if so blend in
		if (collider.attachedRigidbody != null && Globals.player == collider.attachedRigidbody.gameObject)
		{
			// Only entering marks the zone as triggered; exits still blend out unless
			// dontDeactiveUsingTrigger is set.
			this.hasBeenTriggered = true;
			EnableBlendIn();
		}
	}
	
	/// used to handle the blending in and out using a trigger collider.
	void OnTriggerExit(Collider collider)
	{
		//return if we are not using a trigger to activate the zone or if we don't care about leaving the zone
		if (!activateUsingTrigger || dontDeactiveUsingTrigger)
			return;
		
		//check if the collider comes from the player, if so blend out
		if (collider.attachedRigidbody != null && Globals.player == collider.attachedRigidbody.gameObject)
		{
			EnableBlendOut();
		}
	}
}
