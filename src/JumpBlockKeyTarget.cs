/*
 * On each beat, snaps this target to an upper point and sets the key's speed to upSpeed. Over the
 * next second the speed blends to downSpeed, and after 0.25 s the target drifts down, slowing
 * within 2 units of the lower point. The key's speed is held at zero once it is collected or used.
 */
using UnityEngine;

public class JumpBlockKeyTarget : MonoBehaviour
{

  public Key key;

  public Transform targetUp;
  public Transform targetDown;
  public float upSpeed;

  public float downSpeed;

  float timer;


  void Start()
  {
    BeatListener beat = GetComponent<BeatListener>();
    beat.onBeat += OnBeat;
  }

  void OnBeat()
  {
    transform.position = targetUp.position;
    key.overridedMoveSpeed = upSpeed;
    timer = 0;
  }
  void FixedUpdate()
  {
    
    timer += Time.deltaTime;
    float fraction = Mathf.InverseLerp(0, 1, timer);

    key.overridedMoveSpeed = Mathf.Lerp(upSpeed, downSpeed, fraction);

    float distFactor = Mathf.InverseLerp(0, 2, (transform.position - targetDown.position).magnitude);
    if (timer > 0.25f)
    {
      transform.position = Vector3.MoveTowards(transform.position, targetDown.position, downSpeed * Time.deltaTime * distFactor );
    }
    
    if (key.IsKeyCollected() || key.IsKeyInUse())
    {
      if (key.overridedMoveSpeed > 0)
      {
        key.overridedMoveSpeed = 0;
      }
    }
  }
}
