using UnityEngine;

//A switch/button, use PlayMaker to hook up the results
public class Switch : MonoBehaviour, IBulletReceiver
{
	/// A switch
	//Should we start out at the on state?
	public bool startOn = false;
	
	//Can we turn on only once?
	public bool lockedOnState = false;
	
	//Can we turn off only once?
	public bool lockedOffState = false;
	
	//Unlock and turn off (from fsm)?
	private bool locked = false;
	
	//Are we on?
	private bool isOn = false;
	
	//The on color of the switch
	Color onColor;
	
	//The off color of the switch
	Color offColor;
	
	// Use this for initialization
	void Start ()
	{
		
		// The material colour at start becomes the off colour that TurnOff restores.
		offColor = renderer.material.color;
		onColor = Color.green;

		if(startOn == true) {
			// With lockedOnState set, starting on locks the switch at once.
			TurnOn();
		}

	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	//Bullet hit script interface call
	public void BulletHit(RaycastHit hitInfo, Bullet bullet)
	{
		// Once locked, hits are ignored; only OnUnlockAndTurnOff clears the lock.
		if(locked == true)
			return;
		
		if (isOn == true){
			TurnOff();
		}else{
			TurnOn();
		}
	}
	
	//Set onstate
	private void TurnOn()
	{
		// Repeat calls are ignored, so colour and lock change only on a real transition.
		if(isOn == true) {
			return;
		}
		
		isOn = true;
		renderer.material.color = onColor;
		
		//Block for further input
		if (lockedOnState == true)
		{
			locked = true;
		}
		
	}
	
	//Set offstate
	private void TurnOff()
	{
		if(isOn == false)
			return;
		
		isOn = false;
		renderer.material.color = offColor;
		
		//Block for further input
		if (lockedOffState == true)
		{
			locked = true;
		}
		
	}
	
	public void OnUnlockAndTurnOff()
	{
		locked = false;
		
		// TurnOff may lock again right away if lockedOffState is set.
		TurnOff();
	
	}
}
