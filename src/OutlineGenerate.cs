/*
 * Declares outline settings and an outline object field; Awake and Update do nothing.
 */
using UnityEngine;

public class OutlineGenerate : MonoBehaviour 
{
	private const float outlineWidth = 0.45f;
	private const bool disableOutlines = true;

	private GameObject outlineObject;
	
	void Awake()
	{

	}

	void Update () 
	{
		
	}
}
