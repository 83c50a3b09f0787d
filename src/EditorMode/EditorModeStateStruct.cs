/*
 * Declares the editor's three view modes and a value struct that bundles debug, depth-selection
 * filter, z offset, mode and scale snapping settings.
 */
using EditorMode;
using UnityEngine;

namespace EditorMode
{ 
	public enum EEditorMode {Mode3D, Mode2D, Mode2DGameplay }	
	
	/// <summary>
	/// Because this is a struct, assigning it copies every setting instead of sharing one instance.
	/// </summary>
	public struct  EditorModeStateStruct
	{
		//------------------------------------------------------------
		//	Debug
		public bool          debug;
		public EDebugLayers  debugLayers;

		public ESelectionTypeFilter depthSelectionTypeFilter;

		//------------------------------------------------------------
		//	Position
		public float zOffset;
		
		//------------------------------------------------------------
		//	Options
		public EEditorMode   editorMode;
		public float         scaleSnapGrid;
	}

}
