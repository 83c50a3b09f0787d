/*
 * While the player moves across this box, maps the player's position along the box's width or
 * height to a value between leftOrBottomValue and rightOrTopValue. Each physics step writes that
 * value into a named float variable of every PlayMaker FSM on the object. Start caches each FSM's
 * variable index, and FixedUpdate pairs FSMs with those indices by position. So the set of FSMs
 * must not change after Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlendBox : MonoBehaviour 
{
	public bool xAxisBlend = true;
	public bool yAxisBlend = false;

	public float rightOrTopValue = 1.0f;
	public float leftOrBottomValue = 0.0f;

	public string fsmFloatVariableName = "blendValue";


	List<int> fsmVariableIndices = new List<int>();

	// Use this for initialization
	void Start () 
	{
		// store indices of the named value for every FSM on this box

		PlayMakerFSM[] fsms = GetComponents<PlayMakerFSM>();

		foreach( PlayMakerFSM fsm in fsms )
		{
			bool found = false;
			int i = 0;
			foreach( HutongGames.PlayMaker.FsmFloat fsmFloat in fsm.Fsm.Variables.FloatVariables )
			{
				if( fsmFloat.Name == fsmFloatVariableName )
				{
					fsmVariableIndices.Add( i );
					found = true;
					break;
				}

				i++;
			}

			if( !found )
			{
				// -1 keeps the list in step with the FSM order and marks an FSM without the
				// variable, so it is skipped.
				fsmVariableIndices.Add( -1 );
			}
		}

	}
	
	void Update () 
	{
	
	}

	void FixedUpdate () 
	{
		// 0 is the left, 1 is the right
		float blendFraction = 0;

		if( xAxisBlend )
		{
			float playerXPos = Globals.player.transform.position.x;

			// The box spans its centre plus and minus half its world scale. InverseLerp clamps, so
			// positions outside give 0 or 1. For example, centre 10, scale 4 and a player at 11
			// give 0.75.
			float minBlendX = transform.position.x - transform.lossyScale.x * 0.5f;
			float maxBlendX =  transform.position.x + transform.lossyScale.x * 0.5f;
		
			blendFraction = Mathf.InverseLerp( minBlendX, maxBlendX, playerXPos );
		}
		else if( yAxisBlend )
		{
			float playerYPos = Globals.player.transform.position.y;
			
			float minBlendY = transform.position.y - transform.lossyScale.y * 0.5f;
			float maxBlendY =  transform.position.y + transform.lossyScale.y * 0.5f;
			
			blendFraction = Mathf.InverseLerp( minBlendY, maxBlendY, playerYPos );
		}

		int i = 0;
		foreach( PlayMakerFSM fsm in GetComponents<PlayMakerFSM>() )
		{
			if( fsmVariableIndices[i] != -1 )
				fsm.Fsm.Variables.FloatVariables[ fsmVariableIndices[i] ].Value = Mathf.Lerp( leftOrBottomValue, rightOrTopValue, blendFraction);

			i++;
		}

	}
}
