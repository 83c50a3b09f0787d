/*
 * Shows a flickering glitch at the player's position on death, with a chance that grows with how
 * far right the player is between two markers. The renderer flickers through red, green and blue
 * every frame and is hidden again on respawn.
 */
using UnityEngine;

public class GlitchyDeathEffect : MonoBehaviour 
{ 
	int frameCount = 0;
	
	float deathTimer = 0.0f;
	
	public float maxChanceForGlitch = 0.75f;
	
	public Transform leftBlendPos;
	public Transform rightBlendPos;
	
	int previousRandom = -1;

	void Start ()
	{
		MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
		
		player.Killed += PlayerKilled;
        player.Respawned += PlayerRespawned;
	
		renderer.enabled = false;
	}
	
	void PlayerKilled()
	{
		// InverseLerp clamps, so positions left of leftBlendPos give 0 and positions right of
		// rightBlendPos give 1.
		float killedChance = Mathf.InverseLerp(leftBlendPos.position.x, rightBlendPos.position.x, Globals.player.transform.position.x);
			
		// Example: halfway between the markers with maxChanceForGlitch 0.75 gives a 0.375 chance.
		if(Random.Range(0.0f, 1.0f) < killedChance * maxChanceForGlitch)
			renderer.enabled = true;
		else
			renderer.enabled = false;
	}
	
    void PlayerRespawned()
    {
        renderer.enabled = false;
    }
	
	void UpdateDarkAntiSphereColor()
	{
		frameCount ++; 
		
		// frameCount is back to 0 every time, so a new color is picked every frame.
		if(frameCount == 1)
		{
			frameCount = 0;
			
			int rand = Random.Range(0, 3);
			
			// One reroll makes repeating the previous color less likely but still possible.
			if(previousRandom == rand)
				rand = Random.Range(0, 3);
			
			if(rand == 0)
			{
				renderer.material.color = Color.red;
			}
			else if(rand == 1)
			{
				renderer.material.color = Color.green;
			}
			else if(rand == 2)
			{
				renderer.material.color = Color.blue;
			}
			
			previousRandom = rand;
		}
	}
	
	void Update ()
	{		
		UpdateDarkAntiSphereColor();

		MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
		
		Vector3 newPos = transform.position;
		// Follows the player in x and y while keeping its own depth.
		newPos.x = player.transform.position.x;
		newPos.y = player.transform.position.y;

		transform.position= newPos;
			
		// deathTimer counts seconds spent dead and goes back to zero while the player is alive.
		if(player.IsDead())
		{
			deathTimer += Time.deltaTime;	
		}
		else
		{
			deathTimer = 0.0f;
		}
	}
}
