/*
 * Turns a global float state for the player on and off from beat listeners and registers itself
 * with the player's controller as the active float source. It also slides the key's vertical float
 * offset between its start value and a lowered one. A soon-off beat makes the next player respawn
 * turn it off. A terminate beat or key use ends it for good, and later beats are then ignored.
 */
using UnityEngine;

public class GlobalFloatZone : MonoBehaviour, IFloatPlayer {

  public BeatListener onBeat;
  public BeatListener offBeat;
  public BeatListener soonOffBeat;
  public BeatListener terminateBeat;
  bool isOn;
  public Key key;
	
  public float floatSpeed = 6.0f;
  private float startOffsetY;
  private float floatTargetY;
  private float floatStartY;
  private bool isSoonOff;
  private bool terminated;
	private float timeSinceFloatTargetChange;

	void Start () {

    onBeat.onBeat += TurnOn;
    offBeat.onBeat += TurnOff;
    soonOffBeat.onBeat += OnSoonOffBeat;

    Globals.player.GetComponent<MyCharacterController>().Respawned += OnKilled;

    terminateBeat.onBeat += Terminate;

    key.keyUsedEvent += Terminate;

    startOffsetY = key.floatOffset.y;

		floatTargetY = startOffsetY;
		floatStartY = startOffsetY;
	}
	
  void OnSoonOffBeat()
  {
    if (terminated)
    {
      return;
    }

    isSoonOff = true;
  }


  void OnKilled()
  {
    if (isSoonOff)
    {
      TurnOff();
    }
  }

  void Terminate()
  {
    terminated = true;
    if (isOn)
    {
      isOn = false;
      // Only an active zone needs to tell the controller it has left.
      Globals.player.GetComponent<MyCharacterController>().ExitFloatZone(this);
    }

  }
  void TurnOn()
  {
    if (terminated)
    {
      return;
    }

		// While on, the target is -0.6 times the start offset; a start offset of 1 gives -0.6.
		floatTargetY = -startOffsetY * 0.6f;
		// Starting from the current offset avoids a jump when the zone toggles mid-slide.
		floatStartY = key.floatOffset.y;
		timeSinceFloatTargetChange = 0;
		
    isOn = true;
    Globals.player.GetComponent<MyCharacterController>().EnterFloatZone(this);
  }
  void TurnOff()
  {
    if (terminated)
    {
      return;
    }

    isSoonOff = false;

		floatTargetY = startOffsetY;
		floatStartY = key.floatOffset.y;
		timeSinceFloatTargetChange = 0;
		
    isOn = false;
    Globals.player.GetComponent<MyCharacterController>().ExitFloatZone(this);
  }


	void Update () {
    timeSinceFloatTargetChange += Time.deltaTime;

    // The lerp runs from the offset at the last change to the target and reaches it after about
    // 1.43 s (t * 0.7 = 1).
    key.floatOffset.y = Mathf.Lerp(floatStartY, floatTargetY, timeSinceFloatTargetChange * 0.7f);
	}

  public float GetFloatSpeed()
  {
    return floatSpeed;
  }

  public bool IsActive()
  {
    return isOn;
  }
}
