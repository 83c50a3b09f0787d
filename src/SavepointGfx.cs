using UnityEngine;

//Script that controls the animations and look of the visual checkpoints
public class SavepointGfx : MonoBehaviour
{
	//The savepoint these gfx belong to
	public Savepoint savepoint;
	
	public AnimationCurve scaleCurve;
	
	float timer = 0f;
	
	Vector3 startPos;
	Vector3 startScale;
	
	bool isActive = false;
	float activeTimer = 0.0f;
	
	void Start()
	{
		startPos = transform.position;
		startScale = transform.localScale;
		
		//Hide in light mode
		if (Globals.Camera.GetComponent<CameraScript>().IsCameraMirrored() == true)
		{
			gameObject.SetActive(false);
		}
	
	}
	
	void OnEnable()
	{
		//Hide in light mode
		if (Globals.Camera.GetComponent<CameraScript>().IsCameraMirrored() == true)
		{
			gameObject.SetActive(false);
		}	
	}
	
	
	//Check wether this checkpoint is the current one or not
	void UpdateState()
	{
		if (Globals.levelsManager.GetCurrentCheckPoint() == savepoint.GetGlobalSavepointID())
		{
			isActive = true;
		}
		else
		{
			isActive = false;
		}
	}
	
	void Update ()
	{
		UpdateState();
		
		// The pulse clock runs at 1.25x real time, so the scale curve is sampled on that faster
		// clock.
		timer += Time.deltaTime * 1.25f;	
		
		if (isActive == true) {
			// Eases in and out over 0.2 s (rate 5 per second) and stays clamped to 0..1.
			activeTimer = Mathf.Min (1f, activeTimer + Time.deltaTime*5f);													
		} else {
			activeTimer = Mathf.Max (0f, activeTimer - Time.deltaTime*5f);			
		}
		
		Vector3 currentScale = startScale;
		currentScale.y += activeTimer * 4f;
		// Inactive uses the curve at timer as is; fully active blends to a faster curve damped 85%
		// toward 1, so the pulse shrinks to 15% of its swing.
		currentScale.y *= Mathf.Lerp(scaleCurve.Evaluate(timer),Mathf.Lerp(scaleCurve.Evaluate(timer*1.5f),1f, 0.85f),activeTimer);
		
		transform.localScale = currentScale;
		
		Vector3 newPos = startPos;
		// At activeTimer 1 the marker sits 9 units above its start and 4 units taller in local y.
		newPos += Vector3.up * activeTimer * 9f;
		
		transform.position = newPos;		
	}	
}
