/*
 * Holds one alpha value, written by ColorSphere during its flash fade.
 */
using UnityEngine;

public class ColorSystemBlock : MonoBehaviour 
{
	public float alpha = 0;
}
