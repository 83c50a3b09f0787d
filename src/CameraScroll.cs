using UnityEngine;

/// <summary>
/// a utility class. it's responsible for scrolling the camera.
/// </summary>
public class CameraScroll : MonoBehaviour {
	/// object used for scrolling camera
	public GameObject cameraTarget;
	/// scroll speed
	public float speed;
	/// the left killer, used to kill players that lag behind
	public Killer killerLeft;
	/// the right killer, used to kill players that move too fast ahead of the camera
	public Killer killerRight;
	
	private bool cameraScrollActive;
	private Vector3 killerStartScale;
	
	private float timer;
	
	public CameraScroll()
	{
	}
	
	void Start()
	{
		// Subscribes in Start, so the BeatListener must sit on this same object or this throws;
		// the handler is never removed.
		this.GetComponent<BeatListener>().onBeat += this.OnBeat;
		killerStartScale = this.killerLeft.transform.localScale;
	}
	
	void OnBeat()
	{
		if (cameraScrollActive)
			return;
			
		this.cameraScrollActive = true;
		this.killerLeft.gameObject.SetActive (true);
		this.killerRight.gameObject.SetActive (true);
		// Moves the target onto the player before the camera switches to it, so the view does not
		// jump on the first beat.
		this.cameraTarget.transform.position = Globals.player.transform.position;
		Globals.Camera.GetComponent<CameraScript>().targetObject = this.cameraTarget;
	}
	
	// Update is called once per frame
	void Update () {
		if (!cameraScrollActive)
			return;
		
		this.timer += Time.deltaTime;
		// Scroll speed ramps from zero to full over the first 2 seconds, e.g. at 0.5 s the target
		// moves at a quarter of speed.
		float alpha = Mathf.InverseLerp(0, 2, this.timer);
		Vector3 pos = this.cameraTarget.transform.position;
		pos.x += this.speed*Time.deltaTime*alpha;
		pos.y = Globals.player.transform.position.y;
		
		// The killers grow to full width over 0.5 s, so they start at zero width and cannot kill
		// on the beat that activates them.
		float btAlpha = Mathf.InverseLerp(0, 0.5f, this.timer);
		Vector3 killerScale = killerStartScale;
		killerScale.x *= btAlpha;
		
		this.killerLeft.transform.localScale = killerScale;
		this.killerRight.transform.localScale = killerScale;
		
		this.cameraTarget.transform.position = pos;
	}
}
