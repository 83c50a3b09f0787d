/*
 * Debug layer values are distinct bits, and All (15) combines all four.
 */
using UnityEngine;

namespace EditorMode
{
	public enum EDebugLayers
	{
	    None = 0,
	    Physics = 1,
	    Audio = 2,
	    Camera = 4,
	    GamePlay = 8,
	    All = 15,
	}
}
