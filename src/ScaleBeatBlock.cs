using UnityEngine;

/// <summary>
/// Switches between startScale and ScaledSize times startScale on each BeatListener beat. Each
/// change is animated over 1 / ScaleSpeed seconds by a state method held in myState, which Update
/// invokes while it is non-null. During either transition the killer block is shown and its Killer
/// is enabled. It is switched off at the big size and, unless stayKillerInSmallSize is set, at the
/// small size. scaleDownStart fires as a shrink begins and scaleUpFinished after a grow completes.
/// </summary>
public class ScaleBeatBlock : MonoBehaviour {
	
	public GameObject killerBlock;
	public bool stayKillerInSmallSize;

	private MyState myState;
	private Vector3 startScale;
	private float timer;
	private bool isSmall;

	public float ScaledSize = 4.5f;
	public float ScaleSpeed = 3;
	public bool startSmall = true;

	void Start () {
		
		GetComponent<BeatListener>().onBeat += OnBeat;
		Globals.beatMaster.onBeatReset += OnBeatReset;
		startScale = transform.localScale;

		if(startSmall)
			SetSmall();
		else
			SetBig();
	}
	
	private void OnBeatReset() {
		
	}
	
	public bool GetIsSmall() {
		return isSmall;
	}
	
	private void OnBeat() {
		// isSmall only flips when a transition finishes, so a beat during a grow restarts the grow
		// from startScale with the timer at 0.
		if(isSmall) 
			StartScaleUp();
		else
			StartScaleDown();
	}
	
	private void SetSmall() {
		
		if(!stayKillerInSmallSize) {
			killerBlock.renderer.enabled = false;
			killerBlock.GetComponent<Killer>().SetKillerEnabled(false);
		}
		
		transform.localScale = startScale;
		
		isSmall = true;
		
		// A null state means idle: Update does nothing until the next beat.
		myState = null;
	}
	
	public delegate void ScaleBeatBlockEvent();
	public event ScaleBeatBlockEvent scaleDownStart;
	public event ScaleBeatBlockEvent scaleUpFinished;

	private void StartScaleUp() {
		timer = 0;
		myState = ScaleUpState;

		killerBlock.renderer.enabled = true;
		killerBlock.GetComponent<Killer>().SetKillerEnabled(true);
	}
	
	private void ScaleUpState() {
		// The timer reaches 1 after 1 / ScaleSpeed seconds (about 0.33 s at the default of 3);
		// Lerp clamps the fraction, so the final frame may overshoot the timer but not the scale.
		timer += Time.deltaTime*ScaleSpeed;
		
		transform.localScale = Vector3.Lerp(startScale, startScale*ScaledSize, timer);
		
		if(timer >= 1f) {
			SetBig();

			// The event fires after SetBig, so listeners see the block already at full size with
			// its killer off.
			if(scaleUpFinished != null)
				scaleUpFinished();
		}

	}
	
	private void SetBig() {
		killerBlock.renderer.enabled = false;
		killerBlock.GetComponent<Killer>().SetKillerEnabled(false);
		
		transform.localScale = startScale*ScaledSize;
		
		isSmall = false;
		
		myState = null;
	}
	
	private void StartScaleDown() {

		if(scaleDownStart != null)
			scaleDownStart();

		timer = 0;
		myState = ScaleDownState;

		killerBlock.renderer.enabled = true;
		killerBlock.GetComponent<Killer>().SetKillerEnabled(true);
	}
	
	private void ScaleDownState() {
		timer += Time.deltaTime*ScaleSpeed;
		
		transform.localScale = Vector3.Lerp(startScale*ScaledSize, startScale, timer);
		
		if(timer >= 1f) {
			SetSmall();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(myState != null)
			myState();
	}

	public delegate void MyState();
}
