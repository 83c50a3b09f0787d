/*
 * Follows a target in x and y at a settable offset, keeps its own z, and eases the orthographic
 * size toward the offset's z. Either axis can be locked, and unlocking eases it back to the
 * target. In mirror mode outside the menu level, the projection is flipped left to right and the
 * player's audio listener is turned 180 degrees so the stereo sides match the image.
 */
using UnityEngine;

[ExecuteInEditMode]

public class CameraScript : MonoBehaviour 
{
	public GameObject targetObject;
	public Vector3 defaultOffset;

	bool paused = false;

	Vector3 currentOffset;

	bool cameraIsMirrored = false;

	public Vector3 cheatOffset;

	bool xAxisLocked = false;
	bool yAxisLocked = false;
	
	float xUnlockFraction = 0;
	float yUnlockFraction = 0;

	// Use this for initialization
	void Awake () 
	{
		if( MirrorModeManager.mirrorModeActive && Application.loadedLevelName != "Level_Menu")
			MirrorCamera ();
	}
	
	// Use this for initialization
	void Start () 
	{
		
		currentOffset = defaultOffset;
	
		// Awake has already mirrored the camera when mirror mode is on, so this flag is set by
		// now.
		if( cameraIsMirrored )
		{
			var l = Globals.player.GetComponentInChildren<AudioListener>();
			l.transform.localRotation = Quaternion.Euler( new Vector3(0,180,0) );
		}
	}

	public bool IsCameraMirrored ()
	{
		return cameraIsMirrored;
	}
	

	/// <summary>
	/// The projection is reset and flipped before each render, and backface culling is inverted so
	/// the flipped geometry still draws.
	/// </summary>
	void OnPreRender()
	{
		if( cameraIsMirrored )
		{
			GL.SetRevertBackfacing( true );
			GetComponent<Camera>().ResetProjectionMatrix();
			MirrorCamera ();
		}
	}
	
	// just here to disable
	void OnPostRender()
	{
		if( cameraIsMirrored )
		{
			// Normal culling is restored after this camera renders, so inverted winding does not
			// reach other rendering.
			GL.SetRevertBackfacing( false );
			GetComponent<Camera>().ResetProjectionMatrix();
			MirrorCamera ();
		}
	}


	public void MirrorCamera ()
	{
		Matrix4x4 m = camera.projectionMatrix;
		
		// Multiplying by a -1 x scale after the projection flips the image left to right.
		m = m * Matrix4x4.Scale(new Vector3 (-1, 1, 1));
		
		camera.projectionMatrix = m;
		
		
		cameraIsMirrored = true;
	}

	public Vector3 GetCurrentOffset ()
	{
		return currentOffset;
	}

	public void SetCurrentOffset ( Vector3 offset )
	{
		currentOffset = offset;
	}

	public void SetXAxisLock ( bool lockValue  )
	{
		xAxisLocked = lockValue;

		// Unlocking starts an ease-back. The fraction drops from 1 by 2 per second. Each frame the
		// axis moves 1 - fraction of the way from where it is toward the target, and it reaches
		// the target once the fraction hits 0, after 0.5 s.
		if( !lockValue)
			xUnlockFraction = 1;
	}

	public bool GetXAxisLocked ()
	{
		return xAxisLocked;
	}

	public void SetYAxisLock ( bool lockValue  )
	{
		yAxisLocked = lockValue;

		if (!lockValue)
			yUnlockFraction = 1;
	}

	public bool GetYAxisLocked ()
	{
		return yAxisLocked;
	}

	void UpdateCheat ()
	{
	}

	public void Pause ()
	{
		paused = true;
	}

	public void Resume ()
	{
		paused = false;
	}
	
	public void DoUpdate()
	{
		Update();
	}

	// Update is called once per frame
	void Update () 
	{
		UpdateCheat();

		if( !paused )
		{
			Vector3 newPosition =  targetObject.transform.position + currentOffset  + cheatOffset;
			newPosition.z = transform.position.z;
			
			if( xAxisLocked )
			{
				newPosition.x = transform.position.x;
			}
			else if(xUnlockFraction > 0)
			{
				xUnlockFraction -= Time.deltaTime * 2;
				
				newPosition.x = Mathf.Lerp( transform.position.x, newPosition.x, 1 - xUnlockFraction );
			}
			
			if( yAxisLocked )
			{
				newPosition.y = transform.position.y;
			}
			else if(yUnlockFraction > 0)
			{
				yUnlockFraction -= Time.deltaTime * 2;
				
				newPosition.y = Mathf.Lerp( transform.position.y, newPosition.y, 1 - yUnlockFraction );
			}
			
			transform.position =  newPosition;
			
			// A Lerp factor of 20 × deltaTime closes about a third of the gap per frame at 60 fps.
			// When a frame takes 50 ms or more, it jumps straight to the target size.
			GetComponent<Camera>().orthographicSize = Mathf.Lerp(GetComponent<Camera>().orthographicSize, (currentOffset.z + cheatOffset.z), 20.0f * Time.deltaTime);
		}

	}

    void OnApplicationFocus(bool b)
    {
        Screen.showCursor = false;
    }
}
