/*
 * Parallax scrolling: each axis blends its start position with a position that keeps the starting
 * offset to the camera. A fraction of 1 leaves the object in place, 0 moves it with the camera,
 * and 0.5 moves it halfway.
 */
using UnityEngine;

public class Parallax : MonoBehaviour 
{
	Vector3 startPos;
	Vector3 startDiffToCam;
	
	public float followCamFractionX = 1.0f;
	public float followCamFractionY = 1.0f;
	
	void Start () 
	{
		startPos = transform.position;
		startDiffToCam = startPos - Globals.Camera.transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 camPos = Globals.Camera.transform.position + startDiffToCam;
		
		Vector3 newPos = startPos;
		newPos.x = startPos.x * followCamFractionX + camPos.x * (1.0f - followCamFractionX);
		newPos.y = startPos.y * followCamFractionY + camPos.y * (1.0f - followCamFractionY);
		
		transform.position = newPos;
	}
}
