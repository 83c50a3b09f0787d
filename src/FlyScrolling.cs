using UnityEngine;
using System.Collections.Generic;

/// flyzone for requiem
public class FlyScrolling : MonoBehaviour {
	public delegate void FlyScrollingEvent();
	public event FlyScrollingEvent scrollStarted;

	/// a reference to the colorsphere
	public ColorSphere colorSphere;
	/// object enabled while the tunnel is scrolling
	public GameObject enabledWhenScrolling;
	/// 'end' position for the camera
	public Transform tunnelTopPos;
	
	/// the parent of the scolling blocks inside the tunnel
	public Transform scrollingBlocksParent;

	/// the float zone whose speed drives the scrolling
	public FloatZone floatZone;

	private bool scrollingActive;
	private float heightDiff;
	private float scrollSpeed;

	/// the list of scrolling blocks inside the tunnel.
	private List<Transform> scrollingBlocks = new List<Transform>();
	/// find the bottom and top 'y's in the flying zone.
	private float minY = float.MaxValue;
	private float maxY = float.MinValue;


	private bool cameraLocked;

	private bool colorSphereExpanded;

	private int swapColorIndex;
	private float flyRotationActiveTimer;
	private Dictionary<Material, List<Material>> connectedMaterials_old  = new Dictionary<Material, List<Material>>();
	
	private List<Material> masterMaterials = new List<Material>();
	/// copies of the materials of the tunnel parts, we cant use the originals since it would disable the position from scrolling
	private List<List<Material>> connectedMaterials = new List<List<Material>>();
	
	private float zoneSpeed;
	
	private float standardMoveSpeed;
	private float timeSinceRespawn = 100;

	private float scrollSpeedScale = 1;

	// Use this for initialization
	void Start () {
		// disable the fly zone"window"
		this.renderer.enabled = false;
		
		// make sure to get all colorsphere notifications
		if (this.colorSphere)
		{
			this.colorSphere.colorSphereExpanding += this.OnColorSphereExpand;
		}


		// loop over the tunnel's blocks and see so that they at least have a clone material not attachet to the scrolling tunnel directly
		for (int i = 0; i < scrollingBlocksParent.GetChildCount(); i++)
		{
			scrollingBlocks.Add(scrollingBlocksParent.GetChild(i));
			
			// Each block gets its own copy of the material so its _Color3 can flip without
			// changing the shared original.
			Material tempMat = new Material(this.scrollingBlocks[i].renderer.sharedMaterial);
			
			int materialIndex = 0;

			// Blocks sharing one original are grouped under it so Update can copy the original's
			// animated values to every copy.
			if (this.masterMaterials.Contains(this.scrollingBlocks[i].renderer.sharedMaterial))
			{
				materialIndex = this.masterMaterials.IndexOf(this.scrollingBlocks[i].renderer.sharedMaterial);
				this.connectedMaterials[materialIndex].Add(tempMat);
			}
			else
			{
				this.masterMaterials.Add(this.scrollingBlocks[i].renderer.sharedMaterial);
				
				materialIndex = this.masterMaterials.Count-1;
				
				this.connectedMaterials.Add(new List<Material>());
				this.connectedMaterials[materialIndex].Add(tempMat);
			}

			this.scrollingBlocks[i].renderer.sharedMaterial = tempMat;
			
			

			// find the min/max y's
			if(scrollingBlocksParent.GetChild(i).localPosition.y > this.maxY) 
				this.maxY = scrollingBlocksParent.GetChild(i).localPosition.y;
			
			if(scrollingBlocksParent.GetChild(i).localPosition.y < this.minY) 
				this.minY = scrollingBlocksParent.GetChild(i).localPosition.y;
		}
		
		// Adding 2.5 leaves a gap, so a block wrapped to the top lands 2.5 above the highest start
		// position, not on it.
		heightDiff = maxY-minY + 2.5f; // make sure there's a little distance to use 
		
		Globals.player.GetComponent<MyCharacterController>().Killed += this.OnKilled;
		Globals.player.GetComponent<MyCharacterController>().Respawned += this.OnRespawn;
	}

	void OnKilled()
	{
	}

	void OnRespawn()
	{
		if (this.scrollingActive)
		{
			Globals.player.GetComponentInChildren<VisualShapes> ().SetVisualState(VisualPlayer.VisualState.jump);
			this.timeSinceRespawn = 0;
		}
	}

	void OnColorSphereExpand()
	{
		// cache the movementspeed so that we know it when we exit the zone
		this.standardMoveSpeed = Globals.player.GetComponent<MyCharacterController>().movementSpeed;
		
		MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
		// A third faster while in the zone, e.g. 6 becomes 7.98.
		player.movementSpeed = this.standardMoveSpeed*1.33f;
		
		player.visualPlayer.GetComponent<VisualShapes>().SetFlyRotationActive(true);
		
		Globals.Camera.GetComponent<CameraScript>().SetXAxisLock(true);
		cameraLocked = true;
		this.colorSphereExpanded = true;
	}

	// Update is called once per frame
	void Update () {
		if (this.colorSphereExpanded == false)
			return;
			
		for(int i=0; i< this.masterMaterials.Count; i++)
		{
			Material currentMaster = this.masterMaterials[i];
			for (int t = 0; t < this.connectedMaterials[i].Count; t++)
			{
				Material currentMaterial = this.connectedMaterials[i][t];
			
				currentMaterial.SetColor("_Color", currentMaster.GetColor("_Color"));
				currentMaterial.SetColor("_Color2", currentMaster.GetColor("_Color2"));
				
				currentMaterial.SetVector("_Center", currentMaster.GetVector("_Center"));
				currentMaterial.SetFloat("_Radius", currentMaster.GetFloat("_Radius"));
				currentMaterial.SetFloat("_Death", currentMaster.GetFloat("_Death"));
				
				// spectrum analysis
				currentMaterial.SetVector("_Center", currentMaster.GetVector("_Center"));
				currentMaterial.SetFloat("_Radius", currentMaster.GetFloat("_Radius"));
				
			}
		}

		if (this.scrollingActive)
		{
			this.timeSinceRespawn += Time.deltaTime;
			
			// For one second after a respawn the animation keeps restarting, so the player looks
			// held at the start of the jump.
			if (this.timeSinceRespawn < 1)
				Globals.player.GetComponentInChildren<VisualShapes> ().GetCurrentAnimation().TRAILER_JumpToStartOfAnim();
		
		
			// One block per frame flips _Color3 between black and white, walking through all
			// blocks in order and wrapping.
			Renderer block = this.scrollingBlocks[this.swapColorIndex].renderer;
			
			Color col = block.sharedMaterial.GetColor("_Color3");
			
			if (col.r > 0.9f)
				col = Color.black;
			else
				col = Color.white;
			
			block.sharedMaterial.SetColor("_Color3", col);
			this.swapColorIndex++;
			
			if (this.swapColorIndex == this.scrollingBlocks.Count)
			this.swapColorIndex = 0;
		}
	}

	void FixedUpdate () {
	
	
	
		MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
			
		if (this.cameraLocked)
		{
			/// stop locking the camera if the character reaches the top
			if (player.transform.position.y > this.tunnelTopPos.position.y)
			{
				this.cameraLocked = false;
				Globals.Camera.GetComponent<CameraScript>().SetXAxisLock(false);
			}
		}
		
		if (!floatZone.IsActive())
		{
			if (player.visualPlayer.GetComponent<VisualShapes>().GetFlyRotationActive() == true)
			{
				this.flyRotationActiveTimer += Time.deltaTime;
				
				// Fly rotation stays on for 0.15 s of fixed time after the float zone goes
				// inactive, so short gaps do not switch it off.
				if (this.flyRotationActiveTimer > 0.15f)
					player.visualPlayer.GetComponent<VisualShapes>().SetFlyRotationActive(false);
			}
		}
		else
		{
			this.flyRotationActiveTimer = 0;
		}
	
		if (!this.scrollingActive)
			return;

		//move the character with the blocks independent of velocity, stops the guys from freaking
		player.SetVelocity(new Vector2(player.GetVelocity().x, 0));

		for (int i=0; i<this.scrollingBlocks.Count; i++)
		{
			Transform block = this.scrollingBlocks[i];

			// scroll down
			block.localPosition += Vector3.down * scrollSpeed * Time.fixedDeltaTime * this.scrollSpeedScale;

			// check bottom/top
			if(block.localPosition.y < minY) 
				block.localPosition += Vector3.up * heightDiff; // reset to top
		}
	}
	
	public void SetScrollSpeedScale(float scale)
	{
		this.scrollSpeedScale = scale;
	}
	
	/// used to start scrolling not using the player breaking the FloatZone
	public void StartScrolling()
	{
		MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
		
		enabledWhenScrolling.SetActive(true);
		this.scrollingActive = true;
		
		// The float zone's speed is moved into the scroll and the zone set to zero, so the player
		// is not pushed up as well.
		this.scrollSpeed = floatZone.floatSpeed;
		this.zoneSpeed = floatZone.floatSpeed;
		floatZone.floatSpeed = 0;
		
		player.visualPlayer.GetComponent<VisualShapes>().SetScrollingSpeed(this.zoneSpeed);

		if (scrollStarted != null)
			this.scrollStarted();
	}
	
	/// Stop scrolling the tunnel (if being scrolled), return to normal state and restore the old move speed gained from entering the zone.
	/// this is used by the ColorChange class
	public void StopScrolling()
	{
		// Guards against a second call restoring speeds twice or reading a zoneSpeed that was
		// never set.
		if (!this.scrollingActive)
			return;
			
		this.enabledWhenScrolling.SetActive(false);
		this.scrollingActive = false;

		this.scrollSpeed = Globals.player.GetComponent<MyCharacterController>().GetVelocity().y ;
		floatZone.floatSpeed = this.zoneSpeed;
		
		float heightDelta = Mathf.Abs(Globals.Camera.transform.position.y - Globals.player.transform.position.y);
		
		Vector3 offset = Globals.Camera.GetComponent<CameraScript>().GetCurrentOffset();
		// Shifts the camera offset by the player's height gap so the view does not jump when
		// scrolling stops.
		offset.y += heightDelta + this.scrollSpeed * Time.fixedDeltaTime-1.25f;
		Globals.Camera.GetComponent<CameraScript>().SetCurrentOffset(offset);
		
		MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
		player.movementSpeed = standardMoveSpeed;
		
		player.visualPlayer.GetComponent<VisualShapes>().SetScrollingSpeed(0);
		// Gives back the zone's upward speed as the player's vertical velocity, so the climb
		// continues past the tunnel.
		player.SetVelocity(new Vector2(player.GetVelocity().x, zoneSpeed));
	}
	
	/// activate the scrolling
	void OnTriggerEnter(Collider coll) 
	{
		// The scrollingActive check stops a re-entry from capturing a float speed already set to
		// zero.
		if (coll.attachedRigidbody != null && coll.attachedRigidbody.gameObject == Globals.player && !scrollingActive) {
            StartScrolling();
		}
	}
}
